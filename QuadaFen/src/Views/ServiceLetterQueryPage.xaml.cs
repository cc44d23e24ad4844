/*
 * Hosts a web view that shows the service-letter pages and keeps the native toolbar, back handling
 * and theme in step with them. The constructor routes data the hybrid web view passes back to
 * CurrentPage, builds the view model and reloads on theme changes. OnAppearing loads the filter
 * page once, guarded by Init, which the first Navigated event clears after closing the loading
 * popup. Back presses go through OnPageClosing and CanGoBack, which asks the page script for its
 * current page name. Navigated, CurrentPage and CanGoBack each show or hide the download item,
 * whose handler reads query parameters from the script and downloads through the view model, with
 * InProgress blocking overlapping downloads.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

using QuadaFen.Controls;
using QuadaFen.PlatformServices;
using QuadaFen.Util;
using QuadaFen.Consts;
using QuadaFen.ViewModels;
using QuadaFen.Services;
using QuadaFen.Resources;

using static QuadaFen.Controls.HybridWebView;


namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceLetterQueryPage : ContentPageNoBack
    {
        /// <summary>
        /// Binding context; its Download object carries file id, name, publication number, type and
        /// path between this page and the view model's download commands.
        /// </summary>
        ServiceLetterDetailViewModel _viewModel;
        /// <summary>
        /// Keeps the XAML toolbar item so it can be re-added after ToolbarItems.Clear() takes it
        /// off the toolbar.
        /// </summary>
        private ToolbarItem Download
        {
            get;
            set;
        }

        /// <summary>
        /// Navigation stack depth, recorded each time the page appears.
        /// </summary>
        public int CurrentPageLevel
        {
            get;
            set;
        }

        /// <summary>
        /// True until the first Navigated event; gates the one-time load of the filter page and the
        /// loading popup.
        /// </summary>
        public bool Init
        {
            set;
            get;
        }

        /// <summary>
        /// Set while a download runs, so a second tap shows a toast instead of starting another
        /// download.
        /// </summary>
        public bool InProgress { set; get; }

        public ServiceLetterQueryPage()
        {
            Init = true;
            Logger.o.Info("ServiceLetterQueryWebView()");
            InitializeComponent();

            // The item starts hidden with no handler; later code pairs each Add with += and each
            // Clear with -=, which keeps a single subscription while the item is shown.
            Download = DownloadPdfToolbar;
            Download.Clicked -= DownloadPdfToolbar_Clicked;

            ToolbarItems.Clear();

            // Every value the hybrid web view sends back, such as a page name or a query string,
            // is handled by CurrentPage.
            ServiceLetterQueryWebView.RegisterAction((data) => CurrentPage(data));

            BindingContext = _viewModel = new ServiceLetterDetailViewModel();
            _viewModel.Download.Type = DownloadOptions.OtherApps;


            // On a theme change the current address is passed through Utility.GetNewUrl again and
            // the web view reloaded.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) => {
                string url = ((UrlWebViewSource)ServiceLetterQueryWebView.Source).Url;
                ServiceLetterQueryWebView.Source = new UrlWebViewSource
                {
                    Url = Utility.GetNewUrl(url)
                };
                ServiceLetterQueryWebView.Reload();
            });

            Shell.SetTabBarIsVisible(this, false);
        }

        protected async override void OnAppearing()
        {
            // The back hook is registered only while the page is visible; OnDisappearing sets it
            // back to null so other pages' back presses do not reach this web view.
            AppShell.PageClosing = OnPageClosing;
            base.OnAppearing();

            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
            // Only the first appearance loads the filter page; returning from a pushed page leaves
            // the web view where it was, because Navigated has already cleared Init.
            if (Init)
            {
                // The popup opened here is closed by the first Navigated event.
                await PopupH5Refreshing.DisplayAsync();

                ServiceLetterQueryWebView.Source = new UrlWebViewSource
                {
                    Url = Utility.GetNewUrl(Config.BaseH5Url + @"/ServiceLetter/filter")
                };

                Logger.o.Info("LoadingWebView_Navigated" + Utility.GetNewUrl(Config.BaseH5Url + @"/ServiceLetter/filter"));

                // Android shows the web view at once, while iOS waits until Navigated reaches a
                // page other than the login address.
                if (Device.RuntimePlatform == "Android")
                {
                    ServiceLetterQueryWebView.IsVisible = true;
                }
            }
        }

        protected override void OnDisappearing()
        {
            AppShell.PageClosing = null;
            IsBackGestureAllowed = false;
            base.OnDisappearing();
        }

        /// <summary>
        /// Back hook invoked through AppShell.PageClosing; it goes back inside the web view when
        /// CanGoBack allows it and reports true through the waiter, otherwise false.
        /// </summary>
        private async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
        {
            Logger.o.Info("ServiceLetterQueryWebViewWebView OnPageClosing");
            bool isHandleBack = false;

            // Each CanGoBack call re-runs the script query, PDF cleanup and toolbar updates, so
            // this log line triggers them as well.
            Logger.o.Info("CanGoBack？" + (await CanGoBack()).ToString());
            if (await CanGoBack())
            {
                ServiceLetterQueryWebView.GoBack();
                isHandleBack = true;
            }

            // Always reached, because CanGoBack catches its own exceptions and returns false, so
            // the waiting caller is released.
            shouldCancelWaiter.SetResult(isHandleBack);
        }

        private async void ServiceLetterQueryWebView_LoadingPage(object sender, WebViewLoadingEventArgs e)
        {
            // The swipe-back gesture is enabled only while the web view has an earlier page of its
            // own to return to.
            IsBackGestureAllowed = await CanGoBack();
            
        }

        /// <summary>
        /// Returns true only when the source address is set, the script reports a non-empty page
        /// name other than "filter", and the address is not the base address plus "/". For example
        /// "letterDetail" on a deeper address gives true, while "filter" gives false. Any
        /// exception, such as a failed script call, gives false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CanGoBack()
        {
            try
            {
                // A recorded download path whose type is the enum's zero value has its file
                // removed and the path cleared on each back check.
                if (!string.IsNullOrEmpty(_viewModel.Download.Path) && _viewModel.Download.Type==0)
                {
                    Utility.RemovePDF(_viewModel.Download.Path);
                    _viewModel.Download.Path = string.Empty;
                }

                var url = ((UrlWebViewSource)ServiceLetterQueryWebView.Source).Url;
                // The script returns the page name that the checks below compare against "filter"
                // and "letterDetail".
                var currentPage = await ServiceLetterQueryWebView.EvaluateJavaScriptAsync("currentPage()");
                if (Device.RuntimePlatform == "iOS")
                {
                    if (Utility.IsAppDarkTheme())
                    {
                        // These theme calls are not awaited, so they run alongside the rest of the
                        // check.
                        ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('dark')");
                    }
                    else
                    {
                        ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('light')");
                    }

                    if (currentPage == "letterDetail")
                    {
                        // On iOS the download item is shown only on the "letterDetail" page and
                        // removed elsewhere.
                        if (!ToolbarItems.Contains(Download))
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
                Logger.o.Info(!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(currentPage) && currentPage != "filter" && url != Config.BaseH5Url + "/");

                return !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(currentPage) && currentPage != "filter" && url != Config.BaseH5Url + "/";
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs after each navigation. An empty address hides the web view and the bare base
        /// address is ignored. A login address saves cookies, pauses and then loads the filter
        /// page. Any other address applies the app theme and shows the download item only on
        /// letterPDF pages.
        /// </summary>
        private async void ServiceLetterQueryWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Logger.o.Info("ServiceLetterQueryWebView_Navigated" + e.Url);
            if (Init)
            {
                await PopupH5Refreshing.Close();
                Init = false;
            }

            if (!string.IsNullOrEmpty(e.Url))
            {
                if (e.Url != Config.BaseH5Url + "/")
                {
                    if (Utility.IsLogin(e.Url))
                    {
                        // Cookies are saved both through the platform cookie saver and through the
                        // web view before the source moves off the login address.
                        DependencyService.Get<IHybridCookieSaver>().SaveHttpCookies();
                        ServiceLetterQueryWebView.SaveCookie();
                        // Blocks the current thread for 2000 ms before the filter page is
                        // requested.
                        System.Threading.Thread.Sleep(2000);
                        ServiceLetterQueryWebView.Source = new UrlWebViewSource
                        {
                            Url = Utility.GetNewUrl(Config.BaseH5Url + @"/ServiceLetter/filter")
                        };

                        Logger.o.Info("LoadingWebView_Navigated" + Utility.GetNewUrl(Config.BaseH5Url + @"/ServiceLetter/filter"));
                    }
                    else
                    {
                        try {
                            if (Utility.IsAppDarkTheme())
                            {
                                ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('dark')");
                            }
                            else
                            {
                                ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('light')");
                            }
                        }
                        catch (Exception ex) {
                            Logger.o.Error(ex.StackTrace);
                        }

                        // The download item appears only for PDF view addresses; any other address
                        // removes it along with its handler.
                        if (e.Url.Contains("/ServiceLetter/letterPDF"))
                        {
                            if (!ToolbarItems.Contains(Download))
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

                        // On iOS this is where the web view first becomes visible.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            ServiceLetterQueryWebView.IsVisible = true;
                        }
                    }
                }
            }
            else
            {
                ServiceLetterQueryWebView.IsVisible = false;
            }
        }


        async void VideoPlayer_Tapped(object sender, EventArgs e)
        {
            // Opens the media player page for a fixed video address.
            await Shell.Current.Navigation.PushAsync(new ServiceManualMediaAndroidPlayerPage("https://sec.ch9.ms/ch9/5d93/a1eab4bf-3288-4faf-81c4-294402a85d93/XamarinShow_mid.mp4"));
        }

        /// <summary>
        /// "login" rebuilds the address from Config.H5LoadingQuery with the user's login name in
        /// place of {loginName}, appended to the base address with "/#" removed, and does nothing
        /// when no login name is known. A value that holds both "publicationNo=" and "fileID="
        /// shows the download item on platforms other than Android.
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

                string loginfo = Config.H5LoadingQuery.Replace("{loginName}", AuthService.I.UserProfile.UserLoginName);

                if (Device.RuntimePlatform == "Android")
                {
                    // On Android the source change is posted to the main thread, while other
                    // platforms set it directly.
                    Device.BeginInvokeOnMainThread(() => {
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
                    if (Device.RuntimePlatform != "Android")
                    {
                        if (!ToolbarItems.Contains(Download))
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
        /// Reads the letter's query parameters from the page as JSON and copies file id, file name
        /// and publication number into the view model. iOS then downloads straight to other apps,
        /// while other platforms ask for internal or external storage, and Cancel ends without
        /// downloading. InProgress is cleared on every path, and an exception also resets the type
        /// to OtherApps.
        /// </summary>
        private async void DownloadPdfToolbar_Clicked(object sender, EventArgs e)
        {
            try
            {
                if(InProgress == false)
                {
                    Logger.o.Info("ServiceLetterQueryPage DownloadPdfToolbar_Clicked");
                    // The script is expected to return a JSON object that maps onto
                    // ServiceLetterDetail, or nothing when no letter is open.
                    var v = await ServiceLetterQueryWebView.EvaluateJavaScriptAsync("jsGetQueryParam()");

                    Logger.o.Info(v);
                    if (!string.IsNullOrEmpty(v))
                    {
                            if (InProgress == false)
                            {
                                InProgress = true;

                                var t = JsonConvert.DeserializeObject<ServiceLetterDetail>(v);
                                // An empty or missing file id is sent as "0".
                                if (string.IsNullOrEmpty(t.FileID))
                                {
                                    _viewModel.Download.FileID = "0";
                                }
                                else
                                {
                                    _viewModel.Download.FileID = t.FileID;
                                }

                                _viewModel.Download.FileName = t.FileName;
                                _viewModel.Download.PublicationNo = t.PublicationNo;

                                if (Device.RuntimePlatform == "iOS")
                                {
                                    _viewModel.Download.Type = DownloadOptions.OtherApps;
                                    await _viewModel.OnDownloadCommand();
                                }
                                else
                                {
                                    // The action sheet returns the chosen button's label, so the
                                    // choice is matched against the same resource strings.
                                    var result = await DisplayActionSheet(AppResources.DownloadOptions, AppResources.Cancel, null, AppResources.InternalStorage, AppResources.ExternalStorage);

                                    if (result == AppResources.InternalStorage)
                                    {
                                        _viewModel.Download.Type = DownloadOptions.InternalStorage;
                                        await _viewModel.OnInternalStorageCommand();
                                    }
                                    else if (result == AppResources.ExternalStorage)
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
                        // The toast tells the user that no letter parameters were available.
                        await PopupToast.Display(AppResources.ServiceManualQueryPageTips);
                        InProgress = false;
                    }
                }
                else
                {
                    // A download is already running, so only a notice is shown.
                    await PopupToast.Display(AppResources.DownloadInProgress);
                }
            }
            catch (Exception ex)
            {
                _viewModel.Download.Type = DownloadOptions.OtherApps;
                InProgress = false;

                Logger.o.Info("DownloadPdfToobar_Clicked:" + ex.Message);
            }
        }
    }
}
