/*
 * Code-behind for the home page of a Xamarin.Forms Shell app: it builds the page's tiles, binds
 * counters and the pull-to-refresh control to an IndexViewModel, and turns tile taps into
 * navigation or "no access" popups. The constructor binds controls, picks the meun_en/meun_cn
 * variants from device idiom and UI culture, sets tile icons from the user's roles, and re-runs
 * that role setup whenever an "UserChanged" message arrives with true. OnAppearing notifies the
 * view model, then starts the push-page, notice-board and first-login privacy flow without
 * awaiting it. Every tap handler shares lastTapTime as a 500 ms debounce and compares the Shell
 * navigation stack depth with the view model's CurrentPageLevel so a page is not pushed twice.
 * Users whose UserType is "CQL" take separate branches throughout.
 */
using System;
using System.Collections.Generic;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using QuadaFen.Services;
using QuadaFen.Resources;
using QuadaFen.Api;
using QuadaFen.Util;
using QuadaFen.Views.WorkOrderViews;
using System.Linq;
using System.Globalization;
using Logger = QuadaFen.Util.Logger;
using Xamarin.Essentials;

namespace QuadaFen.Views
{
    public partial class IndexPage : ContentPage
    {
        /// <summary>
        /// Created once in the constructor and used as the BindingContext, for the OnAppearing hook
        /// and for CurrentPageLevel in the tap handlers' stack-depth check.
        /// </summary>
        private IndexViewModel indexViewMode;
        /// <summary>
        /// Time of the last accepted tap, shared by every handler below, so a tap on one tile also
        /// blocks taps on any other tile for 500 ms; null until the first tap.
        /// </summary>
        private DateTime? lastTapTime = null;

        public IndexPage()
        {
            Logger.o.Info("IndexPage constructor");
            InitializeComponent();
            // The bindings use property paths only, so they resolve once BindingContext is
            // assigned a few lines below.
            ApplyBindings();
            BindableLayout.SetItemTemplate(WorkOrderItemsLayout, CreateWorkOrderItemTemplate());

            indexViewMode = new IndexViewModel();

            BindingContext = indexViewMode;

            // Compared by exact name below, so only these three names select the meun_cn variants;
            // a name such as "zh-SG" or "en-US" falls into the else branch.
            String cultureName = CultureInfo.CurrentUICulture.Name;

            // On tablets and other non-phone idioms the meun_cn variants are shown whatever the
            // culture.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                if (cultureName.Equals("zh-CN") || cultureName.Equals("zh-TW") || cultureName.Equals("zh-HK"))
                {
                    meun_en.IsVisible = false;
                    meun_cn.IsVisible = true;

                    meun_en2.IsVisible = false;
                    meun_cn2.IsVisible = true;
                }
                else
                {
                    meun_en.IsVisible = true;
                    meun_cn.IsVisible = false;

                    meun_en2.IsVisible = true;
                    meun_cn2.IsVisible = false;
                }
            }
            else
            {
                meun_en.IsVisible = false;
                meun_cn.IsVisible = true;

                meun_en2.IsVisible = false;
                meun_cn2.IsVisible = true;
            }
            // Sets the tile titles and icons once for the current user; the subscription below
            // repeats this after a user change.
            UpdateUserPermissions();

            MessagingCenter.Subscribe<Application, bool>(this, "UserChanged", (app, hasUpdate) =>
            {
                // A message carrying false is ignored, so the tiles keep their current state.
                if (hasUpdate)
                    UpdateUserPermissions();
            });
        }

        /// <summary>
        /// Binds the named controls to the IndexViewModel
        /// </summary>
        private void ApplyBindings()
        {
            // Paths are resolved against the IndexViewModel, which must expose IsRefreshing and
            // RefreshCommand for pull-to-refresh to work.
            HomepageRefreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
            HomepageRefreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");

            DispatchingCountLabel.SetBinding(Label.TextProperty, "DispatchingCount");
            DeparturingCountLabel.SetBinding(Label.TextProperty, "DeparturingCount");
            ExecutingCountLabel.SetBinding(Label.TextProperty, "ExecutingCount");

            WorkOrderNoLabel.SetBinding(Label.TextProperty, "WorkOrderNo");
        }

        /// <summary>
        /// After the source swap, ThemeService.ReloadImages is applied to the whole TopLevelLayout
        /// tree so the other images are refreshed too.
        /// </summary>
        private void RefreshImages()
        {
            //There is no inbuild way to notify image view to reload the image.
            //Hack: Just temporary change the image source
            var temp = NoticeButton.Source;
            NoticeButton.Source = "global_cloud";
            NoticeButton.Source = temp;
            ThemeService.ReloadImages(TopLevelLayout);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Logger.o.Info("LoginPage OnDisappearing");
            // The view model is told first, before IsHomePageLoaded is set and the async work
            // starts.
            indexViewMode.OnAppearing();
            ((App)Application.Current).IsHomePageLoaded = true;
            // Not awaited: OnAppearing returns at once while the push page, notice board and
            // privacy flow run on afterwards.
            OnAppearingAsync();
        }

