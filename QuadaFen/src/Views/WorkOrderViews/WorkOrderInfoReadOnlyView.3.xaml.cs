using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuadaFen.Models;
using QuadaFen.Util;
using QuadaFen.ViewModels;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderInfoReadOnlyView : ContentView
    {
    }
}
