using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Util;
using Xamarin.Forms;

namespace QuadaFen.Views
{
    /// <summary>
    /// A modal page that shows a local document (terms of use, privacy notice) in the caller's
    /// web view. The web view is handed over by reference: it is taken out of the caller's layout
    /// and shown here; a missing one is made and handed back.
    /// </summary>
    public class WebFrame : ContentPage
    {
        private readonly WebView webView;

        public WebFrame(ref WebView webView)
        {
            Logger.o.Info("WebFrame()");
            webView = webView ?? new WebView();
            this.webView = webView;
            // A view can have one parent only, so it leaves the caller's layout first.
            (webView.Parent as Layout<View>)?.Children.Remove(webView);
            webView.HorizontalOptions = LayoutOptions.FillAndExpand;
            webView.VerticalOptions = LayoutOptions.FillAndExpand;
            webView.IsVisible = true;

            var closeButton = new Button
            {
                Text = AppResources.Close,
                HorizontalOptions = LayoutOptions.End
            };
            closeButton.SetDynamicResource(Button.TextColorProperty, "SecondaryTextColor");
            closeButton.BackgroundColor = Color.Transparent;
            // The page is shown modally without a navigation bar, so it closes itself.
            closeButton.Clicked += async (sender, e) => await Navigation.PopModalAsync();

            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Content = new StackLayout
            {
                Padding = new Thickness(0, 20, 0, 0),
                Children = { closeButton, webView }
            };
        }

        /// <summary>
        /// Loads the local document whose name is path, relative to Config.LocalUrl.
        /// </summary>
        public void SetContent(string path)
        {
            Logger.o.Info("WebFrame.SetContent " + path);
            webView.Source = Config.LocalUrl + path;
        }
    }
}
