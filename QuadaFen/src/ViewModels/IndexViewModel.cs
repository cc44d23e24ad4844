/*
 * Drives the home screen: a work-order summary that depends on the user's roles, plus a top banner
 * for push-permission and notice reminders. The constructor wires the commands and MessagingCenter
 * subscriptions. It then either starts loading through InitializeAsync or, when an app update is
 * pending, locks the page through VersionUpdate. Reload holds a one-slot semaphore while it clears
 * and refills the counts, the preview lists and the headline order, then sets the banner flags
 * that RefreshTopBar turns into visible text. The tap and dismiss commands share lastTapTime and
 * CurrentPageLevel to ignore double taps and taps made while another page is on top.
 */
using QuadaFen.Api;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using QuadaFen.Util;
using QuadaFen.Views;

namespace QuadaFen.ViewModels
{

    public class IndexViewModel : BaseViewModel
    {
        /// <summary>
        /// Banner text built in Reload as a type prefix plus the notice title. It is kept even
        /// while the push reminder has priority, so it can be shown once that reminder is dismissed
        /// or handled.
        /// </summary>
        private string topBarNoticeText = "";
        /// <summary>
        /// Banner flags shared by Reload, RefreshTopBar, DismissTopBarCommand and TapTopBarCommand.
        /// They are plain fields, so the view changes only when one of those sets IsTopBarVisible
        /// or TopBarTitle.
        /// </summary>
        private bool hasPushReminder = false;
        private bool hasNoticeReminder = false;
        private bool hasWorkOrder = false;
        private bool isRefreshing = false;
        private bool isDescriptionVisible = false;
        /// <summary>
        /// Headline fields, all copied from CurrentWorkOrderItems[0] at the end of a Reload that
        /// found a headline order; workOrderNo may hold the segment number instead of the order
        /// number.
        /// </summary>
        private string workOrderNo;
        private int workOrderStatus = 0;
        private string myWorkOrderSegNo = null;
        private string workOrderDescription = "";
        private string workOrderStatusName = "";
        private string dealer;
        private string cwsId;
        private string userName;
        private string completingStr;
        /// <summary>
        /// Per-stage counts; Reload sums them into CompletingStr, and VersionUpdate zeroes them
        /// while an update blocks the page.
        /// </summary>
        private int dispatchingCount = 0;
        private int departuringCount = 0;
        private int executingCount = 0;
        private bool isUpdateVisible = false;
        private bool isIOS;
        private bool isAndroid;
        private string appUrl;
        private bool isTopBarVisible;
        /// <summary>
        /// Starts true and is set false only by VersionUpdate while an update is available.
        /// </summary>
        private bool isEditable = true;

        public bool HasWorkOrder { get => hasWorkOrder; set => SetProperty(ref hasWorkOrder, value); }
        public bool IsRefreshing { get => isRefreshing; set => SetProperty(ref isRefreshing, value); }
        public bool IsDescriptionVisible { get => isDescriptionVisible; set => SetProperty(ref isDescriptionVisible, value); }
        public string WorkOrderDescription { get => workOrderDescription; set => SetProperty(ref workOrderDescription, value); }
        public string WorkOrderNo { get => workOrderNo; set => SetProperty(ref workOrderNo, value); }
        public int WorkOrderStatus { get => workOrderStatus; set => SetProperty(ref workOrderStatus, value); }
        public string WorkOrderStatusName { get => workOrderStatusName; set => SetProperty(ref workOrderStatusName, value); }
        public string MyWorkOrderSegNo { get => myWorkOrderSegNo; set => SetProperty(ref myWorkOrderSegNo, value); }
        /// <summary>
        /// Set by each role branch in Reload and passed on to WorkOrderService.OpenWorkOrderDetail;
        /// the create-only branch also looks up its status id from it for the query.
        /// </summary>
        public string PageType { get; set; }
        /// <summary>
        /// True only in the assign-plus-execute and all-three-roles branches; used only for the
        /// headline order, since list taps always pass false.
        /// </summary>
        public bool WorkOrderSelectedFlag { get; set; }
        public string Dealer { get => dealer; set => SetProperty(ref dealer, value); }
        public string CwsId { get => cwsId; set => SetProperty(ref cwsId, value); }
        public string UserName { get => userName; set => SetProperty(ref userName, value); }
        public string CompletingStr { get => completingStr; set => SetProperty(ref completingStr, value); }
        public int DispatchingCount { get => dispatchingCount; set => SetProperty(ref dispatchingCount, value); }
        public int DeparturingCount { get => departuringCount; set => SetProperty(ref departuringCount, value); }
        public int ExecutingCount { get => executingCount; set => SetProperty(ref executingCount, value); }
        public bool IsEditable { get => isEditable; set => SetProperty(ref isEditable, value); }
        public bool IsUpdateVisible { get => isUpdateVisible; set => SetProperty(ref isUpdateVisible, value); }
        public bool IsIOS { get => isIOS; set => SetProperty(ref isIOS, value); }
        public bool IsAndroid { get => isAndroid; set => SetProperty(ref isAndroid, value); }
        public string AppUrl { get => appUrl; set => SetProperty(ref appUrl, value); }
        public bool IsTopBarVisible { get => isTopBarVisible; set => SetProperty(ref isTopBarVisible, value); }

