/*
 * Shows a locally hosted notice document in a hybrid web view and keeps it in step with the app
 * theme and back navigation. The page loads Config.LocalUrl plus the notice name and hides the tab
 * bar. After each navigation and on every ThemeChanged message, it passes the numeric display mode
 * to the page script's changeBackground. While the page is visible, AppShell's closing hook makes
 * a back request step back inside the web view when the current document lacks _webviewRoot, and
 * close the page otherwise.
 */
using QuadaFen.Consts;
using QuadaFen.Controls;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Util;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsOfUsePage : ContentPageNoBack
    {
        public TermsOfUsePage(string noticeName, string title)
        {

            Logger.o.Info("TermsOfUseWebView()");

            InitializeComponent();

            TermsOfUseWebView.Source = Config.LocalUrl + noticeName;

            Title = title;

            Xamarin.Forms.MessagingCenter.Subscribe<Services.ThemeService>(this, "ThemeChanged", (sender) =>
            {
                int theme = (int)ThemeService.I.CurrentDisplayMode;

                try
                {
                    _ = TermsOfUseWebView.EvaluateJavaScriptAsync($"changeBackground({theme})");
                }
                catch (Exception ex)
                {
                    Logger.o.Info("TermsOfUsePage() ThemeChanged" );
                    Logger.o.Info(ex);
                }
            });

            Shell.SetTabBarIsVisible(this, false);
        }

        protected override void OnAppearing()
        {
            // The handler is registered here rather than in the constructor, so it is active only
            // between appearing and disappearing.
            AppShell.PageClosing = OnPageClosing;
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            AppShell.PageClosing = null;
            // This is reset on leaving, and LoadingPage sets it again from CanGoBack when the next
            // document loads.
            IsBackGestureAllowed = false;
            base.OnDisappearing();
        }

        private async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
        {
            Logger.o.Info("TermsOfUseWebView OnPageClosing");

            var shouldCancel = false;
            if (await CanGoBack())
            {
                TermsOfUseWebView.GoBack();
                shouldCancel = true;
            }
            // The waiter is completed on every path, and true tells AppShell to cancel closing
            // because the web view went back one step instead.
            shouldCancelWaiter.SetResult(shouldCancel);
        }

        private async void TermsOfUseWebView_LoadingPage(object sender, HybridWebView.WebViewLoadingEventArgs e)
        {
            IsBackGestureAllowed = await CanGoBack();
        }

        async Task<bool> CanGoBack()
        {
            try
            {
                // A document without the _webviewRoot global counts as one the view can go back
                // from, and any script failure yields false, so the page simply closes.
                var result = await TermsOfUseWebView.EvaluateJavaScriptAsync("(typeof _webviewRoot == 'undefined')");
                return result == "true";
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void TermsOfUseWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Logger.o.Info("TermsOfUseWebView_Navigated");

            // The display mode enum reaches the script as its integer value inside the
            // changeBackground call.
            int theme = (int)ThemeService.I.CurrentDisplayMode;

            try
            {
                _ = TermsOfUseWebView.EvaluateJavaScriptAsync($"changeBackground({theme})");
            }
            catch (Exception ex)
            {
                Logger.o.Info("TermsOfUsePage() TermsOfUseWebView_Navigated");
                Logger.o.Info(ex);
            }
        }
    }
}
