/*
 * Hosts a hybrid web view that shows the service manual web app for one machine model and serial
 * number, and connects it to native navigation, theming and PDF download. The constructor builds
 * the view model, sends messages posted by the page to CurrentPage, and reloads the page on theme
 * changes. The first OnAppearing shows a loading popup and sets the manual URL. The first
 * Navigated closes the popup, and later navigations reload after login or toggle the download
 * button. While the page is shown, the shell's back action goes to OnPageClosing, which steps back
 * in the web history as long as CanGoBack allows. A download click reads the open manual's
 * parameters from the page and runs a view model download, with InProgress blocking a second run.
 */
using Newtonsoft.Json;
using QuadaFen.Controls;
using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.PlatformServices;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceManualQueryPage : ContentPageNoBack
    {
        /// <summary>
        /// Kept as a field so the XAML toolbar item can be taken out of and put back into
        /// ToolbarItems as pages change.
        /// </summary>
        ToolbarItem Download { get; set; }
        private ServiceManualViewModel _viewModel;
        /// <summary>
        /// Set to the navigation stack depth each time the page appears.
        /// </summary>
        public int CurrentPageLevel { get; set; }
        /// <summary>
        /// True from construction until the first Navigated event, so the manual URL is loaded and
        /// the popup closed only once, not on each return from a pushed page.
        /// </summary>
        public bool Init { get; set; } = false;
        /// <summary>
        /// Guards DownloadManualToobar_Clicked against overlapping runs; every exit path of a
        /// started download sets it back to false.
        /// </summary>
        public bool InProgress { get; set; } = false;

        public ServiceManualQueryPage(string machineModel, string serialNumber)
        {   
            Init = true;
            Logger.o.Info("ServiceManualQueryWebView()");
            InitializeComponent();
            Download = DownloadManualToobar;
            // Detaching before the item is first shown keeps this rule: the handler is attached
            // exactly when Download is in ToolbarItems, because every Add below comes with a +=
            // and every Clear with a -=.
            Download.Clicked -= DownloadManualToobar_Clicked;
            ToolbarItems.Clear();
            // The page posts strings such as "login", "list", PDF parameters or a media address,
            // and each goes to CurrentPage.
            ServiceManualQueryWebView.RegisterAction(data =>
            {
                CurrentPage(data);
            });
            BindingContext = _viewModel = new ServiceManualViewModel();
            _viewModel.MachineModel = machineModel;
            _viewModel.SerialNumber = serialNumber;
            Logger.o.Info("ServiceManualQueryWebView().machineModel", machineModel);
            Logger.o.Info("ServiceManualQueryWebView().serialNumber", serialNumber);
            // The default type; CanGoBack deletes a downloaded PDF only while the type is
            // OtherApps.
            _viewModel.Download.Type = DownloadOptions.OtherApps;
            // On a theme change the current address is rebuilt through GetNewUrl and reloaded so
            // the page shows the new theme; the cast expects the source to be a UrlWebViewSource.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) =>
            {
                var currentUrl = ((UrlWebViewSource)ServiceManualQueryWebView.Source).Url;
                ServiceManualQueryWebView.Source = new UrlWebViewSource()
                {
                    Url = Utility.GetNewUrl(currentUrl)
                };
                ServiceManualQueryWebView.Reload();
            }, null);
            Shell.SetTabBarIsVisible(this, false);
        }

        protected override async void OnAppearing()
        {
            // Assigned on every appearance and cleared in OnDisappearing, so the shell's back
            // action reaches this page only while it is visible.
            AppShell.PageClosing = OnPageClosing;
            base.OnAppearing();
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
            if (Init)
            {
                await PopupH5Refreshing.DisplayAsync();
                // The placeholders are replaced with the raw values and are not URL-encoded; model
                // "X1" and serial "S9" give BaseH5Url +
                // "/main/ServiceManual?SelectMachine=X1&SelectSerialnumber=S9", and a null value
                // simply removes its placeholder.
                string url = Config.BaseH5Url + "/main/ServiceManual" + "?SelectMachine={machineModel}&SelectSerialnumber={serialNumber}".Replace("{machineModel}", this._viewModel.MachineModel).Replace("{serialNumber}", this._viewModel.SerialNumber);
                ServiceManualQueryWebView.Source = new UrlWebViewSource()
                {
                    Url = Utility.GetNewUrl(url)
                };
                Logger.o.Info("LoadingWebView_Navigated" + Utility.GetNewUrl(url));
                // Android shows the web view at once; on iOS it is made visible in Navigated after
                // a load.
                if (Device.RuntimePlatform == Device.Android)
                {
                    ServiceManualQueryWebView.IsVisible = true;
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
        /// The shell waits on the TaskCompletionSource: true cancels the page close because the web
        /// view stepped back, and false lets the page pop.
        /// </summary>
        async void OnPageClosing(TaskCompletionSource<bool> shouldCancelWaiter)
        {
            Logger.o.Info("ServiceManualQueryWebViewWebView OnPageClosing");
            var cancelOnBack = false;
            // CanGoBack runs twice here, once for the log and once for the decision, so its side
            // effects (PDF removal, iOS theme and toolbar) also run twice.
            Logger.o.Info(await CanGoBack());
            if (await CanGoBack())
            {
                ServiceManualQueryWebView.GoBack();
                cancelOnBack = true;
            }
            // CanGoBack returns false instead of throwing, so the waiter gets a result either way.
            shouldCancelWaiter.SetResult(cancelOnBack);
        }

        private async void ServiceManualQueryWebView_LoadingPage(object sender, HybridWebView.WebViewLoadingEventArgs e)
        {
            // Each page load decides whether the swipe-back gesture is on, using the same test as
            // the back button.
            IsBackGestureAllowed = await CanGoBack();
        }

        /// <summary>
        /// Returns true only when the source URL is set, is not the site root, and the page reports
        /// a non-empty view other than "list". For example, "info" on the manual URL gives true,
        /// "list" gives false, and any exception gives false so the page can close. It also deletes
        /// a PDF downloaded for other apps and, on iOS, pushes the theme and shows the download
        /// button only on "info".
        /// </summary>
        private async Task<bool> CanGoBack()
        {
            try
            {
                if (!string.IsNullOrEmpty(_viewModel.Download.Path) && _viewModel.Download.Type == DownloadOptions.OtherApps)
                {
                    Utility.RemovePDF(_viewModel.Download.Path);
                    _viewModel.Download.Path = string.Empty;
                }
                // This is the source last assigned here, not the address the user has browsed to
                // inside the page.
                UrlWebViewSource urlWebViewSource = ((UrlWebViewSource)ServiceManualQueryWebView.Source);
                var url = urlWebViewSource.Url;
                // The page's currentPage() result comes back as a string, such as "list" or
                // "info".
                var currentPage = await ServiceManualQueryWebView.EvaluateJavaScriptAsync("currentPage()");
                if (Device.RuntimePlatform == Device.iOS)
                {
                    if (Utility.IsAppDarkTheme())
                    {
                        ServiceManualQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('dark')");
                    }
                    else
                    {
                        ServiceManualQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('light')");
                    }
                    if (currentPage == "info")
                    {
                        if (!ToolbarItems.Contains(Download))
                        {
                            Download.Clicked += DownloadManualToobar_Clicked;
                            ToolbarItems.Add(Download);
                        }
                    }
                    else
                    {
                        Download.Clicked -= DownloadManualToobar_Clicked;
                        ToolbarItems.Clear();
                    }
                }
                Logger.o.Info(!string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(currentPage) && currentPage != "list" && url != (Config.BaseH5Url + "/"));
                return !string.IsNullOrEmpty(url) && !string.IsNullOrEmpty(currentPage) && currentPage != "list" && url != (Config.BaseH5Url + "/");
            }
            catch (Exception)
            {
                return false;
            }
        }

        private async void ServiceManualQueryWebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            Logger.o.Info("ServiceManualQueryWebView_Navigated");
            // Closes the popup opened by the first OnAppearing and ends the first-load phase.
            if (Init == true)
            {
                await PopupH5Refreshing.Close();
                Init = false;
            }
            if (!string.IsNullOrEmpty(e.Url))
            {
                // Navigations to the bare site root are ignored.
                if (e.Url != (Config.BaseH5Url + "/"))
                {
                    // After a login page completes, cookies are saved on both the native and web
                    // view sides, the calling thread waits two seconds, and the manual URL is
                    // loaded again with the same query as OnAppearing.
                    if (Utility.IsLogin(e.Url))
                    {
                        //登入成功後同步Cookie
                        DependencyService.Get<IHybridCookieSaver>().SaveHttpCookies();
                        ServiceManualQueryWebView.SaveCookie();
                        System.Threading.Thread.Sleep(2000);
                        string url = Config.BaseH5Url + "/main/ServiceManual" + "?SelectMachine={machineModel}&SelectSerialnumber={serialNumber}".Replace("{machineModel}", this._viewModel.MachineModel).Replace("{serialNumber}", this._viewModel.SerialNumber);
                        ServiceManualQueryWebView.Source = new UrlWebViewSource()
                        {
                            Url = Utility.GetNewUrl(url)
                        };
                        Logger.o.Info("LoadingWebView_Navigated" + Utility.GetNewUrl(url));
                    }
                    else
                    {
                        try
                        {
                            if (Utility.IsAppDarkTheme())
                            {
                                ServiceManualQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('dark')");
                            }
                            else
                            {
                                ServiceManualQueryWebView.EvaluateJavaScriptAsync("jsChangeAppTheme('light')");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.o.Error(ex.StackTrace);
                        }
                        // On this path the button depends on the URL: only detail pages show
                        // Download.
                        if (e.Url.Contains("ServiceManual/ServiceManualDetail"))
                        {
                            if (!ToolbarItems.Contains(Download))
                            {
                                Download.Clicked += DownloadManualToobar_Clicked;
                                ToolbarItems.Add(Download);
                            }
                        }
                        else
                        {
                            Download.Clicked -= DownloadManualToobar_Clicked;
                            ToolbarItems.Clear();
                        }
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            ServiceManualQueryWebView.IsVisible = true;
                        }
                    }
                }
            }
            else
            {
                // A navigation with no URL hides the web view.
                ServiceManualQueryWebView.IsVisible = false;
            }
        }
        private async void VideoPlayer_Tapped(object sender, EventArgs e)
        {
            // Opens the Android player page with a fixed video address.
            await Shell.Current.Navigation.PushAsync(new ServiceManualMediaAndroidPlayerPage("https://sec.ch9.ms/ch9/5d93/a1eab4bf-3288-4faf-81c4-294402a85d93/XamarinShow_mid.mp4"));
        }
        /// <summary>
        /// Messages are checked in order: "login", then PDF parameters, then platform-specific
        /// handling of "list" or a media address.
        /// </summary>
        private async void CurrentPage(string currentPage)
        {
            Logger.o.Info("ServiceManualQueryWebView_CurrentPage");
            if (currentPage == "login")
            {
                // With no stored login name the login message is ignored.
                if (string.IsNullOrEmpty(AuthService.I.UserProfile.UserLoginName)) return;
                // The login query is appended to the base URL after any "/#" is removed, so a base
                // ending in "/#" loses that part before the query.
                string loginfo = Config.H5LoadingQuery.Replace("{loginName}", AuthService.I.UserProfile.UserLoginName);
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android the source is set through the main thread, since the message may
                    // arrive from another thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ServiceManualQueryWebView.Source = new UrlWebViewSource()
                        {
                            Url = Config.BaseH5Url.Replace("/#", "") + loginfo
                        };
                    });
                }
                else
                {
                    ServiceManualQueryWebView.Source = new UrlWebViewSource()
                    {
                        Url = Config.BaseH5Url.Replace("/#", "") + loginfo
                    };
                }
            }
            else if (currentPage.Contains("contentID=") && currentPage.Contains("language="))
            {
                if (!string.IsNullOrEmpty(currentPage))
                {
                    // The order of fields matters: contentID must come first and language second.
                    // For "contentID=42&language=en" this gives 42 and "en", and an empty
                    // contentID value stays 0.
                    var currentData = currentPage.Split('&');
                    long contentID = 0;
                    var contentIDstr = currentData[0].Split('=')[1];
                    if (!string.IsNullOrEmpty(contentIDstr))
                    {
                        contentID = long.Parse(contentIDstr);
                    }
                    var language = currentData[1].Split('=')[1];
                    // The login name and CWSID are joined with a comma and passed as the cert
                    // query value of the detail URL.
                    var cert = AuthService.I.UserProfile.UserLoginName + "," + AuthService.I.UserProfile.CWSID;
                    string url = Config.BaseH5Url + "/ServiceManual/ServiceManualDetail?" + currentPage + "&cert=" + cert;

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // Android delays the push by 200 ms on a one-shot timer (returning false
                        // stops it), then pushes on the main thread.
                        Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
                        {
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await Shell.Current.Navigation.PushAsync(new ServiceManualPdfPreviewPage(url, contentID, language));
                            });
                            return false;
                        });
                    }
                    else
                    {
                        await Shell.Current.Navigation.PushAsync(new ServiceManualPdfPreviewPage(url, contentID, language));
                    }
                }
                else
                {
                    Logger.o.Info("ServiceManualQueryPage CurrentPage Pdf Preview Parameter empty.");
                }

            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS, "list" shows the download button. Any other message removes it and opens
                // the iOS player if it contains "http" in any letter case, or else shows a toast.
                if (currentPage == "list")
                {
                    if (!ToolbarItems.Contains(Download))
                    {
                        Download.Clicked += DownloadManualToobar_Clicked;
                        ToolbarItems.Add(Download);
                    }
                }
                else
                {
                    Download.Clicked -= DownloadManualToobar_Clicked;
                    ToolbarItems.Clear();
                    if (!string.IsNullOrEmpty(currentPage) && currentPage.ToLower().Contains("http"))
                    {
                        await Shell.Current.Navigation.PushAsync(new ServiceManualMediaIOSPlayerPage(currentPage));
                    }
                    else
                    {
                        await PopupToast.Display(AppResources.VideoPlayTips);
                    }
                }
            }
            else
            {
                // On Android, an address containing "http" opens the player after the same 200 ms
                // delay, and anything else shows a toast.
                if (!string.IsNullOrEmpty(currentPage) && currentPage.ToLower().Contains("http"))
                {
                    Device.StartTimer(TimeSpan.FromMilliseconds(200), () =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await Shell.Current.Navigation.PushAsync(new ServiceManualMediaAndroidPlayerPage(currentPage));
                        });
                        return false;
                    });
                }
                else
                {
                    await PopupToast.Display(AppResources.VideoPlayTips);
                }
            }
        }
        private async void DownloadManualToobar_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (!InProgress)
                {
                    Logger.o.Info("ServiceManualQueryPage DownloadManualToobar_Clicked");
                    // The page returns JSON that is read as ServiceManual; for example
                    // {"contentID":"42","language":"en"} sets ContentID to 42 and Language to
                    // "en", and an empty contentID sets 0.
                    var pdfPerparameters = await ServiceManualQueryWebView.EvaluateJavaScriptAsync("jsGetQueryParam()");
                    Logger.o.Info(pdfPerparameters);
                    if (!string.IsNullOrEmpty(pdfPerparameters))
                    {
                        // Checked again after the await, because another click may have started a
                        // download while the script ran.
                        if (!InProgress)
                        {
                            InProgress = true;
                            var ServiceManual = JsonConvert.DeserializeObject<ServiceManual>(pdfPerparameters);
                            if (string.IsNullOrEmpty(ServiceManual.contentID))
                            {
                                _viewModel.Download.ContentID = 0;
                            }
                            else
                            {
                                _viewModel.Download.ContentID = long.Parse(ServiceManual.contentID);
                            }
                            _viewModel.Download.Language = ServiceManual.language;
                            // iOS always uses OtherApps. Other platforms ask through an action
                            // sheet, and choosing Cancel or dismissing it downloads nothing but
                            // still releases the guard.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                _viewModel.Download.Type = DownloadOptions.OtherApps;
                                await _viewModel.OnDownloadCommand();
                            }
                            else
                            {
                                string[] parts = { AppResources.InternalStorage, AppResources.ExternalStorage };
                                var selected = await DisplayActionSheet(AppResources.DownloadOptions, AppResources.Cancel, null, parts);
                                // The chosen button is matched against the localized captions;
                                // Cancel or dismissing the sheet starts no download.
                                if (selected == AppResources.InternalStorage)
                                {
                                    _viewModel.Download.Type = DownloadOptions.InternalStorage;
                                    await _viewModel.OnInternalStorageCommand();
                                }
                                else if (selected == AppResources.ExternalStorage)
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
                        // With no parameters from the page, a toast tells the user to open a
                        // manual first.
                        await PopupToast.Display(AppResources.ServiceManualQueryPageTips);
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
                // Any failure restores the default OtherApps type and releases the guard so the
                // next click can try again; the message is logged at info level.
                _viewModel.Download.Type = DownloadOptions.OtherApps;
                InProgress = false;
                Logger.o.Info("DownloadPdfToobar_Clicked:" + ex.Message);
            }
        }
    }
}