        string noticeTitle;
        /// <summary>
        /// Holds either the push-permission text or topBarNoticeText, whichever RefreshTopBar or
        /// the banner commands chose last.
        /// </summary>
        public string TopBarTitle { get => noticeTitle; set => SetProperty(ref noticeTitle, value); }
        string noticeId;
        /// <summary>
        /// Id of the notice behind the banner, used as the ItemId navigation parameter and stored
        /// as dismissed in Preferences.
        /// </summary>
        public string NoticeId { get => noticeId; set => SetProperty(ref noticeId, value); }


        /// <summary>
        /// WorkOrderItems is the preview list, copied from the prefetched All or My collection.
        /// CurrentWorkOrderItems holds the headline order: one item, or up to two in the
        /// create-only branch. Only index 0 is ever read.
        /// </summary>
        public ObservableCollection<WorkOrder> WorkOrderItems { get; set; }
        public ObservableCollection<WorkOrder> CurrentWorkOrderItems { get; set; }

        /// <summary>
        /// First page of orders fetched at the top of Reload, depending on role. The branch that
        /// matches then copies one of them into WorkOrderItems.
        /// </summary>
        IEnumerable<WorkOrder> AllWorkOrderItems { get; set; }
        IEnumerable<WorkOrder> MyWorkOrderItems { get; set; }
        int AllWorkOrderItemsCount { get; set; }
        int MyWorkOrderItemsCount { get; set; }
        /// <summary>
        /// Load task started by the constructor or by VersionUpdate; stays unset if the constructor
        /// took the update path and no later VersionUpdate cleared it.
        /// </summary>
        public Task Initialization { get; private set; }

        public Command RefreshCommand { get; }
        public Command<WorkOrder> ItemTapped { get; }
        public Command<string> CurrentWorkOrderTapped { get; }

        /// <summary>
        /// Navigation stack depth recorded in OnAppearing; a deeper stack at tap time means another
        /// page has already been pushed.
        /// </summary>
        public int CurrentPageLevel { get; set; }
      

        /// <summary>
        /// Capacity one; Reload waits with a zero timeout, so a second call arriving during a load
        /// (for example a RefreshList message) is dropped, not queued.
        /// </summary>
        readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Notice store used only for the single-item banner query at the end of Reload.
        /// </summary>
        readonly Services.NoticesDataStore DataStore = new Services.NoticesDataStore();

