/*
 * Opens the parts e-book H5 query route in H5WebPage; back stays inside the web view until it
 * reports the PartsEBookQueryPage screen.
 */
using QuadaFen.Consts;
using QuadaFen.Util;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartsEBookQueryPage : H5WebPage
    {
        public PartsEBookQueryPage()
        {
            Logger.o.Info("PartsEBookQueryPage()");
            InitializeComponent();
            InitializeH5(PartsEBookQueryWebView, Config.BaseH5Url + H5Page.PartsEBookQueryPage, CurrentH5Page.PartsEBookQueryPage);
        }
    }
}
