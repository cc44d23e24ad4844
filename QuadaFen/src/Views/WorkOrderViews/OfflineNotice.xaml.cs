/*
 * Shows one of three notice panels, a network-error notice, an offline-retry notice and an
 * offline-entry notice, based on the offline-mode flag, the is-offline flag and the current work
 * order kept by Utility. The constructor subscribes to "OfflineModeChanged" and
 * "NetworkStateChanged" from several sender types, and each of those messages reruns
 * UpdateNoticeBoard. The two tap handlers try to get back online, set the panels directly and, on
 * success, broadcast messages. Because the view also subscribes to its own sender type, those
 * broadcasts refresh this and every other OfflineNotice instance.
 */
using System;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OfflineNotice : ContentView
    {
        public OfflineNotice()
        {
            // InitializeComponent must come first, since it creates the named panels that
            // UpdateNoticeBoard reads and sets.
            InitializeComponent();
            UpdateNoticeBoard();

            /// 接收從離線調整回線上模式的訊號
            MessagingCenter.Subscribe<BaseViewModel>(this, "OfflineModeChanged",
                (sender) =>
                {
                    this.UpdateNoticeBoard();
                });

            MessagingCenter.Subscribe<WorkOrderDetailViewModel>(this, "OfflineModeChanged",
                (sender) =>
                {
                    this.UpdateNoticeBoard();
                });

            MessagingCenter.Subscribe<WorkOrderListViewModel>(this, "OfflineModeChanged",
                (sender) =>
                {
                    this.UpdateNoticeBoard();
                });

            MessagingCenter.Subscribe<MyWorkOrderPage>(this, "OfflineModeChanged",
                (sender) =>
                {
                    this.UpdateNoticeBoard();
                });

            MessagingCenter.Subscribe<OfflineNotice>(this, "OfflineModeChanged",
                (sender) =>
                {
                    UpdateNoticeBoard();
                });

            MessagingCenter.Subscribe<OfflineNotice>(this, "NetworkStateChanged",
                (sender) =>
                {
                    UpdateNoticeBoard();
                });

            // String-sender subscriptions let code that is not a view trigger a refresh, such as
            // the "OfflineNotice" string sender used for "RefreshList".
            MessagingCenter.Subscribe<string>(this, "OfflineModeChanged",
                (sender) =>
                {
                    UpdateNoticeBoard();
                });

            MessagingCenter.Subscribe<string>(this, "NetworkStateChanged",
                (sender) =>
                {
                    UpdateNoticeBoard();
                });
        }

        /// <summary>
        /// Hides all three panels, then shows at most one. While offline mode is on, the network
        /// notice stays hidden whatever the is-offline flag says. Example: offline mode is on and
        /// the current order's status is Uploading_Failed, so only the retry panel shows.
        /// </summary>
        public void UpdateNoticeBoard()
        {
            //連線異常通知顯示區塊
            this.NetworkNotice.IsVisible = false;
            //工單明細時，離線重試區塊
            this.OfflineRetryNotice.IsVisible = false;
            //工單明細時，啟動離線模式區塊
            this.OfflineEntryNotice.IsVisible = false;

            /// 離線模式運作中
            if (Util.Utility.GetOffLineOperationModeFlag())
            {
                WorkOrder currWorkOrder = Util.Utility.GetCurrentWorkOrder();

                // With no current work order in offline mode, the retry panel is shown rather than
                // the entry panel.
                if (currWorkOrder == null)
                {
                    //重試離線模式
                    this.OfflineRetryNotice.IsVisible = true;
                    this.OfflineEntryNotice.IsVisible = false;
                }
                else
                {
                    // 離線上傳遭遇錯誤
                    if (currWorkOrder.WorkOrderStatus == (int)WOEnum.WorkOrderStatusCode.STATUS_Uploading |
                        currWorkOrder.WorkOrderStatus == (int)WOEnum.WorkOrderStatusCode.STATUS_Uploading_Failed |
                        currWorkOrder.WorkOrderStatus == (int)WOEnum.WorkOrderStatusCode.STATUS_Complted)
                    {
                        //重試離線模式
                        this.OfflineRetryNotice.IsVisible = true;
                        this.OfflineEntryNotice.IsVisible = false;
                    }
                    else
                    {
                        //啟動離線模式
                        this.OfflineEntryNotice.IsVisible = true;
                        this.OfflineRetryNotice.IsVisible = false;
                    }
                }

                this.NetworkNotice.IsVisible = false;
                return;
            }

            /// 離線模式未啟動，以下作為保留
            this.OfflineEntryNotice.IsVisible = false;
            this.OfflineRetryNotice.IsVisible = false;

            // Reached only when offline mode is off, so the network notice simply mirrors the
            // stored is-offline flag.
            if (Util.Utility.GetIsOfflineFlag())
            {
                this.NetworkNotice.IsVisible = true;
            }
            else
            {
                this.NetworkNotice.IsVisible = false;
            }
        }

        /// <summary>
        /// Being an async void event handler, exceptions thrown by TrySetOnlineMode are not
        /// returned to any caller.
        /// </summary>
        async void Retry_Tapped(object sender, EventArgs e)
        {

            /// Try to reconect to server
            bool tryConnectionResult = await Utility.TrySetOnlineMode();

            if (tryConnectionResult == true)
            {
                this.OfflineEntryNotice.IsVisible = false;
                this.OfflineRetryNotice.IsVisible = false;

                // These messages also reach this view's own OfflineNotice subscription, so
                // UpdateNoticeBoard recomputes the panels right after they were hidden above.
                MessagingCenter.Send(this, "OfflineModeChanged");
                MessagingCenter.Send(this, "OfflineQueueChanged");
                MessagingCenter.Send<string>("OfflineNotice", "RefreshList");
            }
            else
            {
                //show panel
                this.OfflineEntryNotice.IsVisible = false;
                this.OfflineRetryNotice.IsVisible = true;
            }
        }

        async void NewworkConnectRetry_Tapped(object sender, EventArgs e)
        {
            // Stores the fresh connectivity result in the flag, so later UpdateNoticeBoard calls
            // agree with what this handler shows.
            if (await Util.Utility.IsOffline() == true)
            {
                Utility.SetIsOfflineFlag(true);
                this.NetworkNotice.IsVisible = true;
            }
            else
            {
                Utility.SetIsOfflineFlag(false);
                this.NetworkNotice.IsVisible = false;

                MessagingCenter.Send(this, "NetworkStateChanged");
                MessagingCenter.Send<string>("OfflineNotice", "RefreshList");
            }
        }
    }
}