        public IndexViewModel()
        {
            Logger.o.Info("IndexViewModel constructor");

            // Colours the status bar with the application's PageBackgroundColor resource each time
            // the view model is built.
            ThemeService.OSThemeService.SetStatusBarBackgroundColor((Color)Xamarin.Forms.Application.Current.Resources["PageBackgroundColor"]);

            WorkOrderItems = new ObservableCollection<WorkOrder>();
            CurrentWorkOrderItems = new ObservableCollection<WorkOrder>();

            // Goes through ExecuteLoadItemsCommand so permissions are refreshed before the role
            // checks in Reload run.
            RefreshCommand = new Command(async () => await ExecuteLoadItemsCommand());
            ItemTapped = new Command<WorkOrder>(OnItemSelected);
            CurrentWorkOrderTapped = new Command<string>(CurrentWorkOrderSelected);
            IsEditable = true;
            IsUpdateVisible = false;
            CurrentPageLevel = 0;

            // Must run before any Reload, because the create-role queries filter by UserName.
            UpdateUserInfo();

            // With an update pending, no data is loaded here; VersionUpdate starts loading later,
            // once AppVersionUpdated reports the update is gone.
            if (AuthService.I.IsAppUpdateAvailable)
            {
                VersionUpdate();
            }
            else
            {
                Initialization = InitializeAsync();
            }

            // The flag is inverted into isQuickUpdate. hasUpdate true gives a full reload with the
            // busy indicator; false gives a quick reload without it.
            MessagingCenter.Subscribe<Application, bool>(this, "UserChanged", async (app, hasUpdate) =>
            {
                UpdateUserInfo();
                await Reload(!hasUpdate);
            });

            // Acts only when availability differs from what the page shows, so repeated messages
            // do not start initialization again.
            MessagingCenter.Subscribe<Application>(this, "AppVersionUpdated", (app) =>
            {
                if (AuthService.I.IsAppUpdateAvailable != IsUpdateVisible)
                {
                    VersionUpdate();
                }
            });

            // Only the banner is re-evaluated; RefreshTopBar hides it whenever either offline flag
            // is set.
            MessagingCenter.Subscribe<Application>(this, "NetworkStateChanged", (app) =>
            {
                RefreshTopBar();
            });

            // The message body names the sender; only the listed senders trigger a full reload,
            // and any other string is ignored.
            MessagingCenter.Subscribe<string>(this, "RefreshList", async (sender) =>
            {
                if (sender.Equals("WorkOrderDetailViewModel") ||
                sender.Equals("WorkOrderApplicationViewModel") ||
                sender.Equals("WorkOrderListViewModel") ||
                sender.Equals("OfflineNotice") ||
                sender.Equals("MyWorkOrderPage") ||
                sender.Equals("ApiHelper"))
                {
                    await Reload(false);
                }
            });
        }

         private void UpdateUserInfo()
        {
            Logger.o.Info("IndexViewModel UpdateUserInfo");
            // Reads the cached profile on every call, so after UserChanged the new account's name,
            // id and dealer replace the old ones.
            CallBackinfo profile = AuthService.I.UserProfile;
            UserName = profile.UserLoginName;
            CwsId = profile.CWSID;

            Logger.o.Info(profile.DealerName_EN);
            Logger.o.Info(profile.DealerName_CN);
            Logger.o.Info(Utility.IsEN());
            // MILAREX accounts always show a fixed company name; other users get the dealer name
            // in the current language.
            Dealer = "MILAREX".Equals(AuthService.I.UserProfile.UserType) ? AppResources.BellatecLtd :
                Utility.IsEN() ? profile.DealerName_EN :
                profile.DealerName_CN;
        }


        /// <summary>
        /// Runs the same path as pull-to-refresh, so the first load also refreshes permissions.
        /// </summary>
        protected async Task InitializeAsync()
        {
            Logger.o.Info("IndexViewModel InitializeAsync");
            await ExecuteLoadItemsCommand();
        }

        public void OnAppearing()
        {
            // Records the depth while this page is on top; the tap guards compare against it to
            // tell whether a pushed page is still open.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

            // Offline state or stored preferences may have changed while the page was hidden, so
            // the banner is recomputed without reloading data.
            RefreshTopBar();
        }

        public async Task ExecuteLoadItemsCommand()
        {
            // Ends the pull-to-refresh spinner at once; progress during the load is shown through
            // IsBusy inside Reload.
            IsRefreshing = false;
            // The role checks in Reload all read these permissions, so they must be current before
            // it runs.
            await AuthService.UpdatePermissionsAsync();
            await Reload(false);
        }

