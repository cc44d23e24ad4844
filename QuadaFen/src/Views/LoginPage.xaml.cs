/*
 * Runs sign-in through a web view that opens the login URL or the logout URL, then watches its
 * navigation and loading events for the callback URL. Both WebViewLogin_Navigated and
 * WebViewLogin_LoadingPage call OnLoginSuccess. OnLoginSuccess runs one call at a time under a
 * one-slot semaphore, reads two JavaScript globals from the page, lets an optional handler choose
 * the outcome, records the login, asks for a PIN if none is stored and navigates with Shell. The
 * shared isCancelled flag is set after a completed sign-in, which makes later events do nothing
 * until WebViewLogin_Navigating clears it. A caller awaiting WaitForComplete is released when a
 * sign-in completes.
 */
using QuadaFen.Api;
using QuadaFen.Consts;
using QuadaFen.Controls;
using QuadaFen.Resources;
using QuadaFen.PlatformServices;
using QuadaFen.Util;
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QuadaFen.Services;
using Device = Xamarin.Forms.Device;
using Page = Xamarin.Forms.Page;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Stays null until WaitForComplete creates it, so OnLoginSuccess completes it through a
        /// null-conditional call.
        /// </summary>
        TaskCompletionSource<bool> _taskCompletionSource;

        /// <summary>
        /// Reading this needs WaitForComplete to have created the completion source first.
        /// </summary>
        Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        /// <summary>
        /// Each call replaces the completion source, and the returned task finishes when
        /// OnLoginSuccess sets the result to true.
        /// </summary>
        public async Task WaitForComplete()
        {
            _taskCompletionSource = new TaskCompletionSource<bool>();

            await PopupClosedTask;
        }

        public int currentPageLevel = 0;

        /// <summary>
        /// Loading progress must be above this value before a callback URL counts; for example, 11
        /// with the callback URL triggers sign-in, while 10 does not.
        /// </summary>
        const int LoadingSuccessPercentage = 10;

        /// <summary>
        /// Shell route used after sign-in; OnLoginSuccess can replace it with ".." or a dealer
        /// first-login route.
        /// </summary>
        string successPageUri;

        // Remember whether the loading has been completed successfully or cancelled
        bool isCancelled;

        /// <summary>
        /// Outcome returned by a ValidateUser handler, which decides what OnLoginSuccess does next.
        /// </summary>
        public enum LoginAction
        {
            // Nothing
            None = 0,
            /// <summary>
            /// Makes OnLoginSuccess navigate to "..", which goes back one level.
            /// </summary>
            GoBack = 1,
            /// <summary>
            /// Keeps the route and broadcasts UserChanged after login.
            /// </summary>
            GoNext = 2,
            /// <summary>
            /// Reloads the logout URL and stops this sign-in attempt.
            /// </summary>
            Logout = 3,
        }

        /// <summary>
        /// Receives the UserLoginName taken from the page's callback info.
        /// </summary>
        public delegate Task<LoginAction> ValidateUser(string Username);

        readonly ValidateUser ValidateUserHandler;

        /// <summary>
        /// Returning true swallows the hardware back button, so it can't dismiss the page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// With one slot, a Navigated event and a LoadingPage event that both see the callback URL
        /// run OnLoginSuccess one after the other, and the second call finds isCancelled set.
        /// </summary>
        private readonly SemaphoreSlim semaphoreSlim = new SemaphoreSlim(1, 1);

        /// <summary>
        /// For the "LoginPage" shell route, which FirstTimePage opens after consent; a successful
        /// sign-in then goes on to the home page.
        /// </summary>
        public LoginPage() : this("//IndexPage")
        {
        }

        /// <summary>
        /// If shouldNotLogout is false, the logout URL is loaded first, and the page then returns
        /// to the login URL when it reaches the logout page.
        /// </summary>
        public LoginPage(string nextPageUri,
                    bool shouldNotLogout = true,
                    ValidateUser validateUserHandler = null)
        {
            Logger.o.Info("LoginPage constructor");

            InitializeComponent();

            successPageUri = nextPageUri;

            ValidateUserHandler = validateUserHandler;

            // Restores saved HTTP cookies and the web view's own cookies before Source is set, so
            // the first request carries them.
            DependencyService.Get<ICookieSaver>().LoadHttpCookies();

            WebViewLogin.LoadCookie();
            WebViewLogin.Source = new UrlWebViewSource {
                Url = shouldNotLogout ? Utility.GetLoginURL() : Utility.GetLogoutURL()
            };

            // One-shot timer: if the loading overlay still shows after 30 seconds, it swaps to the
            // login view.
            Device.StartTimer(TimeSpan.FromSeconds(30), delegate
            {
                // The timer callback is marshalled to the main thread before it changes view
                // visibility.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (LoadingView.IsVisible)
                    {
                        LoadingView.IsVisible = false;
                        LoginView.IsVisible = true;
                        Logger.o.Info("LoginPage cannot connect to login server after 30 seconds");
                    }
                });
                return false; // returns false and stops timer after 30 seconds
            });

        }

        public Task Initialization { get; private set; }

        /// <summary>
        /// Signs in through the test path, asks for a PIN if none is stored, then navigates to
        /// successPageUri.
        /// </summary>
        protected async Task InitializeAsync()
        {
            await AuthService.LoginForTest();

            if (string.IsNullOrEmpty(await PINService.GetPIN()))
            {
                await PINInputPage.Display();
            }

            await Shell.Current.GoToAsync(successPageUri);
        }

        protected override async void OnDisappearing()
        {
            Logger.o.Info("LoginPage OnDisappearing");

            // Each time the page disappears it shows the push notification page; because the
            // method is async void, its failures can't reach a caller.
            await JiguangEventsHandler.I.ShowPushNotificationPage();
        }

        void RetryButton_Clicked(object sender, EventArgs e)
        {
            Logger.o.Info("LoginPage RetryButton_Clicked");

            // Always reloads the login URL, even if the page started on the logout URL.
            WebViewLogin.Source = new UrlWebViewSource { Url = Utility.GetLoginURL() };
        }

        async void LogButton_Clicked(object sender, EventArgs e)
        {
            // Wraps VersionPage(1) in a NavigationPage and pushes it onto the Shell navigation
            // stack.
            await Shell.Current.Navigation.PushAsync(new NavigationPage(new VersionPage(1)));
        }

        protected async void WebViewLogin_Navigated(object sender, WebNavigatedEventArgs e)
        {
            string url = e.Url;

            Logger.o.Info($"WebViewLogin_Navigated {e.Result}, {url} ");

            // Any navigation result hides the loading overlay, failures included.
            if (LoadingView.IsVisible)
            {
                LoadingView.IsVisible = false;
                LoginView.IsVisible = true;
            }

            // After a completed sign-in, cookies are left as they are until the next Navigating
            // event clears the flag.
            if (isCancelled)
                return;

            //Save the cookie in the cookie container
            Logger.o.Info("WebViewLogin_Navigated Save cookies");

            // Cookies are saved before the result is checked, so a failed navigation still saves
            // them.
            DependencyService.Get<ICookieSaver>().SaveHttpCookies();
            
            WebViewLogin.SaveCookie();

            // Failed, cancelled or timed-out navigations, or a null URL, end handling here.
            if (e.Result == WebNavigationResult.Failure
                || e.Result == WebNavigationResult.Cancel
                || e.Result == WebNavigationResult.Timeout
                    || url == null)
            {
                return;
            }

            if (url.Contains(Config.LoginHtml)
                || url.Contains(Config.ProcessHtml))
            {
                {
                    // Reaching the login or process page signs out the push notification
                    // registration.
                    AuthService.I.LogOutPushNotification();
                }
            }
            // Jump to Login page again after logout
            else if (url.StartsWith(Config.LogoutHtml))
            {
                // Brings the login form back after the logout page has loaded.
                WebViewLogin.Source = new UrlWebViewSource { Url = Utility.GetLoginURL() };
            }
            // Callback successfully after loggin in
            // Redirected when login button clicked
            else if (url.ToLower().Contains(Config.CallbackUrl))
            {
                await OnLoginSuccess();
            }
        }

        /// <summary>
        /// Can start OnLoginSuccess before Navigated fires, once progress passes the threshold on
        /// the callback URL.
        /// </summary>
        async void WebViewLogin_LoadingPage(object sender, HybridWebView.WebViewLoadingEventArgs e)
        {
            string url = e.Url;

            Logger.o.Info($"WebViewLogin_LoadingPage {e.Progress}%, {url} ");

            if (url == null)
                return;

            if (e.Progress > LoadingSuccessPercentage
                && url.ToLower().Contains(Config.CallbackUrl)) //callback successfully after loggin in
            {
                await OnLoginSuccess();
            }
        }

        async Task OnLoginSuccess(bool isNavigating = false)
        {
            Logger.o.Info("OnLoginSuccess");

            await semaphoreSlim.WaitAsync();
            try
            {
                // Sign-in has already completed for this navigation.
                if (isCancelled)
                    return;

                try
                {
                    // A null action means the page has not defined it yet; returning here leaves
                    // isCancelled false, so a later event can try again.
                    string action = await WebViewLogin.EvaluateJavaScriptAsync("action");
                    if (action == null)
                        return;

                    string str = await WebViewLogin.EvaluateJavaScriptAsync("CallBackinfo");
                    // Only an action value ending in "Close" goes on to complete sign-in.
                    if (!action.EndsWith("Close"))
                        return;

                    // Convert Json string
                    CallBackinfo CallBackinfo = JsonConvert.DeserializeObject<CallBackinfo>(str);
                    // A JSON null gives a null result; input that can't be parsed throws and is
                    // caught below.
                    if (CallBackinfo == null)
                        return;

                    Logger.o.Info("SSO returned");

                    // Error handling
                    LoginAction loginAction = LoginAction.None;

                    if (ValidateUserHandler != null)
                    {
                        // GoNext has no case in the switch, so the route stays as it is and
                        // UserChanged is sent later.
                        loginAction = await ValidateUserHandler(CallBackinfo.UserLoginName);

                        switch (loginAction)
                        {
                            case LoginAction.GoBack:
                                successPageUri = "..";
                                break;
                            case LoginAction.None:
                                // Nothing to changed
                                break;
                            case LoginAction.Logout:
                                WebViewLogin.Source = new UrlWebViewSource { Url = Utility.GetLogoutURL() };
                                // Returns before isCancelled is set, so a sign-in after the logout
                                // can still complete.
                                return;
                        }
                    }

                    Logger.o.Info("SaveCookie");

                    if (isNavigating)
                    {
                        DependencyService.Get<ICookieSaver>().SaveHttpCookies();
                        WebViewLogin.SaveCookie();
                    }

                    // Both token timestamps start at the local time of this login.
                    CallBackinfo.LastTokenTime = DateTime.Now;
                    CallBackinfo.LastRefreshTokenTime = DateTime.Now;

                    AuthService.I.Login(CallBackinfo);

                    // Releases a WaitForComplete waiter before the PIN prompt and the navigation.
                    _taskCompletionSource?.SetResult(true);

                    Utility.InitializeDataStore();
                    Utility.InitializeCultureInfo();

                    if (string.IsNullOrEmpty(await QuadaFen.Services.PINService.GetPIN()))
                    {
                        // The PIN prompt is awaited, so navigation waits until it finishes.
                        await PINInputPage.Display();
                    }

                    // Update MainPage's userinfo only if the user was changing (Log out then log in)
                    if (loginAction == LoginAction.GoNext)
                    {
                        MessagingCenter.Send(Application.Current, "UserChanged", true);
                    }

                    // Update theme
                    if (Device.RuntimePlatform == Device.Android) // Android cannot work without this
                    {
                        // Assigns LightMode and then the saved mode, which reapplies the current
                        // theme before ThemeChanged is broadcast.
                        var temp = ThemeService.I.Current;
                        ThemeService.I.Current = ThemeService.Mode.LightMode;
                        ThemeService.I.Current = temp;

                        MessagingCenter.Send(Application.Current, "ThemeChanged", true);
                    }

                    // Update eService Permissions after login
                    AuthService.UpdatePermissionsAsync().ConfigureAwait(false);

                    // A CN dealer of type Dealer1 or Dealer2 with no phone number is sent to the
                    // matching first-login route; anyone else keeps the current route, including
                    // ".." from GoBack.
                    if (CallBackinfo.IsCNDealer && "Dealer1".Equals(CallBackinfo.UserType) && string.IsNullOrEmpty(CallBackinfo.PhoneNumber))
                    {
                        successPageUri = "//DomesticMainDealerFirstLoginPage";
                    }
                    else if (CallBackinfo.IsCNDealer && "Dealer2".Equals(CallBackinfo.UserType) && string.IsNullOrEmpty(CallBackinfo.PhoneNumber))
                    {
                        successPageUri = "//DomesticMinorDealerFirstLoginPage";
                    }

                    Logger.o.Info("Before GoToAsync " + successPageUri);

                    await Shell.Current.GoToAsync(successPageUri);

                }
                catch (Exception e)
                {
                    // Any error is logged and the method returns without setting isCancelled, so a
                    // later event can try again.
                    Logger.o.Error(e);
                    return;
                }

                // Marks sign-in done, so Navigated and OnLoginSuccess ignore later events until
                // the next navigation starts.
                isCancelled = true;
            }
            finally
            {
                // Runs on every exit path, early returns included, so the semaphore slot is always
                // freed.
                semaphoreSlim.Release();
            }
        }

        async Task AutoFillUsername()
        {
            Logger.o.Info("AutoLoadUsername");

            if (Preferences.ContainsKey("CWSID"))
            {
                // The username is filled in only when the page has exactly one cwsUID input.
                string result = await WebViewLogin.EvaluateJavaScriptAsync("$(\"input[name = 'cwsUID']\").length");
                if (result == "1")
                {
                    string currentUsername = Preferences.Get("CWSID", "");

                    Logger.o.Info("current username is empty so fill username " + 
                        currentUsername);
                    // SerializeObject turns the stored name into a quoted, escaped JavaScript
                    // string literal.
                    string js = "$(\"input[name = 'cwsUID']\")[0].value = " + 
                        JsonConvert.SerializeObject(currentUsername);
                    await WebViewLogin.EvaluateJavaScriptAsync(js);
                }
            }
        }

        protected void WebViewLogin_Navigating(object sender, WebNavigatingEventArgs e)
        {
            Logger.o.Info("WebViewLogin_Navigating");

            // Each new navigation clears the flag, so a later callback can complete sign-in again.
            isCancelled = false;
        }
    }
}
