/*
 * Code-behind for the settings screen. It binds a SettingViewModel and shows one of two
 * platform-specific message controls, or a blank box, depending on the runtime platform and the
 * user's type. It re-evaluates that choice whenever a "UserChanged" message arrives with true.
 * While the page is visible, it keeps the status bar colour and images in step with the theme.
 * Every tap handler opens its detail page only if the navigation stack is no deeper than the depth
 * OnAppearing recorded, so extra taps made while a page is already pushed are ignored.
 */
using System;
using QuadaFen.PlatformServices;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using QuadaFen.Services;
using QuadaFen.Util;
using Device = Xamarin.Forms.Device;
using AuthService = QuadaFen.Services.AuthService;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        private SettingViewModel settingViewModel;

        /// <summary>
        /// Holds the navigation stack depth recorded on each appearance. For example, if the count
        /// is 2 when the page appears, the first tap pushes a page and raises the count to 3. Any
        /// later tap then sees 3 &gt; 2 and returns without pushing.
        /// </summary>
        public int currentPageLevel;

        public SettingsPage()
        {
            Logger.o.Info("SettingsPage constructor");
            InitializeComponent();
            settingViewModel = new SettingViewModel();
            BindingContext = settingViewModel;
            UpdateUserPermissions();
            // This subscription is made once, in the constructor, rather than per appearance. A
            // false payload leaves the current visibility unchanged.
            MessagingCenter.Subscribe<Application, bool>(this, "UserChanged", (app, hasUpdate) =>
            {
                if (hasUpdate)
                {
                    UpdateUserPermissions();
                }
            });
        }

        protected override void OnAppearing()
        {
            Logger.o.Info("SettingsPage OnAppearing");
            base.OnAppearing();
            // The depth must be captured here, before any tap, because the handlers below depend
            // on it to block duplicate pushes.
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
            ThemeService.OSThemeService.SetStatusBarBackgroundColor((Color)Application.Current.Resources["SettingTopBackgroundColor"]);

            ThemeService.ReloadImages(TopLevelLayout);
            // This subscription is added on every appearance and removed in OnDisappearing, so
            // theme changes repaint this page only while it is showing.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", sender =>
            {
                ThemeService.OSThemeService.SetStatusBarBackgroundColor((Color)Application.Current.Resources["SettingTopBackgroundColor"]);
                ThemeService.ReloadImages(TopLevelLayout);
            });

            settingViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            Logger.o.Info("SettingsPage OnDisappearing");
            // Restores the general navigation bar colour so pages shown after this one do not keep
            // the settings header colour.
            ThemeService.OSThemeService.SetStatusBarBackgroundColor((Color)Application.Current.Resources["NavigationBarColor"]);
            MessagingCenter.Unsubscribe<ThemeService>(this, "ThemeChanged");
            base.OnDisappearing();
        }

        private void UpdateUserPermissions()
        {
            Logger.o.Info("SettingsPage UpdateUserPermissions");

            // This only ever hides the dark mode row. Its visible state otherwise comes from the
            // page markup.
            if ("iOS".Equals(Device.RuntimePlatform) && !ThemeService.OSThemeService.IsDarkModeSupported())
            {
                DarkModeGrid.IsVisible = false;
            }

            // Users whose type is "CQL", and platforms other than iOS and Android, fall through to
            // the final branch. That branch shows only the blank box.
            if ("iOS".Equals(Device.RuntimePlatform) && !"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                AndroidMessage.IsVisible = false;
                IOSMessage.IsVisible = true;
                BlankBoxView.IsVisible = false;
            }
            else if ("Android".Equals(Device.RuntimePlatform) && !"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                AndroidMessage.IsVisible = true;
                IOSMessage.IsVisible = false;
                BlankBoxView.IsVisible = false;
            }
            else
            {
                AndroidMessage.IsVisible = false;
                IOSMessage.IsVisible = false;
                BlankBoxView.IsVisible = true;
            }
        }

        private async void PhoneGrid_Tapped(object sender, System.EventArgs e)
        {
            // Repeated in every handler. A deeper stack means a page is already pushed above this
            // one, so the tap is dropped.
            if(Shell.Current.Navigation.NavigationStack.Count>currentPageLevel)
            {
                return;
            }
            await Shell.Current.Navigation.PushAsync(new PhonePage());
        }

        private async void EmailGrid_Tapped(object sender, System.EventArgs e)
        {
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            // Passes the email value the view model holds at the moment of the tap.
            await Shell.Current.Navigation.PushAsync(new EmailPage(settingViewModel.Email));
        }

        private async void DarkModeGrid_Tapped(object sender, System.EventArgs e)
        {
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            await Shell.Current.Navigation.PushAsync(new DarkModePage());
        }

        private async void LegalNoticeGrid_Tapped(object sender, System.EventArgs e)
        {
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            await Shell.Current.Navigation.PushAsync(new LegalNoticePage(AppResources.PrivacyNoticeContent, AppResources.PrivacyNotice));
        }

        private async void ContactUsGrid_Tapped(object sender, System.EventArgs e)
        {
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            await Shell.Current.Navigation.PushAsync(new ContactUsPage());
        }

        private async void VersionGrid_Tapped(object sender, System.EventArgs e)
        {
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            await Shell.Current.Navigation.PushAsync(new VersionPage(0));
        }

        private async void FeedbackGrid_Tapped(object sender, System.EventArgs e)
        {
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            await Shell.Current.Navigation.PushAsync(new FeedbackPage());
        }
        async void NotificationButton_Clicked(System.Object sender, System.EventArgs e)
        {
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            // Navigates by route name rather than pushing an instance, but applies the same depth
            // guard.
            await Shell.Current.GoToAsync("NotificationsListPage");
        }

        private void VersionUpdate_Tapped(object sender, System.EventArgs e)
        {
            try
            {
                // If no IVersionUpdate implementation is registered, Get returns null. The
                // resulting exception is caught and logged like any failure from the call, so the
                // tap never crashes the page.
                DependencyService.Get<IVersionUpdate>().VersionUpdated(settingViewModel.AppUrl);
            }
            catch(Exception ex)
            {
                Logger.o.Error(ex);
            }
        }
    }
}
