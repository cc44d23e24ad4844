/*
 * Opens the periodic-maintenance parts query H5 route in H5WebPage, which loads it on first
 * appearance; back leaves the page once the web view reports its root screen.
 */
using QuadaFen.Consts;
using QuadaFen.Util;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PeriodMaintenancePartsQueryPage : H5WebPage
    {
        public PeriodMaintenancePartsQueryPage()
        {
            Logger.o.Info("PeriodMaintenancePartsQueryPage()");
            InitializeComponent();
            InitializeH5(PeriodMaintenancePartsQueryWebView, Config.BaseH5Url + H5Page.PeriodMaintenancePartsQuery, CurrentH5Page.PeriodMaintenancePartsQuery);
        }
    }
}
