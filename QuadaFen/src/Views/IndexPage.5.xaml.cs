using Rg.Plugins.Popup.Pages;
using QuadaFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Services;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndexPage : ContentPage
    {
    }
}