        private async void OnAppearingAsync()
        {
            // Any pending push-notification page is shown and awaited before the notice board is
            // updated and the privacy checks run.
            await JiguangEventsHandler.I.ShowPushNotificationPage();
            OfflineNotice.UpdateNoticeBoard();
            // The notice button is hidden only for "CQL" users; everyone else sees it on each
            // appearance.
            NoticeButton.IsVisible = !"CQL".Equals(AuthService.I.UserProfile.UserType);

            //新贵用户隐私政策
            Logger.o.Info(string.Format("HaveLoggedApp:{0}\nIsPolicyAccept:{1}\nIsNewPolicyAccept:{2}",
            AuthService.I.UserProfile.HaveLoggedApp, AuthService.IsPolicyAccept, AuthService.IsNewPolicyAccept));
            // The privacy flow runs only while HaveLoggedApp is false. If the API call fails, the
            // flag stays false and the flow runs again on the next appearance.
            if (!AuthService.I.UserProfile.HaveLoggedApp)
            {
                // With the new policy already accepted no popup is shown; on a successful call the
                // flag is set and the NewCookiePolicyFlag preference is removed.
                if (AuthService.IsNewPolicyAccept)
                {
                    var result = await ApiHelper.UpdateUsersFirstLogin();
                    if (result)
                    {
                        AuthService.I.UserProfile.HaveLoggedApp = true;
                        Preferences.Remove("NewCookiePolicyFlag");
                    }
                }
                else
                {
                    // The first-login call is made only when the popup returns true; this path
                    // sets HaveLoggedApp but does not touch the NewCookiePolicyFlag preference.
                    var rspn = await PopupPrivacyNotice.DisplayAsync();
                    if (rspn)
                    {
                        var result = await ApiHelper.UpdateUsersFirstLogin();
                        if (result)
                            AuthService.I.UserProfile.HaveLoggedApp = true;
                    }
                }
            }
        }

        protected override async void OnDisappearing()
        {
            base.OnDisappearing();
            // Closes the privacy popup when the user leaves the page, so it is not left open over
            // another page.
            await PopupPrivacyNotice.CloseAsync();
        }

