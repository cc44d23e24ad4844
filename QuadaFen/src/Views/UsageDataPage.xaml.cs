using QuadaFen.Consts;
using QuadaFen.Util;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsageDataPage : H5WebPage
    {
        /// <summary>
        /// The usage tab of the equipment detail: the H5 charts of one machine.
        /// </summary>
        public UsageDataPage(string serialNumber)
        {
            Logger.o.Info("UsageDataPage() serialNumber=" + serialNumber);
            InitializeComponent();
            string url = Config.BaseH5Url + "/" + H5Page.ChartPage + H5Page.ChartPageQuery.Replace("{serialNumber}", serialNumber);
            InitializeH5(UsageDataWebView, url, CurrentH5Page.ChartPage);
        }
    }
}
