/*
 * Drives the app's lifecycle and decides where the user lands on start and resume. OnStart checks
 * policy acceptance, then whether a PIN exists, then loads the profile, verifies the PIN and
 * routes by dealer type, or opens the login page. OnSleep stores a timestamp that IsSleepTimeout
 * reads in OnResume to decide between asking for the PIN again and showing the push notification
 * page. When a PINInputPage popup closes, a delayed main-thread callback releases held popups and,
 * once the app has resumed, shows the push notification page.
 */
using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.PlatformServices;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using QuadaFen.Views;
using System;
using System.Runtime.InteropServices.ComTypes;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen
{
    public partial class App : Application
    {
        /// <summary>
        /// Only OnResume sets this, and nothing here clears it, so every PIN popup closed after the
        /// first resume also shows the push notification page.
        /// </summary>
        private bool IsResumed = false;
        private const int WaitMainPageOpenInMs = 200;
        private DateTime SleepStartTime = DateTime.Now;

        public App()
        {
            String version = DependencyService.Get<IVersionService>().GetVersion();
            Logger.o.Info($"App initialized. Version: {version}");

            ThemeService.OnDestroy();
            ViewModelFactory.OnDestroy();

            // Subscribed before the shell exists, so the first PIN popup shown in OnStart is
            // already covered by OnPopupClosed.
            PopupNavigation.Instance.Popped += OnPopupClosed;

            InitializeComponent();

            MainPage = new AppShell();
        }

        protected override async void OnStart()
        {
            Logger.o.Info("App OnStart");
            IsAwake = true;

            ThemeService.Mode theme = ThemeService.I.Current;

            // Without policy acceptance, any stored PIN is cleared and the first-time page opens;
            // the return skips the PIN and login flow entirely.
            if (!AuthService.IsPolicyAccept)
            {
                if (await PINService.HasPIN())
                {
                    await PINService.ResetPIN();
                }

                await Shell.Current.GoToAsync("//FirstTimePage?isfirsttime=true");
                return;
            }

            if (await PINService.HasPIN())
            {
                Logger.o.Info("User has a PIN");

                bool profileLoaded = AuthService.I.LoadProfile();
                // A stored PIN without a loadable profile cannot be verified against a user, so
                // the user is logged out instead.
                if (!profileLoaded)
                {
                    Logger.o.Info("No profile. logout ");

                    await AuthService.I.Logout();
                    return;
                }

                bool success = await PINInputPage.Display();
                // A false result covers both a wrong PIN and a PIN reset; navigation to IndexPage
                // happens only when LogoutKeepUser returns true.
                if (!success)
                {
                    Logger.o.Info("wrong PIN or reset PIN, logout ");
                    await PINService.ResetPIN();

                    bool logOutPage = await AuthService.I.LogoutKeepUser("//IndexPage", false);
                    if (logOutPage)
                    {
                        await Shell.Current.GoToAsync("//IndexPage");
                    }
                }
                else
                {
                    Logger.o.Info("success. open index page");
                    // Permissions are refreshed before the landing page is chosen from the
                    // profile.
                    await AuthService.UpdatePermissionsAsync();
                    
                    // 是首次登录的经销商
                    if (AuthService.I.UserProfile.IsCNDealer 
                        && "Dealer1".Equals(AuthService.I.UserProfile.UserType)
                        && string.IsNullOrEmpty(AuthService.I.UserProfile.PhoneNumber))
                    {
                        // A CN dealer of type "Dealer1" without a phone number goes to the
                        // main-dealer first-login page, "Dealer2" to the minor-dealer one, and
                        // everyone else to IndexPage.
                        await Shell.Current.GoToAsync("//DomesticMainDealerFirstLoginPage");
                    }
                    else if (AuthService.I.UserProfile.IsCNDealer 
                        && "Dealer2".Equals(AuthService.I.UserProfile.UserType)
                        && string.IsNullOrEmpty(AuthService.I.UserProfile.PhoneNumber))
                    {
                        await Shell.Current.GoToAsync("//DomesticMinorDealerFirstLoginPage");
                    }
                    else
                    {
                        await Shell.Current.GoToAsync("//IndexPage");
                    }
                }
            }
            else
            {
                Logger.o.Info("Use has no PIN. Try login");
                // With no PIN, login is shown modally and given "//IndexPage" as its target route.
                await Shell.Current.Navigation.PushModalAsync(new LoginPage("//IndexPage", true, null));
            }
        }

        protected override void OnSleep()
        {
            Logger.o.Info("App OnSleep");
            IsAwake = false;
            // Read by IsSleepTimeout on the next resume.
            SleepStartTime = DateTime.Now;
        }

        protected override  async void OnResume()
        {
            Logger.o.Info("App OnResume");
            IsAwake = true;
            IsResumed = true;

            if (IsSleepTimeout())
            {
                // Sleep 时间超过设定时间限制 PIN 码
                if (await PINService.HasPIN())
                {
                    // Prevents stacking a second PIN popup when one is already on screen.
                    if (!PINInputPage.IsPINInputPageDisplayed())
                    {
                        Logger.o.Info("PIN page is not displayed");
                        bool success = await PINInputPage.Display();
                        if (!success)
                        {
                            await PINService.ResetPIN();
                            // Unlike OnStart, the result of LogoutKeepUser is not used to navigate
                            // here.
                            await AuthService.I.LogoutKeepUser("//IndexPage", false);
                        }
                        else
                        {
                            await AuthService.UpdatePermissionsAsync();
                        }
                    }
                    else
                    {
                        Logger.o.Info("A PIN page exists on screen");
                    }
                }
            }
            else
            {
                // Sleep 时间没有超过设定时间限制 PIN 码
                await JiguangEventsHandler.I.ShowPushNotificationPage();
            }
        }

        private bool IsSleepTimeout()
        {
            // The comparison is strict: with PINExpiredSeconds at 300, a sleep of 301 seconds
            // times out, while exactly 300 seconds does not.
            if (SleepStartTime.AddSeconds(Config.PINExpiredSeconds) < DateTime.Now)
            {
                return true;
            }
            return false;
        }

        public static double ScreenWidth { get; set; }

        public static double ScreenHeight { get; set; }

        /// <summary>
        /// True after OnStart or OnResume, false after OnSleep.
        /// </summary>
        public bool IsAwake { get; set; }
        
        public bool IsHomePageLoaded { get; set; }
        
        private void OnPopupClosed(object sender, PopupNavigationEventArgs e)
        {
            Logger.o.Info("App OnPopupClosed");
            // Exact type match, so only PINInputPage itself triggers the delayed release, not a
            // subclass.
            if (e.Page.GetType() == typeof(PINInputPage))
            {
                // One-shot timer of WaitMainPageOpenInMs, 200 ms.
                Device.StartTimer(new TimeSpan(0, 0, 0, 0, WaitMainPageOpenInMs), () =>
                {
                    // Page PopupPage shouldn't let framework call pop(close) page before Shell page is created.
                    // Otherwise, exception will be throw when doing pop(close).
                    // So, delay the call to make sure Shell page has been created or opened.
                    //
                    // 关闭 Page 时，Page 不应该让 framework 去关闭（POP）页面
                    // 要等到 Shell 页面已经创建完毕才可以 POP PopupPage
                    // 否者将会触发异常
                    // 所以，要延迟 WaitMainPageOpenInMs 时间再执行

                    Device.BeginInvokeOnMainThread(async () =>
                        {
                            // Runs on the main thread because releasing popups and navigating
                            // touch the UI.
                            PopupHolder.Instance.ReleaseAllPopups();
                            if (IsResumed)
                            {
                                await JiguangEventsHandler.I.ShowPushNotificationPage();
                            }
                        }
                    );
                    // Returning false stops the timer after this single run.
                    return false;
                });
            }
        }
    }
}
