/*
 * Shows an e-book menu page whose three entry sections are visible according to the user's roles,
 * and whose buttons navigate by Shell route to the matching query page. When an update is
 * available, the constructor replaces the menu with a platform-specific update notice. A
 * connectivity subscription shows an offline notice and a toast when network access becomes none.
 * CurrentPageLevel, recorded on each appearance, lets the click handlers ignore taps once another
 * page has been pushed.
 */
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EBookPage : ContentPage
    {
        /// <summary>
        /// Navigation stack depth taken in OnAppearing and compared by every click handler, so
        /// repeated taps cannot push a second page.
        /// </summary>
        public int CurrentPageLevel { get; set; }

        public EBookPage()
        {
            InitializeComponent();
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            SetEBookEntries();
            // Runs after SetEBookEntries, so the update screen overrides the role-based
            // visibility.
            if (AuthService.I.IsAppUpdateAvailable) VersionUpdate();
        }

        private void SetEBookEntries()
        {
            Logger.o.Info("EBookPage SetEBookEntries");
            MachineEBookStackLayout.IsVisible = Util.Utility.HasMenuMachineEBookViewRole();
            PartsEBookStackLayout.IsVisible = Util.Utility.HasMenuPartsEBookViewRole();
            PeriodMaintenanceStackLayout.IsVisible = Util.Utility.HasMenuPeriodPartsViewRole();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // For example, if the stack holds 1 page here, a tap after a push sees 2 > 1 and
            // returns.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        async void MachineEBookButton_Clicked(object sender, EventArgs e)
        {
            Logger.o.Info("EBookPage MachineEBookButton_Clicked");
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            await Shell.Current.GoToAsync("MachineEBookQueryPage");
        }

        async void PartsEBookButton_Clicked(object sender, EventArgs e)
        {
            Logger.o.Info("PartsEBookPage PartsEBookButton_Clicked");
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            await Shell.Current.GoToAsync("PartsEBookQueryPage");
        }

        async void PeriodMaintenanceButton_Clicked(object sender, EventArgs e)
        {
            Logger.o.Info("PeriodMaintenancePartsQueryPage PeriodMaintenanceButton_Clicked");
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            await Shell.Current.GoToAsync("PeriodMaintenancePartsQueryPage");
        }

        void VersionUpdate()
        {
            Logger.o.Info("EBookPage.VersionUpdate");
            // All three sections are hidden and the toolbar is cleared, so only the update notice
            // can be used.
            MachineEBookStackLayout.IsVisible = PartsEBookStackLayout.IsVisible = PeriodMaintenanceStackLayout.IsVisible = false;
            ToolbarItems.Clear();
            UpdateStackLayout.IsVisible = true;
            // iOS gets the iOS instructions; every other platform gets the Android ones.
            if (Device.RuntimePlatform == Device.iOS)
            {
                IsIOS.IsVisible = true;
                IsAndroid.IsVisible = false;
                return;
            }
            IsIOS.IsVisible = false;
            IsAndroid.IsVisible = true;
        }

        void VersionUpdate_Tapped(object sender, EventArgs e)
        {
            Launcher.OpenAsync(new Uri(AuthService.I.AppUpdateUrl));
        }
        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only loss of access is handled here; other changes leave the notice as it is.
            if (e.NetworkAccess == NetworkAccess.None)
            {
                OfflineNotice.IsVisible = true;
                await PopupToast.Display(AppResources.DefaultConnectionError);
            }
        }
    }
}