        /// <summary>
        /// 加载数据。
        /// </summary>
        public async Task Reload(bool isQuickUpdate)
        {
            // Clears and resets the summary, fetches data for the user's exact role combination,
            // and picks a headline order. It then releases the lock and recomputes the push and
            // notice banner flags.
            Logger.o.Info("IndexViewModel.Reload");

            // Non-blocking attempt; if a load is already running this call returns without
            // touching any state or the banner.
            if (!runningSemaphore.Wait(0))
            {
                return;
            }

            // A quick update refreshes without the busy indicator; IsBusy is still forced false in
            // finally either way.
            if (!isQuickUpdate)
            {
                IsBusy = true;
            }

            try
            {
                // The return sits inside try, so finally still clears IsBusy and releases the
                // lock. It also skips the banner section below, leaving the banner as it was.
                if (Utility.GetOffLineOperationModeFlag() == true)
                {
                    // Offline 模式不执行以下逻辑
                    return;
                }

                // Reset before querying, so an exception caught below leaves these defaults, or a
                // partly filled page, instead of the previous data.
                WorkOrderItems.Clear();
                CurrentWorkOrderItems.Clear();

                DispatchingCount = 0;
                DeparturingCount = 0;
                ExecutingCount = 0;
                HasWorkOrder = false;
                IsDescriptionVisible = true;
                WorkOrderDescription = "";
                // Starts as the label with zero, e.g. "ToBeCompleted (0)", until the counts are
                // summed at the end.
                CompletingStr = string.Format("{0} ({1})", AppResources.ToBeCompleted, 0);

                //排除CQL_ADMIN 账户情况（没有任何权限）
                if (!"MILAREX".Equals(AuthService.I.UserProfile.UserType))
                {
                    //代理商账号相关
                    //如果角色权限为WebService工单管理员的角色权限
                    if (Utility.HasWorkOrderCreateRole() || Utility.HasWorkOrderAssignRole())
                    {
                        // Users who can create or assign get the first two orders of the general
                        // list. The assign branches and the assign-plus-execute and all-three
                        // branches copy these into the preview.
                        var workOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(null, null, null, null, null, null, 0, 2, true);
                        AllWorkOrderItems = workOrders.WorkOrderList;
                        AllWorkOrderItemsCount = workOrders.Amount;
                    }

                    //如果角色权限为micro网点的角色权限
                    if (Utility.HasWorkOrderExecuteRole())
                    {
                        // 首页只需要显示2条数据即可
                        var workOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("全部", null, 0, 2);
                        // Execute-role users get their first two segments across all statuses,
                        // used as the preview in the execute-only and create-plus-execute
                        // branches.
                        MyWorkOrderItems = workOrders.WorkOrderList;
                        MyWorkOrderItemsCount = workOrders.Amount;
                    }

                    // No work-order role: counts stay zero, no headline is set, and only the
                    // empty-state description is shown.
                    if (!Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                    {
                        DispatchingCount = 0;
                        DeparturingCount = 0;
                        ExecutingCount = 0;
                        WorkOrderDescription = AppResources.NoWorkOrderInApplication;
                    }
                    else
                    {
                        //只有Web Service 工单管理员角色
                        if (Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                        {
                            // Create-only: one query for this user's own submissions, filtered by
                            // a fixed source value and the status id of PageType. Its Amount
                            // becomes DispatchingCount, and its items fill both lists.
                            PageType = "我的报修";
                            WorkOrderSelectedFlag = false;

                            var workOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                UserName, null, "代理提报", Utility.GetWorkOrderStatusIdByName(PageType), null, null, 0, 2, true);

                            DispatchingCount = workOrders.Amount;
                            DeparturingCount = 0;
                            ExecutingCount = 0;

                            foreach (var item in workOrders.WorkOrderList)
                            {
                                WorkOrderItems.Add(item);

                                CurrentWorkOrderItems.Add(item);

                            }

                            WorkOrderDescription = AppResources.NoWorkOrderInApplication;
                        }


                        //如果只存在SALES_AUDITION工单管理员角色/ALL  工单管理员角色
                        if (!Utility.HasWorkOrderCreateRole() && Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                        {
                            // Assign-only: three status queries supply the counts from their
                            // Amount fields. The headline is the first order waiting for dispatch,
                            // and the preview comes from AllWorkOrderItems.
                            PageType = "全部工单";
                            WorkOrderSelectedFlag = false;

                            //首先查询“待派工”的列表
                            var DispatchingWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("待派工"), null, null, 0, 2, false);
                            DispatchingCount = DispatchingWorkOrders.Amount;

                            var DepartureWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("待出发"), null, null, 0, 2, false);
                            DeparturingCount = DepartureWorkOrders.Amount;

                            var ExecutingWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("执行中"), null, null, 0, 2, false);
                            ExecutingCount = ExecutingWorkOrders.Amount;

                            foreach (var item in DispatchingWorkOrders.WorkOrderList.Take(1))
                            {
                                CurrentWorkOrderItems.Add(item);
                            }

                            if (AllWorkOrderItems != null)
                            {
                                foreach (var item in AllWorkOrderItems)
                                {
                                    WorkOrderItems.Add(item);
                                }
                            }

                            WorkOrderDescription = AppResources.NoWorkOrderToAssign;
                        }

                        //如果只存在micro 工单管理员角色
                        if (!Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole() && Utility.HasWorkOrderExecuteRole())
                        {
                            // Execute-only: nothing waits on this user for dispatch, so that count
                            // is zero. The other two counts come from segment queries, and the
                            // headline is the first executing segment.
                            PageType = "我的工单";
                            WorkOrderSelectedFlag = false;

                            DispatchingCount = 0;

                            var DepartureWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("待出发", null, 0, 2);

                            DeparturingCount = DepartureWorkOrders.Amount;

                            var ExecutingWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("执行中", null, 0, 2);

                            ExecutingCount = ExecutingWorkOrders.Amount;

                            foreach (var item in ExecutingWorkOrders.WorkOrderList.Take(1))
                            {
                                CurrentWorkOrderItems.Add(item);
                            }

                            if (MyWorkOrderItems != null)
                            {
                                foreach (var item in MyWorkOrderItems)
                                {
                                    WorkOrderItems.Add(item);
                                }
                            }

                            WorkOrderDescription = AppResources.NoExecutingWorkOrder;
                        }

                        //如果存在web工单管理员+ SALES_AUDITION工单管理员角色
                        if (Utility.HasWorkOrderCreateRole() && Utility.HasWorkOrderAssignRole() && !Utility.HasWorkOrderExecuteRole())
                        {
                            // Create plus assign is handled exactly like assign-only; the create
                            // role adds no extra query here.
                            PageType = "全部工单";
                            WorkOrderSelectedFlag = false;

                            //首先查询“待派工”的列表
                            var DispatchingWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("待派工"), null, null, 0, 2, false);
                            DispatchingCount = DispatchingWorkOrders.Amount;

                            var DepartureWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("待出发"), null, null, 0, 2, false);
                            DeparturingCount = DepartureWorkOrders.Amount;

                            var ExecutingWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("执行中"), null, null, 0, 2, false);
                            ExecutingCount = ExecutingWorkOrders.Amount;

                            foreach (var item in DispatchingWorkOrders.WorkOrderList.Take(1))
                            {
                                CurrentWorkOrderItems.Add(item);
                            }
                            if (AllWorkOrderItems != null)
                            {
                                foreach (var item in AllWorkOrderItems)
                                {
                                    WorkOrderItems.Add(item);
                                }
                            }

                            WorkOrderDescription = AppResources.NoWorkOrderToAssign;
                        }

