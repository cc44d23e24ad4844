/*
 * Sends a tapped work order to the page that matches its status by pushing that page onto the
 * Shell navigation stack. The status chooses the page family. The caller's page-type label and
 * workOrderSelectedFlag then choose between a detail page and a working page, and the chosen label
 * is handed to that page. For departed, arrived, finishing and on-hold orders, the order is first
 * stored through Utility as the current work order. In offline mode, assigned and pending orders
 * show an alert instead of navigating.
 */
using System;
using System.Threading.Tasks;
using QuadaFen.Models;
using QuadaFen.ViewModels;
using QuadaFen.Resources;
using QuadaFen.Views;
using QuadaFen.Util;
using Xamarin.Forms;

namespace QuadaFen.Services
{
    static class WorkOrderService
    {          

        /// <summary>
        /// Each call pushes at most one page. A status outside the checked values pushes nothing,
        /// and item must be non-null because its status is read first.
        /// </summary>
        public static async Task OpenWorkOrderDetail(BaseViewModel caller, String PageType, WorkOrder item, Boolean workOrderSelectedFlag = false)
        {
            Logger.o.Info("WorkOrderService.OpenWorkOrderDetail");

            if (item.WorkOrderStatus == WorkOrderStatus.Created)
            {
                // Created orders open the repair-request detail only when PageType is 我的报修; any
                // other page type, including 待派工, opens the dispatching detail labelled 待派工.
                if (PageType.Equals("我的报修"))
                {
                    await Shell.Current.Navigation.PushAsync(new MyApplicationDetailPage("我的报修", item.WorkOrderNo));
                }
                else if(PageType.Equals("待派工"))
                {
                    await Shell.Current.Navigation.PushAsync(new DispatchingDetailPage("待派工", item.WorkOrderNo));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new DispatchingDetailPage("待派工", item.WorkOrderNo));
                }
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.Completed)
            {
                await Shell.Current.Navigation.PushAsync(new CompletedDetailPage("已完成", item.WorkOrderNo));
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.Cancelled)
            {
                await Shell.Current.Navigation.PushAsync(new RejectedDetailPage("已退单", item.WorkOrderNo));
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.Assigned)
            {
                // In offline mode an assigned order is not opened: the alert is awaited and the
                // method returns before any page is pushed.
                if(Utility.GetOffLineOperationModeFlag())
                {
                    await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                    return;
                }

                // Because && binds tighter than ||, the label 已接单 is chosen when PageType is 已接单,
                // or when it is 全部工单 and workOrderSelectedFlag is false. For example, 全部工单 with
                // the flag set to true yields 待出发 and opens DeparturingPage.
                string PageSelectedType = PageType.Equals("已接单") || PageType.Equals("全部工单") && !workOrderSelectedFlag ? "已接单" : "待出发";
                if (PageSelectedType.Equals("已接单"))
                {
                    // Both the detail page and the working page receive the label, the work order
                    // number and MyWorkOrderSegNo.
                    await Shell.Current.Navigation.PushAsync(new DeparturingDetailPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new DeparturingPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.Departed)
            {
                // The order is recorded as current before its page is pushed; assigned and pending
                // orders skip this step.
                Utility.SetCurrentWorkOrder(item);

                string PageSelectedType = PageType.Equals("已接单") || PageType.Equals("全部工单") && !workOrderSelectedFlag ? "已接单" : "执行中-待到达";
                if (PageSelectedType.Equals("已接单"))
                {
                    await Shell.Current.Navigation.PushAsync(new ArrivingDetailPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new ArrivingPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.Arrived)
            {
                Utility.SetCurrentWorkOrder(item);

                string PageSelectedType = PageType.Equals("已接单") || PageType.Equals("全部工单") && !workOrderSelectedFlag ? "已接单" : "执行中-待完工";
                if (PageSelectedType.Equals("已接单"))
                {
                    await Shell.Current.Navigation.PushAsync(new FinishingDetailPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new FinishingPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.Finishing)
            {
                Utility.SetCurrentWorkOrder(item);
                string PageSelectedType = PageType.Equals("已接单") || PageType.Equals("全部工单") && !workOrderSelectedFlag ? "已接单" : "执行中-已完工";
                if (PageSelectedType.Equals("已接单"))
                {
                    await Shell.Current.Navigation.PushAsync(new FinishedDetailPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new FinishedPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.OnHold)
            {
                Utility.SetCurrentWorkOrder(item);
                // Here the label only changes what TemporaryLeftPage receives, since on-hold
                // orders open that page whichever label is chosen.
                string PageSelectedType = PageType.Equals("已接单") || PageType.Equals("全部工单") && !workOrderSelectedFlag ? "已接单" : "执行中-暂离";
                await Shell.Current.Navigation.PushAsync(new TemporaryLeftPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
            }
            else if (item.WorkOrderStatus == WorkOrderStatus.Pending)
            {
                // Pending orders get the same offline guard as assigned orders, returning before
                // any navigation.
                if (Utility.GetOffLineOperationModeFlag())
                {
                    await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                    return;
                }

                string PageSelectedType = PageType.Equals("已接单") || PageType.Equals("全部工单") && !workOrderSelectedFlag ? "已接单" : "暂结";
                if (PageSelectedType.Equals("已接单"))
                {
                    await Shell.Current.Navigation.PushAsync(new TemporaryFinishedDetailPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new TemporaryFinishedPage(PageSelectedType, item.WorkOrderNo, item.MyWorkOrderSegNo));
                }
            }
        }
    }
}
