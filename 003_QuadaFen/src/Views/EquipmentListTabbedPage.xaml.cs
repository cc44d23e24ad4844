using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

using QuadaFen.Controls;
using QuadaFen.Views.Main;
using QuadaFen.Resources;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentListTabbedPage : STabbedPage
    {
        public EquipmentListTabbedPage()
        {
        }
    }
}