                        //如果存在需要存在micro工单管理员角色+ web工单管理员角色
                        if (Utility.HasWorkOrderCreateRole() && !Utility.HasWorkOrderAssignRole() && Utility.HasWorkOrderExecuteRole())
                        {
                            // Create plus execute: the dispatch count covers only this user's own
                            // submissions, the other counts come from segments, and the headline
                            // is the first executing segment.
                            PageType = "我的工单";
                            WorkOrderSelectedFlag = false;

                            var DispatchingWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                UserName, null, "代理提报", Utility.GetWorkOrderStatusIdByName("待派工"), null, null, 0, 2, false);
                            DispatchingCount = DispatchingWorkOrders.Amount;

                            //micro工单管理员角色相关工单数据显示
                            var DepartureWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("待出发", null, 0, 2);
                            DeparturingCount = DepartureWorkOrders.Amount;

                            var ExecutingWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("执行中", null, 0, 2);
                            ExecutingCount = ExecutingWorkOrders.Amount;

                            foreach (var item in ExecutingWorkOrders.WorkOrderList.Take(1))
                            {
                                CurrentWorkOrderItems.Add(item);
                            }

                            if (MyWorkOrderItems != null)
                            {
                                foreach (var item in MyWorkOrderItems)
                                {
                                    WorkOrderItems.Add(item);
                                }
                            }

