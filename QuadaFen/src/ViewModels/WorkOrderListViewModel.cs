/*
 * Backs one paged work-order list page, whose type string selects its tabs, query and title. Loads
 * go through ExecuteLoadItemsCommand for a full reload or OnLoadNextPageCommand to append; both
 * are guarded by runningSemaphore and both call GetPagedWorkOrderList. That method picks a
 * segment-status query for executable lists or a condition query built from the shared
 * WorkOrderFilterViewModel. Each request asks for 10 items starting at the number already loaded,
 * and updates Count, IsFullyLoaded, IsOffline and Title. Visibility and busy flags combine into
 * IsAutoLoading, and a RefreshList message from a known sender triggers a reload.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Forms;
using QuadaFen.Services;
using QuadaFen.Models;
using QuadaFen.Util;

namespace QuadaFen.ViewModels
{
    public class WorkOrderListViewModel : BaseViewModel
    {
        public Task Initialization { get; private set; }

        public readonly WorkOrderFilterViewModel workOrderFilter;
        /// <summary>
        /// Serializes full reloads and next-page loads; Wait(0) makes an overlapping call return at
        /// once instead of queueing behind the running one.
        /// </summary>
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Lets only one item tap be handled at a time.
        /// </summary>
        private readonly SemaphoreSlim loadingSemaphore = new SemaphoreSlim(1);

        private DateTime? lastTapTime;

        private string orderTakenStatus = "待出发";
        private string executingStatus = "全部";
        private string status = "全部";
        /// <summary>
        /// DateTime(0) marks that the order-taken title count has never been fetched.
        /// </summary>
        private DateTime lastTimeUpdateOrderTakenCount = new DateTime(0);

        private bool isVisible;
        private bool isManualLoading;
        private bool isAutoLoading;
        private int count;
        private bool isFullyLoaded;
        private bool hasValue;
        private bool isLoadingNextPage;
        private bool isLevel2TabsVisible;
        private bool isLevel3TabsVisible;
        private bool isMyApplicationSearchBarVisible;
        private bool isMyWorkOrderList;

        /// <summary>
        /// Set by every load from the result's offline flag.
        /// </summary>
        private bool isOffline;

        public string PageType { get; set; }
        public int CurrentPageLevel { get; set; }

        /// <summary>
        /// The auto-loading indicator shows only while the page is visible, no pull-to-refresh is
        /// running, and either a next page is loading or the model is busy. Example: visible, not
        /// manual and busy gives true; the same state with manual loading gives false. Each input's
        /// setter calls this so the flag follows them.
        /// </summary>
        private void UpdateIsLoadingVisible()
        {
            IsAutoLoading = isVisible && !isManualLoading && (isLoadingNextPage || IsBusy);
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                SetProperty(ref isVisible, value);
                UpdateIsLoadingVisible();
                // Hiding the page ends any manual refresh state.
                if (!IsVisible) IsManualLoading = false;
            }
        }

        public bool IsManualLoading
        {
            get => isManualLoading;
            set
            {
                SetProperty(ref isManualLoading, value);
                UpdateIsLoadingVisible();
            }
        }

        public bool IsAutoLoading
        {
            get => isAutoLoading;
            set
            {
                SetProperty(ref isAutoLoading, value);
            }
        }

        public int Count
        {
            get => count;
            set
            {
                SetProperty(ref count, value);
                // HasValue is derived here and is true only for a positive Count.
                HasValue = count > 0;
                UpdateIsLoadingVisible();
            }
        }

        public bool IsFullyLoaded
        {
            get => isFullyLoaded;
            set
            {
                SetProperty(ref isFullyLoaded, value);
            }
        }

        public bool HasValue
        {
            get => hasValue;
            set
            {
                SetProperty(ref hasValue, value);
            }
        }

        public bool IsLoadingNextPage
        {
            get => isLoadingNextPage;
            set
            {
                SetProperty(ref isLoadingNextPage, value);
                UpdateIsLoadingVisible();
            }
        }

        public bool IsLevel2TabsVisible
        {
            get => isLevel2TabsVisible;
            set
            {
                SetProperty(ref isLevel2TabsVisible, value);
            }
        }

        public bool IsLevel3TabsVisible
        {
            get => isLevel3TabsVisible;
            set
            {
                SetProperty(ref isLevel3TabsVisible, value);
            }
        }

        public bool IsMyApplicationSearchBarVisible
        {
            get => isMyApplicationSearchBarVisible;
            set
            {
                SetProperty(ref isMyApplicationSearchBarVisible, value);
            }
        }

        public string OrderTakenStatus
        {
            get => orderTakenStatus;
            set
            {
                SetProperty(ref orderTakenStatus, value);
            }
        }

        public string ExecutingStatus
        {
            get => executingStatus; set
            {
                SetProperty(ref executingStatus, value);
            }
        }

        /// <summary>
        /// Reading this also stores the result in status. On the executing sub-tab with a specific
        /// executing status, that status wins; otherwise the order-taken status is used. Example:
        /// OrderTakenStatus '执行中' with ExecutingStatus other than '全部' returns ExecutingStatus.
        /// </summary>
        public string OrderTakenTabStatus
        {
            get => status = OrderTakenStatus.Equals("执行中") && !ExecutingStatus.Equals("全部") ? ExecutingStatus : OrderTakenStatus; set
            {
                SetProperty(ref status, value);
            }
        }

        public bool IsMyWorkOrderList
        {
            get => isMyWorkOrderList;
            set
            {
                SetProperty(ref isMyWorkOrderList, value);
            }
        }

        public bool IsOffline
        {
            get => isOffline;
            set { SetProperty(ref isOffline, value); }
        }

        public ObservableCollection<WorkOrder> WorkOrderItems { get; set; }

        public Command<WorkOrder> ItemTapped { get; }

        public Command ReloadItemsCommand { get; }

        public Command LoadNextPageCommand { get; }

        /// <summary>
        /// Runs the first load; it is started from the constructor and stored in Initialization.
        /// </summary>
        protected async Task InitializeAsync()
        {
            Logger.o.Info("WorkOrderListViewModel.InitializeAsync");
            await ExecuteLoadItemsCommand();
        }

        public WorkOrderListViewModel(string pageType, WorkOrderFilterViewModel filter = null)
        {
            IsOffline = false;
            Logger.o.Info("WorkOrderListViewModel(" + pageType + ")");
            // Only these page types set level-2 tab visibility; any other type keeps the default
            // false.
            switch (pageType)
            {
                case "待派工":
                case "已完成":
                case "已退单":
                    IsLevel2TabsVisible = false;
                    break;
                case "已接单":
                    IsLevel2TabsVisible = true;
                    break;
            }
            // '我的报修' hides the tabs, shows its own search bar and leaves IsMyWorkOrderList false,
            // so it loads through the condition query.
            if (pageType == "我的报修")
            {
                IsLevel2TabsVisible = false;
                IsMyApplicationSearchBarVisible = true;
            }
            else
            {
                IsMyWorkOrderList = Utility.IsExcutableWorkOrder(pageType);
                IsMyApplicationSearchBarVisible = false;
            }

            // Without a supplied filter a fresh one is created; it has no departments checked
            // until its own load finishes and the user picks some.
            workOrderFilter = filter ?? new WorkOrderFilterViewModel();

            PageType = pageType;
            Title = Utility.GetWorkOrderPageTypeLabel(PageType);

            IsFullyLoaded = false;
            // Starts in the busy state until the first load's finally block clears it.
            IsBusy = true;
            WorkOrderItems = new ObservableCollection<WorkOrder>();

            ItemTapped = new Command<WorkOrder>(OnItemSelected);
            ReloadItemsCommand = new Command(async () => await OnReloadItemsCommand());
            LoadNextPageCommand = new Command(async () => await OnLoadNextPageCommand());

            // Reloads with a forced order-taken count refresh, but only for messages whose sender
            // string is one of these names; others are ignored. If a load is already running, this
            // reload returns without loading.
            MessagingCenter.Subscribe<string>(this, "RefreshList", async (sender) =>
            {
                if (sender.Equals("WorkOrderDetailViewModel") ||
                    sender.Equals("WorkOrderApplicationViewModel") ||
                    sender.Equals("WorkOrderListViewModel") ||
                    sender.Equals("OfflineNotice") ||
                    sender.Equals("MyWorkOrderPage") ||
                    sender.Equals("ApiHelper"))
                {
                    await ExecuteLoadItemsCommand(true);
                }
            });

            Initialization = InitializeAsync();
        }

        public void OnAppearing()
        {
            // Records the navigation depth at which this list is on top, so OnItemSelected can
            // ignore taps once another page has been pushed.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
            IsVisible = true;
        }

        public void OnDisappearing()
        {
            IsVisible = false;
        }

        private async void OnItemSelected(WorkOrder item)
        {
            Logger.o.Info("WorkOrderListViewModel.OnItemSelected");

            if (item == null)
                return;

            // A tap that arrives while another is being handled is dropped; the finally releases
            // the semaphore on every path, including the early returns below.
            if (!loadingSemaphore.Wait(0))
            {
                return;
            }

            try
            {
                // Same 500 ms debounce as the filter's department command.
                if (lastTapTime != null && lastTapTime.Value.AddMilliseconds(500d) > DateTime.Now)
                    return;

                lastTapTime = DateTime.Now;

                // A deeper stack means a page opened from this list is already showing; opening
                // again would stack a duplicate.
                if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
                    return;

                await WorkOrderService.OpenWorkOrderDetail(this, PageType, item, false);
            }
            finally
            {
                loadingSemaphore.Release();
            }
        }

        public async Task OnReloadItemsCommand()
        {
            await ExecuteLoadItemsCommand(true);
        }

        /// <summary>
        /// Clears the list and counts, then loads the first page. On the executing page it
        /// publishes the count, the loaded list and its first item (as the current work order)
        /// through Utility. When offline the page result is null, so only the counter is published.
        /// Errors are logged and swallowed. The finally resets the loading flags and runs
        /// EnsureLoadingUpdated again so the final state reaches the view.
        /// </summary>
        public async Task ExecuteLoadItemsCommand(bool shouldReloadCount = false)
        {
            Logger.o.Info("WorkOrderListViewModel.ExecuteLoadItemsCommand");
            if (!runningSemaphore.Wait(0))
            {
                return;
            }
            try
            {
                IsBusy = true;
                WorkOrderItems.Clear();
                IsFullyLoaded = false;
                Count = 0;

                await EnsureLoadingUpdated();

                // shouldReloadCount is passed through to force a refresh of the order-taken title
                // count.
                var workOrderList = await GetPagedWorkOrderList(false, shouldReloadCount);
                if ("执行中".Equals(PageType))
                {
                    Utility.SetCurrentExecutingCounter(Count);
                    if (workOrderList != null)
                    {
                        Utility.SetExecutingWorkOrderList(workOrderList);
                        if (workOrderList.Any())
                            Utility.SetCurrentWorkOrder(workOrderList.FirstOrDefault());
                    }
                }
                
            }
            catch (Exception ex)
            {
                Logger.o.Error(ex);
            }
            finally
            {
                IsManualLoading = false;
                IsBusy = false;
                await EnsureLoadingUpdated();
                IsLoadingNextPage = false;
                runningSemaphore.Release();
            }
        }

        /// <summary>
        /// Runs only while fewer items are loaded than Count; for example, 10 loaded of 23 fetches
        /// items starting at offset 10. A Count of 0 or a complete list makes this a no-op.
        /// </summary>
        public async Task OnLoadNextPageCommand()
        {
            Logger.o.Info("WorkOrderListViewModel.OnLoadNextPageCommand");
            if (WorkOrderItems.Count < Count)
            {
                if (!runningSemaphore.Wait(0))
                {
                    return;
                }
                try
                {
                    IsLoadingNextPage = true;
                    await GetPagedWorkOrderList(true);
                }
                catch (Exception ex)
                {
                    Logger.o.Error(ex);
                }
                finally
                {
                    IsBusy = false;
                    await EnsureLoadingUpdated();
                    IsLoadingNextPage = false;
                    runningSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// IsMyWorkOrderList, set in the constructor from the page type, picks the query;
        /// shouldReloadCount affects only the condition query.
        /// </summary>
        private async Task<System.Collections.Generic.IEnumerable<WorkOrder>> GetPagedWorkOrderList(bool isNextPage, bool shouldReloadCount = false)
        {
            if (IsMyWorkOrderList)
                return await LoadMyWorkOrderList(isNextPage);
            else
                return await LoadWorkOrderListPage(isNextPage, shouldReloadCount);
        }

        /// <summary>
        /// The offset is the current item count and the page size is 10, so a first-page load
        /// clears the list to start at 0. Count and the counted title come from the result only
        /// when online and not on '我的报修'; offline keeps the previous Count. Items from an offline
        /// result are still added, but IsOffline is set and null is returned.
        /// </summary>
        private async Task<System.Collections.Generic.IEnumerable<WorkOrder>> LoadMyWorkOrderList(bool isNextPage)
        {
            Logger.o.Info("WorkOrderListViewModel.LoadMyWorkOrderList");
            System.Collections.Generic.IEnumerable<WorkOrder> workOrderItems = null;
            if (!isNextPage)
            {
                WorkOrderItems.Clear();
            }
            var pagedWorkOrderItems = await Utility.GetWorkOrderDataStore().GetSegmentItemsByWorkOrderSegmentStatusAsync(PageType, workOrderFilter?.SearchCriteria, WorkOrderItems.Count, 10);
            if (pagedWorkOrderItems.WorkOrderList != null)
            {
                workOrderItems = pagedWorkOrderItems.WorkOrderList;
                foreach (WorkOrder item in workOrderItems)
                    WorkOrderItems.Add(item);
            }
            if (PageType == "我的报修") Title = Utility.GetWorkOrderPageTypeLabel(PageType);
            else if (!pagedWorkOrderItems.IsOffline)
            {
                Count = pagedWorkOrderItems.Amount;

                Title = Utility.GetWorkOrderPageTypeLabel(PageType) + "\n (" + Count + ")";
            }
            else
            {
                Title = Utility.GetWorkOrderPageTypeLabel(PageType);
            }

            // Fully loaded needs at least one item and no fewer than Count. For example, 23 of 23
            // is true, 20 of 23 is false, and an empty list is always false.
            IsFullyLoaded = WorkOrderItems != null && WorkOrderItems.Count >= 1 && WorkOrderItems.Count >= Count;

            if (pagedWorkOrderItems.IsOffline)
            {
                IsOffline = true;
                return null;
            }
            else
            {
                IsOffline = false;
            }

            return workOrderItems;

        }

        /// <summary>
        /// Builds the query from the filter: Ids of checked departments, and status ids from the
        /// active tab on '已接单' or from the page type otherwise. The user's login name and a fixed
        /// source are sent only for '我的报修'. Fetches 10 items from the current offset.
        /// </summary>
        private async Task<System.Collections.Generic.IEnumerable<WorkOrder>> LoadWorkOrderListPage(bool isNextPage, bool shouldReloadCount)
        {
            Logger.o.Info("WorkOrderListViewModel.LoadWorkOrderListPage");
            var departmentIds = new System.Collections.Generic.List<long>();
            if (workOrderFilter != null)
            {
                foreach (var item in workOrderFilter.ServiceDepartmentList)
                {
                    if (item.IsChecked)
                    {
                        // ReferredObject holds the ServiceDepartment set by the filter's
                        // initialization.
                        departmentIds.Add((item.ReferredObject as ServiceDepartment).Id);
                    }
                }
            }

            int[] statusParameter;
            if (PageType == "已接单")
                statusParameter = Utility.GetWorkOrderStatusIdByName(OrderTakenTabStatus);
            else
                statusParameter = Utility.GetWorkOrderStatusIdByName(PageType);
            if (!isNextPage)
            {
                WorkOrderItems.Clear();
            }
            var pagedWorkOrderItems = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(PageType == "我的报修" ? AuthService.I.UserProfile.UserLoginName : null, departmentIds, "我的报修".Equals(PageType) ? "代理提报" : workOrderFilter?.WorkOrderSource, statusParameter, workOrderFilter?.SiteOrNot, workOrderFilter?.SearchCriteria, WorkOrderItems.Count, 10, false);
            // A null list or a zero Amount resets Count to 0, which also stops next-page loading.
            if (pagedWorkOrderItems.WorkOrderList != null && pagedWorkOrderItems.Amount > 0)
            {
                foreach (WorkOrder item in pagedWorkOrderItems.WorkOrderList)
                {
                    WorkOrderItems.Add(item);
                }
                Count = pagedWorkOrderItems.Amount;
            }
            else
                Count = 0;

            IsFullyLoaded = WorkOrderItems != null && WorkOrderItems.Count >= 1 && WorkOrderItems.Count >= Count;

            // On the first page of '已接单' with a specific tab, the title shows the count for all
            // order-taken statuses, fetched by a one-item query at offset 0. That count is
            // refetched only when a reload is forced, it was never fetched, or it is older than 60
            // seconds; otherwise the title is left as it is. Every other case shows Count.
            if (PageType == "我的报修") Title = Utility.GetWorkOrderPageTypeLabel(PageType);
            else if (!isNextPage && PageType == "已接单" && OrderTakenTabStatus != "全部")
            {
                if (shouldReloadCount
                    || lastTimeUpdateOrderTakenCount.Equals(new DateTime(0))
                    || lastTimeUpdateOrderTakenCount.AddSeconds(60d) < DateTime.Now)
                {
                    statusParameter = Utility.GetWorkOrderStatusIdByName(PageType);
                    var expWO = await Utility.GetWorkOrderDataStore().GetItemsByConditionsAsync(PageType == "我的报修" ? AuthService.I.UserProfile.UserLoginName : null, departmentIds, "我的报修".Equals(PageType) ? "代理提报" : workOrderFilter?.WorkOrderSource, statusParameter, workOrderFilter?.SiteOrNot, workOrderFilter?.SearchCriteria, 0, 1, false);
                    // An offline or missing result shows 0 in the title.
                    if (expWO != null && !expWO.IsOffline)
                        Title = $"{Utility.GetWorkOrderPageTypeLabel(PageType)}\n({expWO.Amount})";
                    else
                        Title = $"{Utility.GetWorkOrderPageTypeLabel(PageType)}\n(0)";

                    lastTimeUpdateOrderTakenCount = DateTime.Now;
                }
            }
            else
                Title = $"{Utility.GetWorkOrderPageTypeLabel(PageType)}" + $"\n ({Count})";

            if (pagedWorkOrderItems.IsOffline)
            {
                IsOffline = true;
                return null;
            }
            else
            {
                IsOffline = false;
            }

            return pagedWorkOrderItems.WorkOrderList;
        }

        /// <summary>
        /// On Android only: after a 100 ms delay it flips IsFullyLoaded and back, ending at its
        /// prior value, so views bound to it see a change. In offline operation mode on the
        /// executing page, it then replaces the list with the single current work order, if one is
        /// set.
        /// </summary>
        private async Task EnsureLoadingUpdated()
        {
            Logger.o.Info("EnsureLoadingUpdated");
            if (Device.RuntimePlatform == Device.Android)
            {
                await Task.Delay(100);
                IsFullyLoaded = !IsFullyLoaded;
                IsFullyLoaded = !IsFullyLoaded;
                if (Utility.GetOffLineOperationModeFlag() && "执行中".Equals(PageType))
                {
                    var executingWorkOrder = Utility.GetCurrentWorkOrder();
                    if (executingWorkOrder != null)
                    {
                        WorkOrderItems.Clear();
                        WorkOrderItems.Add(executingWorkOrder);
                    }
                }
            }
        }
    }
}
