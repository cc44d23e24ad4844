/*
 * Tap handlers on the home page send the user to equipment management, to a work order list chosen
 * by role, or to the app download URL. The two navigation handlers share one guard: lastTapTime
 * drops taps within 500 ms of the last accepted one, and a navigation stack deeper than the view
 * model's CurrentPageLevel means a page is already open, so the tap is ignored. Access then
 * depends on Utility role checks and the "CQL" user type.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using NLog;
using Xamarin.Essentials;
using QuadaFen.ViewModels;
using QuadaFen.Util;
using Xamarin.Forms;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Resources;
using Rg.Plugins.Popup.Services;

namespace QuadaFen.Views
{
    public partial class IndexPage : ContentPage
    {
        private async void EqptMgmtButton_Clicked(object sender, EventArgs e)
        {
            // With a tap accepted at 0 ms, a second tap at 300 ms is dropped because 0 + 500 is
            // still later than now; a dropped tap does not reset the timer.
            if (lastTapTime.HasValue)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count > indexViewMode.CurrentPageLevel)
            {
                return;
            }

            // Users of type "CQL" get in whatever roles they hold.
            if (Utility.HasEqptMgmtViewRole() || "CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                await Shell.Current.GoToAsync(nameof(EquipmentManagementPage));
            }
            else
            {
                await PopupAlert.Display("", AppResources.NoAccessEquipmentManagement, AppResources.Return, true);
            }
        }




        /// <summary>
        /// 全部工单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void QueryAll_Tapped(object sender, EventArgs e)
        {
            if(lastTapTime.HasValue)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count > indexViewMode.CurrentPageLevel)
            {
                return;
            }

            if(Utility.GetOffLineOperationModeFlag())
            {
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }

            // "CQL" users, and users with none of the three work order roles, pass every check
            // without navigating anywhere.
            if (!"CQL".Equals(AuthService.I.UserProfile.UserType))
            {
                // Branch order matters: the assign role wins over the execute role, and only users
                // who can create but neither assign nor execute get the "我的报修" list.
                if (Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                {
                    await Shell.Current.Navigation.PushAsync(new WorkOrderListPage("我的报修"));
                }
                else if (Utility.HasWorkOrderAssignRole())
                {
                    await Shell.Current.GoToAsync(nameof(AllWorkOrderPage));
                }
                else if (!Utility.HasWorkOrderAssignRole() && Utility.HasWorkOrderExecuteRole())
                {
                    //如果是工单执行角色,则展现"工单查询-我的工单"页面
                    await Shell.Current.GoToAsync(nameof(MyWorkOrderPage));
                }
            }
        }

        private void VersionUpdate_Tapped(object sender, EventArgs e)
        {
            // A null view model or an empty URL skips the launch; new Uri throws if the URL is not
            // absolute.
            if (String.IsNullOrEmpty(indexViewMode?.AppUrl))
                return;

            Launcher.OpenAsync(new Uri(indexViewMode.AppUrl));
        }
    }
}