        /// <summary>
        /// Maps role combinations to the work-order tile title and to the active or "offline" icon
        /// of each tile. Example: create role only gives MyApplication with the active icon; assign
        /// without create gives AllWorkOrder with the offline icon; execute without assign or
        /// create gives MyWorkOrder with the offline icon; no work-order role at all gives
        /// AllWorkOrder with the offline icon.
        /// </summary>
        private void UpdateUserPermissions()
        {
            Logger.o.Info("IndexPage UpdateUserPermissions");
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                // Checked first, so a user who also has assign or execute falls through to the
                // later branches.
                if (Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                {
                    WorkOrderTitleLabel.Text = AppResources.MyApplication;
                    WorkOrderApplicationButton.SetOnAppTheme(ImageButton.SourceProperty, "index_workorder", "index_workorder_dark");
                }
                else if (Utility.HasWorkOrderAssignRole())
                {
                    WorkOrderTitleLabel.Text = AppResources.AllWorkOrder;
                    if (Utility.HasWorkOrderCreateRole())
                    {
                        WorkOrderApplicationButton.SetOnAppTheme(ImageButton.SourceProperty, "index_workorder", "index_workorder_dark");
                    }
                    else if (!Utility.HasWorkOrderCreateRole())
                    {
                        WorkOrderApplicationButton.SetOnAppTheme(ImageButton.SourceProperty, "index_workorderoffline", "index_workorderoffline_dark");
                    }
                }
                else if (!Utility.HasWorkOrderAssignRole() && Utility.HasWorkOrderExecuteRole())
                {
                    WorkOrderTitleLabel.Text = AppResources.MyWorkOrder;
                    if (Utility.HasWorkOrderCreateRole())
                    {
                        WorkOrderApplicationButton.SetOnAppTheme(ImageButton.SourceProperty, "index_workorder", "index_workorder_dark");
                    }
                    else if (!Utility.HasWorkOrderCreateRole())
                    {
                        WorkOrderApplicationButton.SetOnAppTheme(ImageButton.SourceProperty, "index_workorderoffline", "index_workorderoffline_dark");
                    }
                }
                else
                {
                    WorkOrderTitleLabel.Text = AppResources.AllWorkOrder;
                    WorkOrderApplicationButton.SetOnAppTheme(ImageButton.SourceProperty, "index_workorderoffline", "index_workorderoffline_dark");
                }

                // Each remaining tile is set independently of the work-order branch, from its own
                // view role.
                if (Utility.HasWarrantyCardViewRole())
                {
                    WarrantyCardButton.SetOnAppTheme(ImageButton.SourceProperty, "index_warrantycard", "index_warrantycard_dark");
                }
                else
                {
                    WarrantyCardButton.SetOnAppTheme(ImageButton.SourceProperty, "index_warrantycardoffline", "index_warrantycardoffline_dark");
                }

                if (Utility.HasEBookViewRole())
                {
                    EBookButton.SetOnAppTheme(ImageButton.SourceProperty, "index_ebook", "index_ebook_dark");
                    ServiceLetterButton.SetOnAppTheme(ImageButton.SourceProperty, "serviceletter_light_unauthorized","serviceletter_dark");
                }
                else
                {
                    EBookButton.SetOnAppTheme(ImageButton.SourceProperty, "index_ebookoffline", "index_ebookoffline_dark");
                }

                if (Utility.HasServiceManualViewRole())
                {
                    ServiceManualButton.SetOnAppTheme(ImageButton.SourceProperty, "index_servicemanual", "index_servicemanual_dark");
                }
                else
                {
                    ServiceManualButton.SetOnAppTheme(ImageButton.SourceProperty, "index_servicemanualoffline", "index_servicemanualoffline_dark");
                }

                if (Utility.HasEqptMgmtViewRole())
                {
                    EqptMgmtButton.SetOnAppTheme(ImageButton.SourceProperty, "index_eqptmgmt", "index_eqptmgmt_dark");
                }
                else
                {
                    EqptMgmtButton.SetOnAppTheme(ImageButton.SourceProperty, "index_eqptmgmtoffline", "index_eqptmgmtoffline_dark");
                }

                // Runs after the EBook block, so the service-letter icon is always decided here by
                // the service-letter role.
                if (Utility.HasServiceLetterRole())
                {
                    ServiceLetterButton.SetOnAppTheme(ImageButton.SourceProperty, "serviceletter_light", "serviceletter_dark");
                }
                else
                {
                    ServiceLetterButton.SetOnAppTheme(ImageButton.SourceProperty, "serviceletter_light_unauthorized", "serviceletter_dark_unauthorized");
                }
            }
            else
            {
                // For "CQL" users the work-order and warranty tiles always show offline icons and
                // the e-book, manual and equipment tiles always show active icons, whatever their
                // roles; only the service-letter tile still depends on a role.
                WorkOrderTitleLabel.Text = AppResources.AllWorkOrder;
                WorkOrderApplicationButton.SetOnAppTheme(ImageButton.SourceProperty, "index_workorderoffline", "index_workorderoffline_dark");

                WarrantyCardButton.SetOnAppTheme(ImageButton.SourceProperty, "index_warrantycardoffline", "index_warrantycardoffline_dark");

                EBookButton.SetOnAppTheme(ImageButton.SourceProperty, "index_ebook", "index_ebook_dark");

                ServiceManualButton.SetOnAppTheme(ImageButton.SourceProperty, "index_servicemanual", "index_servicemanual_dark");

                EqptMgmtButton.SetOnAppTheme(ImageButton.SourceProperty, "index_eqptmgmt", "index_eqptmgmt_dark");

                if (Utility.HasServiceLetterRole())
                {
                    ServiceLetterButton.SetOnAppTheme(ImageButton.SourceProperty, "serviceletter_light", "serviceletter_dark");
                }
                else
                {
                    ServiceLetterButton.SetOnAppTheme(ImageButton.SourceProperty, "serviceletter_light_unauthorized", "serviceletter_dark_unauthorized");
                }
            }
        }

        /// <summary>
        /// Navigates to the notifications list; unlike the work-order tiles it has no offline-mode
        /// check.
        /// </summary>
        private async void NotificationButton_Clicked(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                // Debounce example: with an accepted tap at 10:00:00.000, a tap at 10:00:00.300
                // sees 00.500 > 00.300 and is dropped. A dropped tap does not update lastTapTime,
                // so the window always counts from the last accepted tap.
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            // Set before the stack check, so a tap rejected by that check still restarts the 500
            // ms window.
            lastTapTime = DateTime.Now;
            // Example: with CurrentPageLevel 1 and a stack count of 2, a page is already pushed
            // above the home page and the tap is ignored.
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            await Shell.Current.GoToAsync("NotificationsListPage");
        }
        private async void ServiceLetterButton_Clicked(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            Logger.o.Info("serviceleter" + Utility.HasServiceLetterRole().ToString());
            // Users without the role get a popup instead of navigation; "CQL" users are not
            // treated specially here.
            if (Utility.HasServiceLetterRole())
            {
                await Shell.Current.GoToAsync("ServiceLetterListPage");
            }
            else
            {
                await PopupAlert.Display("", AppResources.NoAccessServiceLetter, AppResources.Return, true);
            }
        }

