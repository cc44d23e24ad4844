using QuadaFen.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceManualMediaAndroidPlayerPage : ContentPage
    {
        private readonly string mediaUrl;

        /// <summary>
        /// Plays a manual's video: the web view opens the media address itself.
        /// </summary>
        public ServiceManualMediaAndroidPlayerPage(string url)
        {
            Logger.o.Info("ServiceManualMediaAndroidPlayerPage() " + url);
            InitializeComponent();
            mediaUrl = url;
        }

        /// <summary>
        /// The media is loaded on the first appearance, behind the loading overlay that
        /// MediaPlayerWebView_Navigated closes.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            if (MediaPlayerWebView.Source == null)
            {
                await PopupRefreshing.DisplayAsync();
                MediaPlayerWebView.Source = mediaUrl;
            }
        }

        private async void MediaPlayerWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Logger.o.Info("ServiceManualMediaAndroidPlayerPage Navigated");
            await PopupRefreshing.Close();
        }
    }
}
