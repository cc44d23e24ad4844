/*
 * Shows one piece of equipment, identified by serial number, as three tabs; the real-time and
 * basic-info tabs and this page share one view model, while the usage tab gets only the serial
 * number.
 */
using static QuadaFen.Services.ThemeService;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailTabbedPage : Controls.STabbedPage
    {

        public EquipmentDetailTabbedPage(string serialNumber)
        {
            Logger.o.Info("EquipmentDetailTabbedPage constructor");
            InitializeComponent();
            var vm = new EquipmentDetailViewModel(serialNumber);
            Children.Add(new RealTimeDataPage(vm));
            Children.Add(new UsageDataPage(serialNumber));
            Children.Add(new BasicInfoPage(vm));
            BindingContext = vm;

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so returning to this page reapplies its status bar color.
            OSThemeService.SetStatusBarBackgroundColor((Color)Application.Current.Resources["PageBackgroundColor"]);
        }
    }
}
