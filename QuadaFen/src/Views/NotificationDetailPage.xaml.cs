using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailPage : ContentPage
    {
        /// <summary>
        /// Opened by route "NotificationDetailPage?ItemId=..."; Shell hands the ItemId query on to
        /// the binding context, whose setter loads the notice.
        /// </summary>
        public NotificationDetailPage()
        {
            Logger.o.Info("NotificationDetailPage()");
            InitializeComponent();
            BindingContext = new NoticeDetailViewModel();
        }
    }
}