        /// <summary>
        /// Follows the same role order as the title set in UpdateUserPermissions. Offline mode
        /// shows a popup first; "CQL" users and users with no work-order role get no navigation and
        /// no popup.
        /// </summary>
        private async void Finishing_Tapped(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            if (Utility.GetOffLineOperationModeFlag())
            {
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                if (Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                {
                    // Pushes a new page instance directly rather than using a Shell route, passing
                    // a fixed title string.
                    await Shell.Current.Navigation.PushAsync(new WorkOrderListPage("我的报修"));
                }
                else if (Utility.HasWorkOrderAssignRole())
                {
                    await Shell.Current.GoToAsync("AllWorkOrderPage");
                }
                else if (!Utility.HasWorkOrderAssignRole() && Utility.HasWorkOrderExecuteRole())
                {
                    await Shell.Current.GoToAsync("MyWorkOrderPage");
                }
            }
        }

        private async void Dispatching_Tapped(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            if (Utility.GetOffLineOperationModeFlag())
            {
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                // Unlike Finishing_Tapped, the execute role is not checked here, so create without
                // assign is enough for the application list.
                if (Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole())
                {
                    await Shell.Current.Navigation.PushAsync(new WorkOrderListPage("我的报修"));
                }
                else if (Utility.HasWorkOrderAssignRole())
                {
                    await Shell.Current.GoToAsync("AllWorkOrderPage");
                }
            }
        }

        private async void Departure_Tapped(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            if (Utility.GetOffLineOperationModeFlag())
            {
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                // Assign without execute goes to all work orders; any user with execute goes to
                // their own list, even if they also hold assign.
                if (Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                {
                    await Shell.Current.GoToAsync("AllWorkOrderPage");
                }
                else if (Utility.HasWorkOrderExecuteRole())
                {
                    await Shell.Current.GoToAsync("MyWorkOrderPage");
                }
            }
        }

        private async void Executing_Tapped(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            if (Utility.GetOffLineOperationModeFlag())
            {
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                // Same routing as Departure_Tapped: execute takes precedence over assign.
                if (Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                {
                    await Shell.Current.GoToAsync("AllWorkOrderPage");
                }
                else if (Utility.HasWorkOrderExecuteRole())
                {
                    await Shell.Current.GoToAsync("MyWorkOrderPage");
                }
            }
        }

        private async void WorkOrderApplicationButton_Clicked(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            if (Utility.GetOffLineOperationModeFlag())
            {
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }
            // "CQL" users get their own message, so the popup wording tells them apart from users
            // who only lack the create role.
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                if (Utility.HasWorkOrderCreateRole())
                {
                    await Shell.Current.GoToAsync("WorkOrderApplicationPage");
                }
                else
                {
                    await PopupAlert.Display("", AppResources.NoAccessWorkOrder, AppResources.Return, true);
                }
            }
            else
            {
                await PopupAlert.Display("", AppResources.CQLNoAccessWorkOrder, AppResources.Return, true);
            }
        }

        private async void WarrantyCardButton_Clicked(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            if (Utility.GetOffLineOperationModeFlag())
            {
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }
            // Same pattern as the work-order application tile: offline check, then a "CQL"
            // message, then the view role.
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                if (Utility.HasWarrantyCardViewRole())
                {
                    await Shell.Current.GoToAsync("WarrantyCardMainPage");
                }
                else
                {
                    await PopupAlert.Display("", AppResources.NoAccessWarrantyCard, AppResources.Return, true);
                }
            }
            else
            {
                await PopupAlert.Display("", AppResources.CQLNoAccessWarrantyCard, AppResources.Return, true);
            }
        }

        private async void EBookButton_Clicked(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            // "CQL" users open the e-book page regardless of role, and no offline-mode check is
            // made.
            if (Utility.HasEBookViewRole() || "CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                await Shell.Current.GoToAsync("EBookPage");
            }
            else
            {
                await PopupAlert.Display("", AppResources.NoAccessEBook, AppResources.Return, true);
            }
        }

        private async void ServiceManualButton_Clicked(object sender, EventArgs e)
        {
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count() > indexViewMode.CurrentPageLevel)
            {
                return;
            }
            // As with the e-book tile, "CQL" users are let through without the role and offline
            // mode is not checked.
            if (Utility.HasServiceManualViewRole() || "CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                // A new ServiceManualQueryPage is pushed with two empty strings rather than opened
                // through a Shell route.
                await Shell.Current.Navigation.PushAsync(new ServiceManualQueryPage("", ""));
            }
            else
            {
                await PopupAlert.Display("", AppResources.NoAccessServiceManual, AppResources.Return, true);
            }
        }
    }
}
