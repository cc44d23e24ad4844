/*
 * Shows up to three equipment menu entries, each visible only when the current user has the
 * matching role, and opens the matching Shell route when one is tapped. Visibility is set at
 * construction and refreshed whenever a "UserChanged" message arrives carrying true. OnAppearing
 * records the navigation stack depth, and every tap handler compares against it so taps do nothing
 * once a page sits above this one.
 */
using QuadaFen.Util;

using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentManagementPage : ContentPage
    {
        /// <summary>
        /// Stack depth recorded when the page appears; the tap handlers navigate only while the
        /// stack is no deeper than this.
        /// </summary>
        public int CurrentPageLevel { get; set; }

        public EquipmentManagementPage()
        {
            Logger.o.Info($"{this.GetType().Name}");

            InitializeComponent();

            // A false payload leaves the current visibility unchanged.
            MessagingCenter.Subscribe<Xamarin.Forms.Application, bool>(this, "UserChanged", (app, hasUpdate) =>
            {
                if (hasUpdate)
                {
                    UpdateUserPermissions();
                }
            });

            // Applies roles immediately, since no message has arrived yet.
            UpdateUserPermissions();
        }

        private void UpdateUserPermissions()
        {
            Logger.o.Info($"{this.GetType().Name}.{nameof(UpdateUserPermissions)}");

            // Each entry is shown or hidden independently, so any combination of entries can be
            // visible.
            EquipmentList.IsVisible = Utility.HasEquipmentManageRole();
            BindRequestList.IsVisible = Utility.HasEquipmentBindRequestListRole();
            UnbindList.IsVisible = Utility.HasEquipmentUnBindListRole();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Example: if this page appears at depth 2, a push makes the count 3, which is greater
            // than 2, so later taps are ignored.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

            OfflineNotice.UpdateNoticeBoard();
        }

        private async void EquipmentManagementList_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info($"{GetType().Name} EquipmentManagementList_Tapped");

            // Skips a second tap that arrives after a page has already been pushed above this one.
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            await Shell.Current.GoToAsync("EquipmentListPage");
        }

        private async void EquipmentBindRequestList_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info($"{GetType().Name} EquipmentBindRequestList_Tapped");

            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            await Shell.Current.GoToAsync($"BindRequestTabbedPage");
        }

        private async void EquipmentUnbindList_Tapped(object sender, EventArgs e)
        {
            Logger.o.Info($"{GetType().Name} EquipmentUnbindList_Tapped");

            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                return;

            await Shell.Current.GoToAsync($"UnbindListPage");
        }
    }
}
