/*
 * Shows the work-order entry panels and an add button according to the user's roles, or replaces
 * them with a platform-specific update panel when an app update is flagged. The constructor sets
 * this state, then subscribes to two messages that set it again later. OnAppearing records the
 * navigation stack depth, and each tap handler compares the live depth against it to ignore taps
 * once another page is already on the stack. Three of the four handlers show an offline popup
 * instead of navigating while offline mode is on.
 */
using System;
using QuadaFen.Util;
using QuadaFen.Models;
using Xamarin.Forms;
using QuadaFen.Services;

using Xamarin.Forms.Xaml;
using QuadaFen.Resources;
using QuadaFen.ViewModels;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceWorkOrderPage : ContentPage
    {
        /// <summary>
        /// Stack depth recorded on appearing. For example, if 2 is recorded, a first tap pushes the
        /// depth to 3, and a quick second tap sees 3 &gt; 2 and returns.
        /// </summary>
        public int CurrentPageLevel { get; set; }

        public ServiceWorkOrderPage()
        {
            Logger.o.Info("ServiceWorkOrderPage()");
            InitializeComponent();
            SetWorkOrderEntries();
            // Starts hidden; only VersionUpdate shows it.
            UpdateStackLayout.IsVisible = false;

            // Runs after SetWorkOrderEntries, so a pending update hides the panels that call just
            // made visible.
            if (AuthService.I.IsAppUpdateAvailable)
            {
                VersionUpdate();
            }

            MessagingCenter.Subscribe<Xamarin.Forms.Application, bool>
            (this, "UserChanged", (app, hasUpdate) =>
            {
                // A false payload leaves the current visibility as it is.
                if (hasUpdate)
                {
                    SetWorkOrderEntries();
                }
            });
            MessagingCenter.Subscribe<Xamarin.Forms.Application>
            (this, "AppVersionUpdated", (app) =>
            {
                VersionUpdate();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // CQ-32168
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

            // Refreshed on each appearance so the offline notice follows the current mode.
            OfflineNotice.UpdateNoticeBoard();
        }

        private void SetWorkOrderEntries()
        {
            Logger.o.Info("ServiceWorkOrderPage SetWorkOrderEntries");
            // Each panel needs its own role and a user type other than "CQL".
            AllWorkOrderStackLayout.IsVisible = ((Utility.HasWorkOrderAssignRole()) && ("CQL" != AuthService.I.UserProfile.UserType));
            MyWorkOrderStackLayout.IsVisible = ((Utility.HasWorkOrderExecuteRole()) && ("CQL" != AuthService.I.UserProfile.UserType));
            MyApplicationStackLayout.IsVisible = ((Utility.HasWorkOrderCreateRole()) && ("CQL" != AuthService.I.UserProfile.UserType));

            // Uses the same create-role condition as the application panel; otherwise the item has
            // no icon and is disabled.
            AddWorkOrderToobar.IconImageSource = (((Utility.HasWorkOrderCreateRole()) && ("CQL" != AuthService.I.UserProfile.UserType)) ? "toolbar_plus" : "");
            AddWorkOrderToobar.IsEnabled = (Utility.HasWorkOrderCreateRole()) && ("CQL" != AuthService.I.UserProfile.UserType);
        }


        private async void AllWorkOrderButton_Clicked(object sender, EventArgs e)
        {
            Logger.o.Info("ServiceWorkOrderPage AllWorkOrderButton_Clicked");
            // CQ-32168
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }

            // CQ-33332
            if (Utility.GetOffLineOperationModeFlag())
            {
                // Offline Notice Popup.
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
            }
            else
            {
                // Navigates by Shell route name.
                await Shell.Current.GoToAsync($"AllWorkOrderPage");
            }
        }

        private async void MyWorkOrderButton_Clicked(object sender, EventArgs e)
        {
            // CQ-32168
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }

            // There is no offline check here, so this page opens even in offline mode.
            await Shell.Current.GoToAsync($"MyWorkOrderPage");
        }

        private async void MyReportButton_Clicked(object sender, EventArgs e)
        {
            // CQ-32168
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }

            // CQ-33332
            if (Utility.GetOffLineOperationModeFlag())
            {
                // Offline Notice Popup.
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
            }
            else
            {
                // Pushes a new page instance with a title string, rather than going through a
                // Shell route.
                await Shell.Current.Navigation.PushAsync(new WorkOrderListPage("我的报修"));
            }
        }

        private async void AddWorkOrderToolbar_Clicked(object sender, EventArgs e)
        {
            // CQ-32168
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }

            // CQ-33332
            if (Utility.GetOffLineOperationModeFlag())
            {
                // Offline Notice Popup.
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
            }
            else
            {
                await Shell.Current.GoToAsync($"WorkOrderApplicationPage");
            }
        }

        private void VersionUpdate()
        {
            Logger.o.Info("ServiceWorkOrderPage.VersionUpdate");
            AllWorkOrderStackLayout.IsVisible = false;
            MyWorkOrderStackLayout.IsVisible = false;
            MyApplicationStackLayout.IsVisible = false;
            // Removes every toolbar item, including the add button. SetWorkOrderEntries only
            // changes that item's properties, so a later UserChanged message does not put it back.
            this.ToolbarItems.Clear();
            UpdateStackLayout.IsVisible = true;
            // Only one of the two platform-specific update elements is shown.
            if (Device.RuntimePlatform == Device.iOS)
            {
                IsIOS.IsVisible = true;
                IsAndroid.IsVisible = false;
            }
            else
            {
                IsIOS.IsVisible = false;
                IsAndroid.IsVisible = true;
            }
        }

        private void VersionUpdate_Tapped(object sender, EventArgs e)
        {
            // Opens the update address from AuthService.I in the system launcher. The returned
            // task is not awaited, so this handler neither waits for the launch nor sees whether
            // it succeeded.
            Xamarin.Essentials.Launcher.OpenAsync(new Uri(AuthService.I.AppUpdateUrl));
        }
    }
}
