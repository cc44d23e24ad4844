/*
 * Backs the settings screen. It copies the signed-in user's profile from AuthService into bindable
 * properties, shows an update section when an app update is available, and offers logout and
 * permission-refresh commands. The constructor fills the profile and checks for a pending update.
 * It also subscribes to "UserChanged" and "AppVersionUpdated" messages, so later profile changes
 * and update notices re-run the same methods. OnAppearing sets the theme label and refreshes
 * permissions each time the page shows.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Xamarin.Forms;

using QuadaFen.Api;
using QuadaFen.Consts;
using QuadaFen.PlatformServices;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;

namespace QuadaFen.ViewModels
{
    public class SettingViewModel : BaseViewModel
    {
        private string userLoginName;
        private string dealer;
        private string userName;
        private string email;
        private string mobile;
        private string currentTheme;
        private bool isUpdateVisible;
        /// <summary>
        /// Starts true. VersionUpdate sets it false while an update is pending.
        /// </summary>
        private bool isEditable = true;
        private bool isIOS;
        private bool isAndroid;
        private string appUrl;
        private bool isFeedback;

        public string UserLoginName
        {
            get => userLoginName;
            set => SetProperty(ref userLoginName, value);
        }

        public string Dealer
        {
            get => dealer;
            set => SetProperty(ref dealer, value);
        }

        public string UserName
        {
            get => userName;
            set => SetProperty(ref userName, value);
        }

        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        public string Mobile
        {
            get => mobile;
            set => SetProperty(ref mobile, value);
        }
        public string CurrentTheme
        {
            get => currentTheme;
            set => SetProperty(ref currentTheme, value);
        }
        /// <summary>
        /// Hides the base class member with new, so bindings against this type read this field and
        /// not the inherited one.
        /// </summary>
        public new bool IsEditable
        {
            get => isEditable;
            set => SetProperty(ref isEditable, value);
        }
        public bool IsUpdateVisible
        {
            get => isUpdateVisible;
            set => SetProperty(ref isUpdateVisible, value);
        }
        public bool IsIOS
        {
            get => isIOS;
            set => SetProperty(ref isIOS, value);
        }
        public bool IsAndroid
        {
            get => isAndroid;
            set => SetProperty(ref isAndroid, value);
        }
        public string AppUrl
        {
            get => appUrl;
            set => SetProperty(ref appUrl, value);
        }
        public bool IsFeedback
        {
            get => isFeedback;
            set => SetProperty(ref isFeedback, value);
        }

        public Command LoadItemsCommand { get; }
        public Command RefreshCommand { get; }

        public SettingViewModel()
        {
            Logger.o.Info("SettingViewModel()");

            IsEditable = true;
            IsUpdateVisible = false;

            LogoutCommand = new Command(() => LogoutCommandFunction());
            RefreshCommand = new Command(() => RefreshCommandFunction());

            // Not awaited. The profile fields are set before the constructor continues, while
            // IsFeedback and the mobile masking are applied only after the feedback request
            // finishes.
            UpdateUserInfoAsync();
            if (AuthService.I.IsAppUpdateAvailable)
                VersionUpdate();

            // Reloads the profile only when the message carries true; a false value is ignored.
            MessagingCenter.Subscribe<Application, bool>(this, "UserChanged", (app, hasUpdate) =>
            {
                if (hasUpdate == true)
                {
                    UpdateUserInfoAsync();
                }
            });

            MessagingCenter.Subscribe<Application>(this, "AppVersionUpdated", (app) =>
            {
                Logger.o.Info("SettingViewModel AppVersionUpdate");
                this.VersionUpdate();
            });
        }

        /// <summary>
        /// Locks editing and shows the update section with the update URL. It sets exactly one of
        /// the two platform flags, and any platform that is not iOS counts as Android.
        /// </summary>
        private void VersionUpdate()
        {
            Logger.o.Info("SettingViewModel.VersionUpdate");
            IsEditable = false;
            IsUpdateVisible = true;

            AppUrl = AuthService.I.AppUpdateUrl;

            if (Device.RuntimePlatform == Device.iOS)
            {
                IsIOS = true;
                IsAndroid = false;
            }
            else
            {
                IsIOS = false;
                IsAndroid = true;
            }
        }

        /// <summary>
        /// Reads the cached profile from AuthService and picks English or Chinese dealer and user
        /// names through Utility.IsEN. It then awaits the API call that decides IsFeedback.
        /// </summary>
        async Task UpdateUserInfoAsync()
        {
            Logger.o.Info("SettingViewModel UpdateUserInfo");

            var profile = AuthService.I.UserProfile;

            UserLoginName = profile.UserLoginName;
            // MILAREX users always see the fixed company name; other users see the dealer name in
            // the current language.
            Dealer = "MILAREX".Equals(AuthService.I.UserProfile.UserType) ? AppResources.BellatecLtd : (Utility.IsEN() ? profile.DealerName_EN : profile.DealerName_CN);
            UserName = Utility.IsEN() ? profile.UserName_EN : profile.UserName_CN;
            Email = profile.Email;
            Mobile = profile.PhoneNumber;
            IsFeedback = await ApiHelper.GetIsFeedback();

            // Masks only 11-character numbers, keeping the first three and the last four
            // characters: 13812345678 becomes 138****5678. A null number or any other length is
            // shown unchanged.
            if (this.Mobile?.Length == 11)
            {
                this.Mobile = this.Mobile.Substring(0, 3) + "****" + this.Mobile.Substring(7);
            }
        }

        public ICommand LogoutCommand { get; }
        /// <summary>
        /// When QueueHelper reports pending items, the user must confirm before logout. Choosing
        /// Back returns without logging out or clearing cookies. With an empty queue, logout runs
        /// straight away.
        /// </summary>
        protected async void LogoutCommandFunction( )
        {
            Logger.o.Info("SettingViewModel.LogoutCommandFunction");

            if (!QueueHelper.IsEmpty())
            {
                if (await PopupAlert.DisplayAsync(AppResources.ConfirmLogoutTitle, AppResources.ConfirmLogoutText,
                   AppResources.ConfirmLogoutButton, AppResources.Back))
                {
                    await AuthService.I.Logout();
                }
                else
                {
                    return;
                }
            }
            else
            {
                await AuthService.I.Logout();
            }

            // Cookies are cleared only when the logout goes ahead.
            DependencyService.Get<IHybridCookieSaver>().ClearHttpCookies();
        }

        /// <summary>
        /// Clears IsBusy once the permission update finishes, whether or not this method set it.
        /// </summary>
        protected async void RefreshCommandFunction()
        {
            Logger.o.Info("SettingViewModel.RefreshCommandFunction");

            await AuthService.UpdatePermissionsAsync();

            IsBusy = false;
        }

        /// <summary>
        /// Maps the theme mode to its display text; any mode other than dark or system is shown as
        /// light. It then starts a permission refresh without waiting for the result.
        /// </summary>
        public void OnAppearing()
        {
            Logger.o.Info("SettingViewModel.OnAppearing");

            if (ThemeService.I.Current == ThemeService.Mode.DarkMode)
                CurrentTheme = AppResources.DarkMode;
            else if (ThemeService.I.Current == ThemeService.Mode.System)
                CurrentTheme = AppResources.FollowSystem;
            else
                CurrentTheme = AppResources.LightMode;

            this.RefreshCommandFunction();
        }

    }
}
