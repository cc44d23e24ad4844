/*
 * Two Xamarin.Forms view models. EquipmentListViewModel loads equipment from the data store in
 * pages of ten, filtered by the criteria in a shared filter view model. It turns each record into
 * a list row and tracks the total, online and offline counts, while a one-slot semaphore keeps a
 * full reload and a next-page load from running at the same time. Its tap commands either fold and
 * unfold a row or push a detail, e-book or service-manual page, but only when the navigation stack
 * is no deeper than the depth recorded in OnAppearing. FeedbackViewModel fetches feedback modules
 * through the API helper, copies them into Modules and sets one availability flag for each
 * DisplayIndex it recognises.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using System.Threading;
using System.Threading.Tasks;
using QuadaFen.Models;  
using System.Runtime.CompilerServices;
using QuadaFen.Util;
using QuadaFen.Views;
using QuadaFen.Services;
using QuadaFen.Resources;
using Rg.Plugins.Popup.Services;
using System.Linq;

namespace QuadaFen.ViewModels
{
    /// <summary>
    /// Backs a paged, filterable equipment list whose rows can be folded open and whose taps
    /// navigate to per-machine pages.
    /// </summary>
    public class EquipmentListViewModel : BaseViewModel
    {
        /// <summary>
        /// Navigation stack depth recorded by OnAppearing. The tap commands refuse to push a page
        /// while the stack is deeper than this, so a second tap made while a pushed page is showing
        /// does nothing. Until OnAppearing runs, the value stays 0.
        /// </summary>
        private int currentPageLevel;
        private readonly EquipmentDataStore DataStore;
        /// <summary>
        /// Supplies every query parameter for GetPagedList. The values are read at each call, so
        /// filter changes take effect on the next load rather than immediately.
        /// </summary>
        private readonly EquipmentFilterViewModel equipmentFilterViewModel;
        /// <summary>
        /// Passed to the data store as the last query argument and also used to derive Title.
        /// </summary>
        public string PageType { get; set; }
        public ObservableCollection<EquipmentList> EquipmentListItems { get; set; }

        private string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set
            {
                SetProperty(ref serialNumber, value);
                // Every assignment also starts a lookup through LoadItemBySerialNumber. Because
                // that method is async void, the setter returns without waiting for the lookup to
                // finish.
                LoadItemBySerialNumber(value);
            }
        }

        private int count;
        public int Count
        {
            get { return count; }
            set
            {
                SetProperty(ref count, value);
                // HasValue is derived here, so it becomes true exactly when the total from the
                // last load is positive.
                HasValue = value > 0 ? true : false;
            }
        }

        private int offlineCount;
        public int OfflineCount
        {
            get { return offlineCount; }
            set
            {
                SetProperty(ref offlineCount, value);
                OnPropertyChanged(nameof(OfflineCount));
            }
        }

        private int onlineCount;
        public int OnlineCount
        {
            get { return onlineCount; }
            set
            {
                SetProperty(ref onlineCount, value);
                OnPropertyChanged(nameof(OnlineCount));
            }
        }

        private bool isFullyLoaded;
        public bool IsFullyLoaded
        {
            get { return isFullyLoaded; }
            set { SetProperty(ref isFullyLoaded, value); }
        }

        private bool hasValue;
        public bool HasValue
        {
            get { return hasValue; }
            set { SetProperty(ref hasValue, value); }
        }

        private bool isLoadingNextPage;
        public bool IsLoadingNextPage
        {
            get { return isLoadingNextPage; }
            set { SetProperty(ref isLoadingNextPage, value); }
        }

        /// <summary>
        /// Only one slot exists. Callers use Wait(0), which returns false at once if the slot is
        /// held, so an overlapping load request is dropped rather than queued.
        /// </summary>
        readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        private bool isOffline;
        private string equipmentStatus = "全部";
        private string status = "";

        /// <summary>
        /// Starts as the no-data tip. RefreshListTips later switches between this and the
        /// no-network tip.
        /// </summary>
        private string listTips = AppResources.EquipmentNoDataTips;

        public bool IsOffline
        {
            get { return isOffline; }
            set
            {
                SetProperty(ref isOffline, value);
            }
        }

        public string EquipmentStatus
        {
            get { return equipmentStatus; }
            set
            {
                SetProperty(ref equipmentStatus, value);
            }
        }

        public string Status
        {
            get { return status; }
            set
            {
                SetProperty(ref status, value);
            }
        }

        public string ListTips
        {
            get { return listTips; }
            set
            {
                SetProperty(ref listTips, value);
            }
        }

        public EquipmentListViewModel(string pageType, EquipmentFilterViewModel filterVM)
        {
            Logger.o.Info("EquipmentListViewModel()");
            PageType = pageType;
            // At first Title holds only the page-type label; GetPagedList later appends the count
            // on a new line.
            Title = Utility.GetEquipmentPageType(PageType);
            equipmentFilterViewModel = filterVM;
            EquipmentListItems = new ObservableCollection<EquipmentList>();
            DataStore = Utility.GetEquipmentDataStore();
            // The first load starts here without being awaited, and its task is kept so callers
            // can await Initialization. Load errors are logged inside ExecuteLoadItemsCommand, so
            // they do not fault this task.
            Initialization = InitializeAsync();

            // Each NetworkStateChanged message with a string sender re-selects the tip text. The
            // payload itself is ignored; the offline flag is read again instead.
            MessagingCenter.Subscribe<string>(this, "NetworkStateChanged", (app) =>
            {
                RefreshListTips();
            });
        }

        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {
            Logger.o.Info("EquipmentListViewModel()");
            await ExecuteLoadItemsCommand();
        }

        public void OnAppearing()
        {
            // Captures the depth of the stack while this page is on top; ItemTapped and the other
            // navigation commands compare against it.
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        public void OnDisAppearing()
        {
        }

        /// <summary>
        /// Performs a full load from the first row. The isReload argument is forwarded to
        /// GetPagedList, but that method does not read it.
        /// </summary>
        public async Task ExecuteLoadItemsCommand(bool isReload = false)
        {
            Logger.o.Info("EquipmentListViewModel.ExecuteLoadItemsCommand");
            // If a page load or another reload holds the semaphore, this returns immediately and
            // the request is lost.
            if (!runningSemaphore.Wait(0))
                return;

            IsBusy = true;
            // The list is marked incomplete while loading. GetPagedList sets the final value from
            // the rows actually received.
            IsFullyLoaded = false;

            try
            {
                // The list is cleared here and again inside GetPagedList, because isNextPage is
                // false on this path.
                EquipmentListItems.Clear();
                await GetPagedList(false, isReload);
            }
            catch (Exception e)
            {
                Logger.o.Error(e);
            }
            finally
            {
                IsBusy = false;
                IsLoadingNextPage = false;
                runningSemaphore.Release();
            }
        }

        /// <summary>
        /// The getter builds a new Command on each read, so every binding that reads it gets its
        /// own instance running the same reload.
        /// </summary>
        public Command ReloadItemsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ExecuteLoadItemsCommand(true);
                });
            }
        }

        public Command LoadNextPageCommand
        {
            get
            {
                return new Command(async () =>
                {
                    Logger.o.Info("EquipmentListViewModel.LoadNextPageCommand");
                    // Stops once the list holds the reported total. For example, with Count 23 and
                    // pages of 10, 10 and 3 loaded, 23 >= 23 returns. Before the first load, Count
                    // and the list are both 0, so this also returns.
                    if (EquipmentListItems.Count >= Count)
                        return;

                    // Drops the request while a reload or another page load is running.
                    if (!runningSemaphore.Wait(0))
                        return;

                    IsLoadingNextPage = true;

                    try
                    {
                        await GetPagedList(true);
                    }
                    catch (Exception e)
                    {
                        Logger.o.Error(e);
                    }
                    finally
                    {
                        // IsBusy is reset here even though this command does not set it. This also
                        // ends any busy state left showing by the view.
                        IsBusy = false;
                        IsLoadingNextPage = false;
                        runningSemaphore.Release();
                    }
                });
            }
        }

        /// <summary>
        /// Fetches one page and maps it into rows. The call passes 10 and the current row count. On
        /// a first page the list was just cleared, so the count is 0; on a next page it equals the
        /// rows already shown, so each call moves forward by the number of rows loaded.
        /// </summary>
        private async Task GetPagedList(bool isNextPage, bool isReload = false)
        {
            Logger.o.Info("EquipmentListViewModel.GetPagedList");
            // A first-page load discards existing rows so the offset sent below starts at 0.
            if(!isNextPage)
            {
                EquipmentListItems.Clear();
            }

            var uncategorized = await DataStore.GetEquipmentsByParameters(10,
                EquipmentListItems.Count,
                equipmentFilterViewModel.SearchCriteria,
                equipmentFilterViewModel.MachineModelId,
                equipmentFilterViewModel.MachineType,
                equipmentFilterViewModel.UserId,
                equipmentFilterViewModel.Status,
                equipmentFilterViewModel.TotalHoursMin,
                equipmentFilterViewModel.TotalHoursMax,
                equipmentFilterViewModel.LocationCode,
                equipmentFilterViewModel.EquipmentBoundStatus,
                PageType
                );

            
            // When Data is null or Amount is 0, all counts are reset to 0. Rows already in the
            // list are kept, which matters for a next-page call that comes back empty.
            if (uncategorized.Data != null
            && uncategorized.Amount > 0)
            {
                // i counts rows within this batch. Only the very first row of a first page starts
                // unfolded, so the rows appended by later pages stay folded.
                int i = 0;
                foreach (var equipment in uncategorized.Data)
                {
                    var listItem = new EquipmentList();
                    listItem.IsUnfold = (i == 0 && !isNextPage) ? true : false;
                    listItem.IsNewbound = equipment.IsNewbound;
                    listItem.SerialNumber = equipment.SerialNumber;                    
                    listItem.EquipmentModel = equipment.EquipmentModel;
                    listItem.NameNote = equipment.NameNote;
                    listItem.EquipmentType = equipment.EquipmentType;
                    listItem.BoundStatus = equipment.BoundStatus;
                    listItem.Status = equipment.Status;                    
                    listItem.Customer = equipment.Customer;
                    // A missing TotalHours shows as "-". Otherwise the F format gives two decimals
                    // in the current culture, for example 1234.5 becomes "1234.50".
                    listItem.TotalHours = equipment.TotalHours == null ? "-" : String.Format("{0:F}", equipment.TotalHours);
                    listItem.Location = equipment.Location;
                    listItem.LocationTime = equipment.LocationTime;
                    // The role checks run once per row at load time, so a role change shows only
                    // after the next load.
                    listItem.HasEBookViewRole = Utility.HasEBookViewRole();
                    listItem.HasServiceManualViewRole = Utility.HasServiceManualViewRole();
                    EquipmentListItems.Add(listItem);
                    i++;
                }

                // Count takes Amount, the server's total across all pages, not the size of this
                // batch. LoadNextPageCommand relies on this to know when to stop.
                Count = uncategorized.Amount;
                OnlineCount = uncategorized.Online;
                OfflineCount = uncategorized.Offline;

            }
            else {
                Count = 0;
                OnlineCount = 0;
                OfflineCount = 0;
            }           

            // The list counts as fully loaded only when it has at least one row and has reached
            // Count. For example, 20 of 23 rows gives false, 23 of 23 gives true, and an empty
            // result gives false.
            IsFullyLoaded = EquipmentListItems != null && EquipmentListItems.Count >= 1 && !(EquipmentListItems.Count < Count);
            // For example, a total of 23 produces the page-type label followed by a line reading "
            // (23)".
            Title = Utility.GetEquipmentPageType(PageType) + "\n" + string.Format(" ({0})", Count);
        }

        /// <summary>
        /// Toggles whether a row is shown unfolded.
        /// </summary>
        public Command<EquipmentList> HeadlineTapped
        {
            get
            {
                return new Command<EquipmentList>(item =>
                {
                    Logger.o.Info("EquipmentListViewModel.HeadlineTapped");
                    if (item == null)
                        return;

                    // Removing the row and inserting it again at the same index makes the
                    // ObservableCollection raise change events for that position, so the list view
                    // redraws the row with its new IsUnfold value.
                    var index = EquipmentListItems.IndexOf(item);
                    EquipmentListItems.RemoveAt(index);
                    item.IsUnfold = !item.IsUnfold;
                    EquipmentListItems.Insert(index, item);

                });
            }
        }

        public Command<EquipmentList> ItemTapped
        {
            get
            {
                return new Command<EquipmentList>(async item =>
                {
                    Logger.o.Info("EquipmentListViewModel.ItemTapped");
                    if (item == null)
                        return;

                    // A page already pushed on top blocks further pushes, so rapid repeated taps
                    // open only one detail page.
                    if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
                        return;


                    // This will push the EquipmentDetailTabbedPage onto the navigation stack
                    await Shell.Current.Navigation.PushAsync(
                        new EquipmentDetailTabbedPage(item.SerialNumber));

                }); ;
            }
        }
        
        /// <summary>
        /// Opens the e-book results for the tapped row, passing its model and serial number, or
        /// empty strings when either is missing.
        /// </summary>
        public Command<EquipmentList> ItemEBookTapped
        {
            get
            {
                return new Command<EquipmentList>(async item =>
                {
                    Logger.o.Info("EquipmentListViewModel.ItemEBookTapped" + item?.ToString());
                    if (item == null)
                    {

                        return;
                    }
                    Logger.o.Info("EquipmentListViewModel.ItemEBookTapped.Item not null");
                    Logger.o.Info(Shell.Current.Navigation.NavigationStack.Count);
                    Logger.o.Info(currentPageLevel);                    
                    // Applies the same stack-depth guard as ItemTapped.
                    if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
                        return;

                    Logger.o.Info(currentPageLevel);

                    var machineModelName = "";
                    if (!string.IsNullOrEmpty(item.EquipmentModel))
                    {
                        machineModelName = item.EquipmentModel;
                        Logger.o.Info("EquipmentListViewModel.ItemEBookTapped.EquipmentModel:", machineModelName);
                    }
                    var equipmentSerialNo = "";
                    if (!string.IsNullOrEmpty(item.SerialNumber))
                    {
                        equipmentSerialNo = item.SerialNumber;
                        Logger.o.Info("EquipmentListViewModel.ItemEBookTapped.SerialNumber:", item.SerialNumber);
                    }

                    Logger.o.Info(machineModelName);

                    // This logs the view model's own SerialNumber property, not the tapped row's
                    // serial number.
                    Logger.o.Info(SerialNumber);

                    // This will push the MachineEBookQueryResultPage onto the navigation stack
                    await Shell.Current.Navigation.PushAsync(
                        new MachineEBookQueryResultPage(machineModelName, equipmentSerialNo));

                }); ;
            }
        }

        /// <summary>
        /// Opens the service-manual query for the tapped row under the same stack-depth guard.
        /// </summary>
        public Command<EquipmentList> ItemServiceManualTapped
        {
            get
            {
                return new Command<EquipmentList>(async item =>
                {
                    Logger.o.Info("EquipmentListViewModel.ItemServiceManualTapped");
                    if (item == null)
                        return;

                    if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
                        return;

                    var machineModelName = "";
                    if (!string.IsNullOrEmpty(item.EquipmentModel))
                    {
                        if (!string.IsNullOrEmpty(item.SerialNumber))
                        {
                            // The model name is joined to the first three characters of the serial
                            // number, for example model "X1" with serial "ABC123" gives "X1-ABC".
                            // Without a model the name stays empty, even when a serial number
                            // exists.
                            machineModelName = item.EquipmentModel + "-" + item.SerialNumber.Substring(0, 3);
                        }
                        else
                        {
                            machineModelName = item.EquipmentModel;
                        }
                    }
                    var serialNo = "";
                    if (!string.IsNullOrEmpty(item.SerialNumber))
                    {
                        serialNo = item.SerialNumber;
                    }


                    // This will push the ServiceManualQueryPage onto the navigation stack
                    await Shell.Current.Navigation.PushAsync(
                        new ServiceManualQueryPage(machineModelName, serialNo));

                }); ;
            }
        }

        /// <summary>
        /// Called from the SerialNumber setter. Exceptions from the lookup are caught here, which
        /// matters because an async void method has no task to carry them back to a caller.
        /// </summary>
        public async void LoadItemBySerialNumber(string SerialNumber)
        {
            Logger.o.Info("EquipmentListViewModel.LoadItemId");
            try
            {
                await Utility.GetEquipmentDataStore().GetEquipmentBySerialNumber(SerialNumber);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Chooses IsOffline and the empty-list tip from the app-wide offline flag. It runs
        /// whenever a NetworkStateChanged message arrives.
        /// </summary>
        public void RefreshListTips()
        {
            if (Utility.GetIsOfflineFlag())
            {
                IsOffline = true;
                ListTips = AppResources.EquipmentNoNetworkTips;
            }
            else
            {
                IsOffline = false;
                ListTips = AppResources.EquipmentNoDataTips;
            }
        }
    }

    /// <summary>
    /// Exposes which feedback modules are available, both as a list and as one flag per module
    /// index, for binding by the feedback page.
    /// </summary>
    public class FeedbackViewModel : BaseViewModel
    {
        private bool hasModules;
        private string eBookUrl;
        private bool hasEBook;
        private string operationManualUrl;
        private bool hasOperationManual;
        private string serviceManualUrl;
        private bool hasServiceManual;
        private string afterSalesServiceUrl;
        private bool hasAfterSalesService;
        private string equipmentUrl;
        private bool hasEquipment;
        private string regularMaintenanceUrl;
        private bool hasRegularMaintenance;
        private string warrantyCardUrl;
        private bool hasWarrantyCard;
        private string warrantyPartsUrl;
        private bool hasWarrantyParts;
        private string serviceReportUrl;
        private bool hasServiceReport;

        public ObservableCollection<Module> Modules { get; set; }
        public bool HasModules
        {
            get { return hasModules; }
            set { SetProperty(ref hasModules, value); }
        }
        public string EBookUrl
        {
            get { return eBookUrl; }
            set { SetProperty(ref eBookUrl, value); }
        }
        public bool HasEBook
        {
            get { return hasEBook; }
            set { SetProperty(ref hasEBook, value); }
        }
        public string OperationManualUrl
        {
            get { return operationManualUrl; }
            set { SetProperty(ref operationManualUrl, value); }
        }
        public bool HasOperationManual
        {
            get { return hasOperationManual; }
            set { SetProperty(ref hasOperationManual, value); }
        }
        public string ServiceManualUrl
        {
            get { return serviceManualUrl; }
            set { SetProperty(ref serviceManualUrl, value); }
        }
        public bool HasServiceManual
        {
            get { return hasServiceManual; }
            set { SetProperty(ref hasServiceManual, value); }
        }
        public string AfterSalesServiceUrl
        {
            get { return afterSalesServiceUrl; }
            set { SetProperty(ref afterSalesServiceUrl, value); }
        }
        public bool HasAfterSalesService
        {
            get { return hasAfterSalesService; }
            set { SetProperty(ref hasAfterSalesService, value); }
        }
        public string EquipmentUrl
        {
            get { return equipmentUrl; }
            set { SetProperty(ref equipmentUrl, value); }
        }
        public bool HasEquipment
        {
            get { return hasEquipment; }
            set { SetProperty(ref hasEquipment, value); }
        }
        public string RegularMaintenanceUrl
        {
            get { return regularMaintenanceUrl; }
            set { SetProperty(ref regularMaintenanceUrl, value); }
        }
        public bool HasRegularMaintenance
        {
            get { return hasRegularMaintenance; }
            set { SetProperty(ref hasRegularMaintenance, value); }
        }
        public string WarrantyCardUrl
        {
            get { return warrantyCardUrl; }
            set { SetProperty(ref warrantyCardUrl, value); }
        }
        public bool HasWarrantyCard
        {
            get { return hasWarrantyCard; }
            set { SetProperty(ref hasWarrantyCard, value); }
        }
        public string WarrantyPartsUrl
        {
            get { return warrantyPartsUrl; }
            set { SetProperty(ref warrantyPartsUrl, value); }
        }
        public bool HasWarrantyParts
        {
            get { return hasWarrantyParts; }
            set { SetProperty(ref hasWarrantyParts, value); }
        }
        public string ServiceReportUrl
        {
            get { return serviceReportUrl; }
            set { SetProperty(ref serviceReportUrl, value); }
        }
        public bool HasServiceReport
        {
            get { return hasServiceReport; }
            set { SetProperty(ref hasServiceReport, value); }
        }


        public FeedbackViewModel()
        {
            Logger.o.Info("FeedbackViewModel()");
            Modules = new ObservableCollection<Module>();
            // As in the equipment list, loading starts without being awaited and its task is kept
            // in Initialization.
            Initialization = InitializeAsync();
        }

        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {
            Logger.o.Info("FeedbackViewModel.InitializeAsync");
            await LoadFeedbackModules();
        }

        /// <summary>
        /// Modules is not cleared before entries are added, so this expects to run once per
        /// instance, as the constructor does.
        /// </summary>
        public async Task LoadFeedbackModules()
        {
            Logger.o.Info("FeedbackViewModel.LoadFeedbackModules");

            IsBusy = true;
            
            try
            {
                var feedbackModel = await Api.ApiHelper.GetFeedbackModules();

                // A null response returns early and leaves every flag false. IsBusy is still reset
                // by the finally block.
                if (feedbackModel == null)
                {
                    return;
                }

                if (feedbackModel.Model != null
                    && feedbackModel.Model.Count > 0
                    )
                {
                    foreach (var m in feedbackModel.Model)
                    {
                        var module = new Module();
                        module.DisplayName = m.DisplayName;
                        module.ModelnameCN = m.Modelname_CN;
                        module.ModelnameEN = m.Modelname_EN;
                        module.FunctionCode = m.FunctionCode;
                        module.DisplayIndex = m.DisplayIndex;
                        module.ImageId = m.ImageId;
                        Modules.Add(module);
                    }
                }
                // HasModules comes directly from the response and is set independently of whether
                // the Model list had entries.
                HasModules = feedbackModel.HasModules;

                // Each flag is true when any loaded module carries the matching DisplayIndex.
                // Index 6 is not checked by any flag here.
                HasEBook = Modules.Any(a => a.DisplayIndex == 1);
                HasOperationManual = Modules.Any(a => a.DisplayIndex == 2);
                HasServiceManual = Modules.Any(a => a.DisplayIndex == 3);
                HasAfterSalesService = Modules.Any(a => a.DisplayIndex == 4);
                HasEquipment = Modules.Any(a => a.DisplayIndex == 5);
                HasRegularMaintenance = Modules.Any(a => a.DisplayIndex == 7);
                HasWarrantyCard = Modules.Any(a => a.DisplayIndex == 8);
                HasWarrantyParts = Modules.Any(a => a.DisplayIndex == 9);
                HasServiceReport = Modules.Any(a => a.DisplayIndex == 10);
            }
            catch (Exception e)
            {
                // Errors are only logged. Modules added before the failure stay in the list, and
                // flags not yet assigned keep their previous values.
                Logger.o.Error(e);
            }                        
            finally
            {
                IsBusy = false;
            }

        }
    }
}
