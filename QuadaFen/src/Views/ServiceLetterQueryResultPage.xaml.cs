/*
 * Shows a service letter for one publication number inside a hybrid web view and lets the user
 * download the letter's PDF. The first appearance loads the letter detail page behind a refreshing
 * popup, and the first Navigated event closes that popup. Navigation events and the page's own
 * currentPage() script decide whether the Download toolbar item is shown. AppShell.PageClosing is
 * routed here while the page is visible, so a back request first steps back inside the web view
 * and only closes the page when there is no page left to go back to. The Download item is kept in
 * a field so it can be taken out of ToolbarItems and put back again.
 */
using QuadaFen.Consts;
using QuadaFen.Controls;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.PlatformServices;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceLetterQueryResultPage : ContentPageNoBack
    {
        /// <summary>
        /// Holds the publication number and the download settings (path, type, file data) used by
        /// the download commands and by CanGoBack.
        /// </summary>
        private ServiceLetterDetailViewModel _viewModel;
        /// <summary>
        /// Depth of the Shell navigation stack, recorded each time the page appears.
        /// </summary>
        public int CurrentPageLevel { get; set; }
        public bool Init { get; set; }
        /// <summary>
        /// Kept so the toolbar item can be re-added after ToolbarItems.Clear() has removed it.
        /// </summary>
        ToolbarItem Download { get; set; }
        /// <summary>
        /// Blocks a second download from starting while one is still running; every exit from the
        /// click handler resets it.
        /// </summary>
        public bool InProgress { get; set; }

        public ServiceLetterQueryResultPage(string PublicationNo)
        {
            // Init makes the first OnAppearing load the detail URL; the first Navigated event sets
            // it back to false.
            Init = true;
            Logger.o.Info("ServiceLetterQueryWebView()");
            InitializeComponent();
            Download = DownloadPdfToolbar;

            // The item starts hidden and without a handler; the click handler is attached only
            // when the item is added to the toolbar.
            DownloadPdfToolbar.Clicked -= DownloadPdfToolbar_Clicked;
            ToolbarItems.Clear();

            // JavaScript messages from the hosted page arrive as strings in CurrentPage, such as
            // "login" or a PDF query string.
            ServiceLetterQueryWebView.RegisterAction(data => CurrentPage(data));
            BindingContext = _viewModel = new ServiceLetterDetailViewModel();
            _viewModel.PublicationNo = PublicationNo;

            Logger.o.Info("ServiceLetterQueryWebView().PublicationNo", PublicationNo);
            _viewModel.Download.Type = DownloadOptions.OtherApps;

            // After a theme change, rebuilds the current URL through Utility.GetNewUrl and
            // reloads, so the H5 page is rendered again for the new theme.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", sender =>
            {
                var url = (ServiceLetterQueryWebView.Source as UrlWebViewSource).Url;
                ServiceLetterQueryWebView.Source = new UrlWebViewSource
                {
                    Url = Utility.GetNewUrl(url)
                };
                ServiceLetterQueryWebView.Reload();
            });
            // hide tabbar when this page is displayed
            Shell.SetTabBarIsVisible(this, false);
        }

        protected override async void OnAppearing()
        {
            // Set before base.OnAppearing and cleared in OnDisappearing, so back requests reach
            // OnPageClosing only while this page is showing.
            AppShell.PageClosing = OnPageClosing;
            base.OnAppearing();

            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

            // Only the first appearance loads the page; coming back from a pushed page keeps the
            // web view's current page.
            if (Init == true)
            {
                await PopupH5Refreshing.DisplayAsync();
                // For example, a publication number of X1 gives "?publicationNo=X1", added to
                // BaseH5Url + "/ServiceLetter/letterDetail".
                string queryParam = ("?publicationNo={publicationNo}")
                    .Replace("{publicationNo}", _viewModel.PublicationNo);
                ServiceLetterQueryWebView.Source = new UrlWebViewSource
                {
                    Url = Utility.GetNewUrl(Config.BaseH5Url + "/ServiceLetter/letterDetail" + queryParam)
                };
                Logger.o.Info("LoadingWebView_Navigated" + Utility.GetNewUrl(Config.BaseH5Url + "/ServiceLetter/letterDetail" + queryParam));
                // Android shows the web view at once, while iOS waits until Navigated.
                if (Device.RuntimePlatform == Device.Android)
                {
                    ServiceLetterQueryWebView.IsVisible = true;
                }
            }     
        }

        protected override void OnDisappearing()
        {
            AppShell.PageClosing = null;
            // The back gesture stays off until LoadingPage turns it on again through CanGoBack.
            IsBackGestureAllowed = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// Completes the shell's waiter with true when it has stepped back inside the web view,
        /// which cancels closing the page, and with false otherwise.
        /// </summary>
        private async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
        {
            Logger.o.Info("ServiceLetterQueryWebView OnPageClosing");
            var shouldCancel = false;

            Logger.o.Info("cangoback?" + (await CanGoBack()).ToString());
            if (await CanGoBack())
            {
                ServiceLetterQueryWebView.GoBack();
                shouldCancel = true;  // cancel only if there is webpage to go back
            }

            shouldCancelWaiter.SetResult(shouldCancel);
        }


        /// <summary>
        /// Allows the back gesture only while there is a web page to go back to, checked again on
        /// each page load.
        /// </summary>
        private async void ServiceLetterQueryWebView_LoadingPage(object sender, HybridWebView.WebViewLoadingEventArgs e)
        {
            IsBackGestureAllowed = await CanGoBack();
        }

        /// <summary>
        /// Works out whether a back request should stay inside the web view. It also deletes any
        /// PDF handed to other apps, and on iOS it syncs the theme and the Download item, because
        /// these checks run on every load and every back request. Any exception, such as a failed
        /// script call or a source that is not a URL source, returns false, so the page just
        /// closes.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CanGoBack()
        {
            try
            {
                // A PDF saved for another app is deleted and its path cleared as soon as
                // navigation moves on.
                if (string.IsNullOrEmpty(_viewModel.Download.Path) == false && _viewModel.Download.Type == DownloadOptions.OtherApps)
                {
                    Utility.RemovePDF(_viewModel.Download.Path);
                    _viewModel.Download.Path = string.Empty;
                }

                var url = ((UrlWebViewSource)(ServiceLetterQueryWebView.Source)).Url;
                // Asks the hosted page for its own name, such as "letterDetail" or "letterPDF".
                var currentPage = await ServiceLetterQueryWebView.EvaluateJavaScriptAsync("currentPage()");
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (Utility.IsAppDarkTheme() == true)
                    {
                        ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('dark')");
                    }
                    else
                    {
                        ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('light')");
                    }

                    // On iOS the toolbar follows the page name given by the script, not the URL.
                    if (currentPage == "letterPDF")
                    {
                        if (this.ToolbarItems.Contains(Download) == false)
                        {
                            Download.Clicked += DownloadPdfToolbar_Clicked;
                            ToolbarItems.Add(Download);
                        }
                    }
                    else
                    {
                        Download.Clicked -= DownloadPdfToolbar_Clicked;
                        ToolbarItems.Clear();
                    }
                }


                Logger.o.Info(currentPage);
                // False for an empty URL or page name, the letter detail page, or the bare H5
                // root, so that back closes the page there. For "letterPDF" on a non-root URL it
                // returns true, and back goes to the detail page.
                return !(string.IsNullOrEmpty(url) ||
                        string.IsNullOrEmpty(currentPage) ||
                        currentPage == "letterDetail" ||
                        url == Config.BaseH5Url + "/");
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Closes the first-load popup, handles the login redirect, and on other pages syncs the
        /// theme and shows the Download item only on the PDF page.
        /// </summary>
        async void ServiceLetterQueryWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Logger.o.Info("ServiceLetterQueryResultWebView_Navigated" + e.Url);

            if (Init == true)
            {
                await PopupH5Refreshing.Close();
                Init = false;
            }

            if (string.IsNullOrEmpty(e.Url) == false)
            {
                if (e.Url != Config.BaseH5Url + "/")
                {
                    // After a login page, the cookies are saved and the detail URL is loaded
                    // again, so the letter opens with the new session.
                    if (Utility.IsLogin(e.Url) == true)
                    {
                        var cookies = DependencyService.Get<IHybridCookieSaver>().SaveHttpCookies();
                        this.ServiceLetterQueryWebView.SaveCookie();
                        // Blocks the current thread for two seconds between saving the cookies and
                        // setting the new source.
                        System.Threading.Thread.Sleep(2000);

                        string queryParam = ("?publicationNo={publicationNo}")
                    .Replace("{publicationNo}", _viewModel.PublicationNo);
                        ServiceLetterQueryWebView.Source = new UrlWebViewSource
                        {
                            Url = Utility.GetNewUrl(Config.BaseH5Url + "/ServiceLetter/letterDetail" + queryParam)
                        };
                        Logger.o.Info("LoadingWebView_Navigated" + Utility.GetNewUrl(Config.BaseH5Url + "/ServiceLetter/letterDetail" + queryParam));
                    }
                    else
                    {
                        try
                        {
                            // A failed theme script is only logged, so the toolbar and visibility
                            // steps below still run.
                            if (Utility.IsAppDarkTheme() == true)
                            {
                                ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('dark')");
                            }
                            else
                            {
                                ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('light')");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.o.Error(ex.StackTrace);
                        }

                        // The same check as in the iOS branch of CanGoBack, but made on the URL,
                        // for example ".../ServiceLetter/letterPDF?publicationNo=...".
                        if (e.Url.Contains("/ServiceLetter/letterPDF") == true)
                        {
                            if (this.ToolbarItems.Contains(Download) == false)
                            {
                                Download.Clicked += DownloadPdfToolbar_Clicked;
                                ToolbarItems.Add(Download);
                            }
                        }
                        else
                        {
                            Download.Clicked -= DownloadPdfToolbar_Clicked;
                            ToolbarItems.Clear();
                        }

                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            ServiceLetterQueryWebView.IsVisible = true;
                        }
                    }
                }
            }
            else
            {
                // An empty navigated URL hides the web view.
                ServiceLetterQueryWebView.IsVisible = false;
            }
        }


        /// <summary>
        /// Handles strings sent by the page's script. "login" loads the H5 loading query with the
        /// user's login name, unless no login name is known. A string holding both publicationNo=
        /// and fileID= means the PDF view is open, and outside Android it shows the Download item.
        /// </summary>
        private async void CurrentPage(string currentPage)
        {
            Logger.o.Info("ServiceLetterQueryWebView_CurrentPage");
            if (currentPage == "login")
            {
                if (string.IsNullOrEmpty(AuthService.I.UserProfile.UserLoginName))
                {
                    return;
                }
                var loginfo = Config.H5LoadingQuery.Replace("{loginName}", AuthService.I.UserProfile.UserLoginName);
                // On Android the source is set through BeginInvokeOnMainThread, because the
                // callback may come on a different thread; other platforms set it directly.
                if (Device.RuntimePlatform == Device.Android)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ServiceLetterQueryWebView.Source = new UrlWebViewSource
                        {
                            Url = Config.BaseH5Url.Replace("/#", "") + loginfo
                        };
                    });
                }
                else
                {
                    ServiceLetterQueryWebView.Source = new UrlWebViewSource
                    {
                        Url = Config.BaseH5Url.Replace("/#", "") + loginfo
                    };
                }
            }
            else if (currentPage.Contains("publicationNo=") && currentPage.Contains("fileID="))
            {
                if (!string.IsNullOrEmpty(currentPage))
                {
                    string url = Config.BaseH5Url + "//ServiceLetter/letterPDF?" + currentPage;
                    // Android adds the Download item in Navigated, from the letterPDF URL, instead
                    // of here.
                    if (Device.RuntimePlatform != Device.Android)
                    {
                        if (this.ToolbarItems.Contains(Download) == false)
                        {
                            Download.Clicked += DownloadPdfToolbar_Clicked;
                            ToolbarItems.Add(Download);
                        }
                    }
                }
                else
                {
                    Logger.o.Info("ServiceManualQueryPage CurrentPage Pdf Preview Parameter empty.");
                }
            }
        }


        /// <summary>
        /// Reads the PDF's publication number, file ID and name as JSON from jsGetQueryParam(),
        /// copies them into the view model, then downloads. iOS always hands the file to other
        /// apps, while Android lets the user choose internal storage or other apps.
        /// </summary>
        private async void DownloadPdfToolbar_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The flag is checked before the script call and again after it, because another
                // click can run while this one waits on the script.
                if (InProgress == false)
                {
                    var param = await ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsGetQueryParam()");
                    Logger.o.Info("ServiceLetterQueryResultWebView DownloadManualToobar_Clicked");
                    Logger.o.Info(param);
                    if (string.IsNullOrEmpty(param) == false)
                    {
                        if (InProgress == false)
                        {
                            InProgress = true;
                            var serviceManualDetail = JsonConvert.DeserializeObject<ServiceLetterDetail>(param);
                            _viewModel.Download.PublicationNo = serviceManualDetail.PublicationNo;
                            _viewModel.Download.FileID = serviceManualDetail.FileID;
                            _viewModel.Download.FileName = serviceManualDetail.FileName;
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                _viewModel.Download.Type = DownloadOptions.OtherApps;
                                await _viewModel.OnDownloadCommand();
                            }
                            else
                            {
                                string[] arr = { AppResources.InternalStorage, AppResources.ExternalStorage };
                                // Cancel or dismissal matches neither branch, so nothing is
                                // downloaded and the flag is still cleared below.
                                var action = await DisplayActionSheet(AppResources.DownloadOptions, AppResources.Cancel, null, arr);
                                // Both choices are matched by their resource strings.
                                if (action == AppResources.InternalStorage)
                                {
                                    _viewModel.Download.Type = DownloadOptions.InternalStorage;
                                    await _viewModel.OnInternalStorageCommand();
                                }
                                else if (action == AppResources.ExternalStorage)
                                {
                                    _viewModel.Download.Type = DownloadOptions.OtherApps;
                                    await _viewModel.OnDownloadCommand();
                                }
                            }
                            InProgress = false;
                        }
                    }
                    else
                    {
                        // An empty parameter means the page gave no file data, so only a toast is
                        // shown.
                        await PopupToast.Display("Try again later");
                        InProgress = false;
                    }
                }
                else
                {
                    await PopupToast.Display(AppResources.DownloadInProgress);
                }
            }
            catch (Exception ex)
            {
                // After any failure the download type goes back to OtherApps, the constructor's
                // default, and the flag is cleared so a new click can retry.
                _viewModel.Download.Type = DownloadOptions.OtherApps;
                InProgress = false;
                Logger.o.Info("DownloadPdfToobar_Clicked:" + ex.Message);
            }
        }
    }
}
