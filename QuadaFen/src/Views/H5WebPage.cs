using QuadaFen.Consts;
using QuadaFen.Controls;
using QuadaFen.PlatformServices;
using QuadaFen.Services;
using QuadaFen.Util;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuadaFen.Views
{
    /// <summary>
    /// Base of the pages that show one H5 route in a HybridWebView, the way ServiceManualQueryPage
    /// and ServiceLetterQueryPage do it: the route is loaded through Utility.GetNewUrl on the first
    /// appearance, a "login" callback signs the web view in through Config.H5LoadingQuery, the web
    /// page follows the app theme, and back steps back inside the web view until the page reports
    /// its root screen.
    /// </summary>
    public class H5WebPage : ContentPageNoBack
    {
        protected HybridWebView H5View { get; private set; }

        /// <summary>
        /// The address loaded on the first appearance and again after a login redirect.
        /// </summary>
        public string H5Url { get; private set; }

        /// <summary>
        /// The name currentPage() reports on the page's first screen; there back closes the page.
        /// </summary>
        public string RootPage { get; private set; }

        /// <summary>
        /// True until the first Navigated event, so returning to the page does not reload it.
        /// </summary>
        public bool Init { get; set; } = true;

        protected void InitializeH5(HybridWebView webView, string url, string rootPage)
        {
            H5View = webView;
            H5Url = url;
            RootPage = rootPage;
            H5View.RegisterAction(data => CurrentPage(data));
            H5View.Navigated += H5View_Navigated;
            H5View.LoadingPage += H5View_LoadingPage;

            // The current address goes through Utility.GetNewUrl again so the page picks up the
            // theme that was just chosen.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) =>
            {
                if (H5View.Source is UrlWebViewSource source)
                {
                    H5View.Source = new UrlWebViewSource
                    {
                        Url = Utility.GetNewUrl(source.Url)
                    };
                }
            });
            Shell.SetTabBarIsVisible(this, false);
        }

        protected override async void OnAppearing()
        {
            AppShell.PageClosing = OnPageClosing;
            base.OnAppearing();
            if (Init && !string.IsNullOrEmpty(H5Url))
            {
                await PopupH5Refreshing.DisplayAsync();
                H5View.Source = new UrlWebViewSource
                {
                    Url = Utility.GetNewUrl(H5Url)
                };
                Logger.o.Info("H5WebPage " + Utility.GetNewUrl(H5Url));
            }
        }

        protected override void OnDisappearing()
        {
            AppShell.PageClosing = null;
            IsBackGestureAllowed = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// Called with every call of the web page other than "login".
        /// </summary>
        protected virtual void OnH5Action(string data)
        {
        }

        private async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
        {
            Logger.o.Info("H5WebPage OnPageClosing");
            var cancelOnBack = false;
            if (await CanGoBack())
            {
                H5View.GoBack();
                cancelOnBack = true;
            }
            // True keeps the page open because the web view stepped back instead.
            shouldCancelWaiter.SetResult(cancelOnBack);
        }

        private async void H5View_LoadingPage(object sender, HybridWebView.WebViewLoadingEventArgs e)
        {
            IsBackGestureAllowed = await CanGoBack();
        }

        private async Task<bool> CanGoBack()
        {
            try
            {
                var url = ((UrlWebViewSource)H5View.Source).Url;
                var currentPage = await H5View.EvaluateJavaScriptAsync("currentPage()");
                return !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(currentPage) && currentPage != RootPage && url != (Config.BaseH5Url + "/");
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async void H5View_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Logger.o.Info("H5WebPage Navigated " + e.Url);
            if (Init)
            {
                await PopupH5Refreshing.Close();
                Init = false;
            }
            if (string.IsNullOrEmpty(e.Url) || e.Url == (Config.BaseH5Url + "/"))
            {
                return;
            }
            if (Utility.IsLogin(e.Url))
            {
                // After the login redirect the cookies are saved natively and in the web view,
                // then the page's address is loaded again so it opens signed in.
                DependencyService.Get<IHybridCookieSaver>().SaveHttpCookies();
                H5View.SaveCookie();
                H5View.Source = new UrlWebViewSource
                {
                    Url = Utility.GetNewUrl(H5Url)
                };
            }
            else
            {
                try
                {
                    _ = H5View.EvaluateJavaScriptAsync(Utility.IsAppDarkTheme() ? "jsChangeAppTheme('dark')" : "jsChangeAppTheme('light')");
                }
                catch (Exception ex)
                {
                    Logger.o.Error(ex.StackTrace);
                }
            }
        }

        private void CurrentPage(string currentPage)
        {
            Logger.o.Info("H5WebPage CurrentPage " + currentPage);
            if (currentPage == CurrentH5Page.LoginPage)
            {
                // Nothing is done without a signed-in user name, which the login query needs.
                if (string.IsNullOrEmpty(AuthService.I.UserProfile.UserLoginName)) return;
                string loginfo = Config.H5LoadingQuery.Replace("{loginName}", AuthService.I.UserProfile.UserLoginName);
                // The callback may come from another thread, so the source is set on the main one.
                Device.BeginInvokeOnMainThread(() =>
                {
                    H5View.Source = new UrlWebViewSource
                    {
                        Url = Config.BaseH5Url.Replace("/#", "") + loginfo
                    };
                });
            }
            else
            {
                OnH5Action(currentPage);
            }
        }
    }
}