                            WorkOrderDescription = AppResources.NoExecutingWorkOrder;
                        }

                        //如果需要存在SALES_AUDITION工单管理员角色+ micro工单管理员角色
                        if (!Utility.HasWorkOrderCreateRole() && Utility.HasWorkOrderAssignRole() && Utility.HasWorkOrderExecuteRole())
                        {
                            // Assign plus execute: the dispatch count comes from the general list
                            // and the rest from segments. The headline is an executing segment
                            // opened with WorkOrderSelectedFlag true.
                            PageType = "全部工单";
                            WorkOrderSelectedFlag = true;

                            //首先查询“待派工”的列表
                            var DispatchingWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("待派工"), null, null, 0, 2, false);
                            DispatchingCount = DispatchingWorkOrders.Amount;

                            var DepartureWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("待出发", null, 0, 2);
                            DeparturingCount = DepartureWorkOrders.Amount;

                            var ExecutingWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("执行中", null, 0, 2);
                            ExecutingCount = ExecutingWorkOrders.Amount;

                            foreach (var item in ExecutingWorkOrders.WorkOrderList.Take(1))
                            {
                                CurrentWorkOrderItems.Add(item);
                            }

                            if (AllWorkOrderItems != null)
                            {
                                foreach (var item in AllWorkOrderItems)
                                {
                                    WorkOrderItems.Add(item);
                                }
                            }

