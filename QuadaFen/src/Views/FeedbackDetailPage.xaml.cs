using QuadaFen.Util;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackDetailPage : H5WebPage
    {
        /// <summary>
        /// Shows the feedback form whose address the server handed back for one function.
        /// </summary>
        public FeedbackDetailPage(string url, string title)
        {
            Logger.o.Info("FeedbackDetailPage() " + url);
            InitializeComponent();
            Title = title;
            InitializeH5(FeedbackDetailWebView, url, null);
        }
    }
}
