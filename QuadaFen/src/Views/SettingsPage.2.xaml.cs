/*
 * Code-behind for a settings page, backed by a SettingViewModel that serves as its binding
 * context. The constructor fills the view model's button and version texts once, and OnAppearing
 * refreshes the profile, theme and connection flag each time the page is shown. Tap handlers
 * either open tel: or mailto: URIs built from the view model's contact fields, push another page
 * onto the navigation stack, or open a store link per platform. Logout asks for confirmation,
 * clears the stored user id, trims the navigation stack and installs a fresh LoginPage as the main
 * page.
 */
using QuadaFen.Resources;
using QuadaFen.Service;
using QuadaFen.ViewModels;
using System;
using System.Diagnostics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class SettingsPage : ContentPage
    {

        private SettingViewModel settingVM;
        /// <summary>
        /// Holds VersionTracking.CurrentBuild, read once in the constructor; VersionUpdate_Tapped
        /// only opens a link when this is not blank.
        /// </summary>
        private string newDeviceOSversion;
        public SettingsPage(bool FeedBack = false)
        {
            InitializeComponent ();
           
            settingVM = new SettingViewModel(FeedBack);

            BindingContext = settingVM;

            settingVM.UpdateButtonText = string.Format("{0} {1}", AppResources.Update, "1.0.0.1");
            settingVM.VersionInfo = string.Format("{0} {1}", AppResources.Version, settingVM.CurrentVersion);
            // The update entry is shown only when the page is not opened in feedback mode.
            settingVM.IsUpdateVisible = settingVM.IsFeedback == false;

            newDeviceOSversion = VersionTracking.CurrentBuild;
        }
        protected override void OnAppearing()
        {
            // Runs on every appearance, so returning from ThemeSettingPage or other pushed pages
            // shows the latest profile and theme.
            settingVM.Refresh_Profile();
            settingVM.CurrentTheme = LocalSettings.GetUser_Setting_Theme();
            // The flag is true when the current connection equals NoInternetConnection.
            settingVM.IsInternetConnectionAvailableConverter = ConnectionService.CurrentConnection == ConnectionService.NoInternetConnection;
        }
        #region Individual ListView Item Tapped 
        private void PhoneGrid_Tapped(object sender, EventArgs e)
        {
            // On iOS the number is used as stored; on other platforms a plus is prefixed, so a
            // Mobile of "4912345" becomes "tel:+4912345".
            if (Device.RuntimePlatform == Device.iOS)
            {
                Device.OpenUri(new Uri(@"tel:" + settingVM.Mobile));
            }
            else
            {
                Device.OpenUri(new Uri(@"tel:+" + settingVM.Mobile));
            }
        }

        private void EmailGrid_Tapped(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(@"mailto:" + settingVM.Email));
        }
        
        private void DarkModeGrid_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ThemeSettingPage());
        }

        private void LegalNoticeGrid_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new LegalNoticePage());
        }
        
        private void ContactUsGrid_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ContactUsPage());
        }
        
        private void VersionGrid_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AboutPage());
        }

        private void FeedbackGrid_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new FeedbackPage());
        }

        private void VersionUpdate_Tapped(object sender, EventArgs e)
        {
                if (!string.IsNullOrWhiteSpace(newDeviceOSversion))
                {
                    int result = string.IsNullOrEmpty(newDeviceOSversion) ? 0 : Convert.ToInt32(newDeviceOSversion.Replace(@".", null));

                    // The store link depends only on the runtime platform.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Device.OpenUri(new Uri(AppConstants.iOSDownloadLink));
                }
                    else
                    {
                        Device.OpenUri(new Uri(AppConstants.AndroidDownloadLink));
                    }
                }
        }
        #endregion

        private async void Logout_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // DisplayAlert returns true only when the Logout button, passed as the accept
                // text, is chosen.
                bool result = await DisplayAlert(AppResources.Logout, AppResources.LogoutConfirm, AppResources.Logout, AppResources.Cancel);

                if (result)
                {
                    if (LocalSettings.GetUserAuthenticationType() == LocalSettings.SSO)
                    {
                        // The returned task is discarded, so the rest of the logout does not wait
                        // for it.
                        _ = LoginPage.RequestLogout();
                    }

                    LocalSettings.UserId = null;

                    // Removing index 0 repeatedly drops pages from the bottom until one remains,
                    // before the main page is replaced.
                    while (Navigation.NavigationStack.Count > 1)
                    {
                        Navigation.RemovePage(Navigation.NavigationStack[0]);
                    }

                    Application.Current.MainPage = new LoginPage();
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Logout_ButtonClick: " + ex.Message);
            }
        }

        private void NotificationButton_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new NotificationPage());
        }
    }
}