                            WorkOrderDescription = AppResources.NoExecutingWorkOrder;
                        }


                        //如果需要存在Web Service 工单管理员角色+ SALES_AUDITION工单管理员角色+ micro工单管理员角色
                        if (Utility.HasWorkOrderCreateRole() && Utility.HasWorkOrderAssignRole() && Utility.HasWorkOrderExecuteRole())
                        {
                            // All three roles behave the same as assign plus execute. Each branch
                            // tests an exact combination, so at most one branch runs per reload.
                            PageType = "全部工单";
                            WorkOrderSelectedFlag = true;

                            //首先查询“待派工”的列表
                            var DispatchingWorkOrders = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(
                                null, null, null, Utility.GetWorkOrderStatusIdByName("待派工"), null, null, 0, 2, false);
                            DispatchingCount = DispatchingWorkOrders.Amount;

                            var DepartureWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("待出发", null, 0, 2);
                            DeparturingCount = DepartureWorkOrders.Amount;

                            var ExecutingWorkOrders = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync("执行中", null, 0, 2);
                            ExecutingCount = ExecutingWorkOrders.Amount;

                            foreach (var item in ExecutingWorkOrders.WorkOrderList.Take(1))
                            {
                                CurrentWorkOrderItems.Add(item);
                            }

                            if (AllWorkOrderItems != null)
                            {
                                foreach (var item in AllWorkOrderItems)
                                {
                                    WorkOrderItems.Add(item);
                                }
                            }

                            WorkOrderDescription = AppResources.NoExecutingWorkOrder;
                        }
                    }

                    // Any branch that found a headline order hides the empty-state description.
                    // Otherwise the branch's description text stays visible.
                    if (CurrentWorkOrderItems != null && CurrentWorkOrderItems.Any())
                    {
                        HasWorkOrder = true;
                        IsDescriptionVisible = false;

                        //如果有 myWorkOrderSegNo 的，显示myWorkOrderSegNo的工单号
                        WorkOrderNo = CurrentWorkOrderItems[0].MyWorkOrderSegNo != null && Utility.HasWorkOrderExecuteRole() ? CurrentWorkOrderItems[0].MyWorkOrderSegNo : CurrentWorkOrderItems[0].WorkOrderNo;
                        WorkOrderStatusName = CurrentWorkOrderItems[0].WorkOrderStatusName;
                        WorkOrderStatus = CurrentWorkOrderItems[0].WorkOrderStatus;

                        MyWorkOrderSegNo = CurrentWorkOrderItems[0].MyWorkOrderSegNo;
                    }
                    else
                    {
                        HasWorkOrder = false;
                        IsDescriptionVisible = true;
                    }

                    // Example: 3 awaiting dispatch, 1 awaiting departure and 2 executing give
                    // "ToBeCompleted (6)".
                    int totalNumber = DispatchingCount + DeparturingCount + ExecutingCount;
                    CompletingStr = string.Format("{0} ({1})", AppResources.ToBeCompleted, totalNumber);
                }
                else
                {
                    // MILAREX_ADMIN 账户显示
                    WorkOrderDescription = AppResources.NoWorkOrderInApplication;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; whatever was filled before the throw stays on screen,
                // and the banner section still runs.
                Logger.o.Error(ex);
            }
            finally
            {
                IsBusy = false;

                // Released before the banner queries, so a new Reload can start while those awaits
                // are pending.
                runningSemaphore.Release();
            }

            // Only reached when this call took the lock and was not in offline operation mode.
            bool enabled = await MeldaVo.JPush.Service.HasPermission();
            hasPushReminder = false;
            // The preference defaults to true, so the reminder shows whenever push permission is
            // missing until DismissTopBarCommand stores false.
            if (!enabled && Preferences.Get("PushReminder", true))
            {
                hasPushReminder = true;
            }

            // Cleared on each reload, so a notice that no longer qualifies drops out of the
            // banner.
            hasNoticeReminder = false;

            // Asks for a single notice; only that first entry is considered for the banner.
            var readUnread = await DataStore.GetItemsByConditionsAsync(null, "All", null, null, null, null, 0, 1);
            if (readUnread.NoticeList != null && readUnread.amount > 0)
            {
                NoticesItem item = readUnread.NoticeList.First();
                // Shown only if it is unexpired, unread and not the id last dismissed. A new
                // notice id passes again even after an earlier dismissal.
                if (!item.IsExpired && item.IsNotRead && item.Id != Preferences.Get("NoticeReminder", ""))
                {
                    hasNoticeReminder = true;
                    // Type "01" gets the system-notice prefix; any other type gets the
                    // product-support prefix.
                    topBarNoticeText = item.NotificationType == "01" ? AppResources.SystemNotice : AppResources.ProductSupport;
                    topBarNoticeText = topBarNoticeText + ": " + item.NotificationTitle;
                    NoticeId = item.Id;
                }
            }

            // Applies the flags just computed; the push reminder takes priority over the notice.
            RefreshTopBar();
        }

        /// <summary>
        /// Order of precedence: either offline flag hides the banner, then the push reminder, then
        /// the notice, otherwise hidden.
        /// </summary>
        public void RefreshTopBar()
        {
            if (Utility.GetIsOfflineFlag() == true || Utility.GetOffLineOperationModeFlag() == true)
            {
                IsTopBarVisible = false;
            }
            else if (hasPushReminder)
            {
                IsTopBarVisible = true;
                TopBarTitle = AppResources.PushNotificationReminder;
            }
            else if (hasNoticeReminder)
            {
                IsTopBarVisible = true;
                TopBarTitle = topBarNoticeText;
            }
            else
            {
                IsTopBarVisible = false;
            }
        }

        /// <summary>
        /// The first dismissal removes the push reminder for good and switches the text to the
        /// notice if there is one. A later dismissal hides the notice and records its id.
        /// </summary>
        public Command DismissTopBarCommand => new Command(() =>
        {
            if (hasPushReminder)
            {
                // Stored so later reloads do not set hasPushReminder again, even while permission
                // stays off.
                Preferences.Set("PushReminder", false);
                hasPushReminder = false;
                if (hasNoticeReminder)
                {
                    TopBarTitle = topBarNoticeText;
                }
            }
            else
            {
                IsTopBarVisible = false;
                hasNoticeReminder = false;
                // Reload compares this stored id with the first notice's id, so the same notice
                // does not come back.
                Preferences.Set("NoticeReminder", NoticeId);
            }
        });

        /// <summary>
        /// Shared by the banner tap and both work-order taps, so a tap on any of them blocks the
        /// others for 500 ms.
        /// </summary>
        DateTime? lastTapTime;

        public Command TapTopBarCommand => new Command(async () =>
        {
            // Example: a tap at 0 ms runs, one at 300 ms is ignored, and one at 600 ms runs again.
            if (lastTapTime.HasValue && lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
            {
                return;
            }

            lastTapTime = DateTime.Now;

            // A deeper stack than recorded in OnAppearing means a page is already open on top, so
            // the tap is ignored.
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }

            if (hasPushReminder)
            {
                // Sends the user to the system settings for this app to grant push permission. The
                // banner then falls back to the notice, or hides.
                AppInfo.ShowSettingsUI();
                if (hasNoticeReminder)
                {
                    TopBarTitle = topBarNoticeText;
                }
                else
                {
                    IsTopBarVisible = false;
                }
            }
            else
            {
                // Opens the notice detail by id; the banner is hidden only after navigation
                // returns, and its id is not recorded as dismissed.
                await Shell.Current.GoToAsync($"{nameof(NotificationDetailPage)}?ItemId={NoticeId}");
                IsTopBarVisible = false;
            }
        });

        /// <summary>
        /// Applies the same 500 ms and stack-depth guards as the banner tap, then hands PageType
        /// and the flag to WorkOrderService.
        /// </summary>
        async Task OpenWorkOrderDetail(WorkOrder workOrder, bool workOrderSelectedFlag)
        {
            if (lastTapTime.HasValue && lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
            {
                // 跳转过快导致的页面重复提交
                return;
            }
            lastTapTime = DateTime.Now;
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }

            await WorkOrderService.OpenWorkOrderDetail(this, PageType, workOrder, workOrderSelectedFlag);
        }

        async void OnItemSelected(WorkOrder item)
        {
            Logger.o.Info("IndexViewModel.OnItemSelected");

            // Offline 模式下不能点击
            if (Utility.GetOffLineOperationModeFlag() == true)
            {
                // Offline operation mode shows a popup and stops before the null check, so every
                // tap there shows the alert.
                await PopupAlert.Display(AppResources.OfflineModeUnaccessableTitle, AppResources.OfflineModeUnaccessableBody, AppResources.Confirm, true);
                return;
            }

            if (item == null)
                return;

            // List taps always pass false for the selected flag, whatever the role branch set.
            await OpenWorkOrderDetail(item, false);
        }

        async void CurrentWorkOrderSelected(String WorkOrderNo)
        {
            Logger.o.Info("IndexViewModel.CurrentWorkOrderSelected");

            // The bound order number is only null-checked; the headline item
            // CurrentWorkOrderItems[0] is what gets opened.
            if (WorkOrderNo == null || CurrentWorkOrderItems == null || (CurrentWorkOrderItems != null && CurrentWorkOrderItems.Count == 0))
                return;
            await OpenWorkOrderDetail(CurrentWorkOrderItems[0], WorkOrderSelectedFlag);
        }

        void VersionUpdate()
        {
            Logger.o.Info("IndexViewModel.VersionUpdate");

            // Re-checks availability itself, so calling it when nothing changed just re-applies
            // the current state.
            if (AuthService.I.IsAppUpdateAvailable)
            {
                // While an update is pending the page is read-only, and the summary is blanked
                // with a dash in place of the total.
                IsEditable = false;
                IsUpdateVisible = true;
                CompletingStr = AppResources.ToBeCompleted + " - ";
                DispatchingCount = 0;
                DeparturingCount = 0;
                ExecutingCount = 0;
                HasWorkOrder = false;
                IsDescriptionVisible = false;

                AppUrl = AuthService.I.AppUpdateUrl;

                // Exactly one platform flag is true, so the view can show the matching update
                // prompt along with AppUrl.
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
            else
            {
                IsEditable = true;
                IsUpdateVisible = false;
                // Once no update is pending, the page is unlocked and a full load starts through
                // the same path as the constructor.
                Initialization = InitializeAsync();
            }
        }
    }
}
