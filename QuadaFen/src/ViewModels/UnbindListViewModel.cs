/*
 * Drives a paged list of unbind requests. Items come from the equipment data store ten at a time,
 * using the number already loaded as the offset, and are appended to an observable collection the
 * page binds to. A one-slot semaphore, taken without waiting, lets only one full load or next-page
 * load run at a time; a request that arrives while another runs is dropped, not queued. Count
 * holds the server's total, which drives HasValue and decides whether more pages remain.
 * Network-state messages switch the empty-list tip between offline and no-data text.
 */
using QuadaFen.Api.Dto;
using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuadaFen.ViewModels
{
    public class UnbindListViewModel : BaseViewModel
    {
        private int currentPageLevel;
        public string PageType { get; set; }
        public ObservableCollection<UnBindRequest> UnbindListItems { get; set; }
        /// <summary>
        /// Taken with Wait(0) by ExecuteLoadItemsCommand and LoadNextPageCommand, and released in
        /// their finally blocks.
        /// </summary>
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        private readonly EquipmentDataStore equipmentDataStore;

        private int count;
        /// <summary>
        /// This is the total reported by the server, not the number of loaded items. Setting it
        /// also updates HasValue, so a total of 0 gives false and any positive total gives true.
        /// </summary>
        public int Count
        {
            get => count;
            set
            {
                SetProperty(ref count, value);
                HasValue = value > 0;
            }
        }

        private bool isFullyLoaded;
        public bool IsFullyLoaded
        {
            get => isFullyLoaded;
            set => SetProperty(ref isFullyLoaded, value);
        }

        private bool hasValue;
        public bool HasValue
        {
            get => hasValue;
            set => SetProperty(ref hasValue, value);
        }

        private bool isLoadingNextPage;
        public bool IsLoadingNextPage
        {
            get => isLoadingNextPage;
            set => SetProperty(ref isLoadingNextPage, value);
        }

        private bool isOffline;
        public bool IsOffline
        {
            get => isOffline;
            set => SetProperty(ref isOffline, value);
        }

        private string listTips = AppResources.EquipmentNoDataTips;
        public string ListTips
        {
            get => listTips;
            set => SetProperty(ref listTips, value);
        }

        private bool isMILAREXUser;
        public bool IsMILAREXUser { 
            // The getter recomputes the flag from the current profile type on every read and
            // stores it, without raising a change notification.
            get => isMILAREXUser = "MILAREX".Equals(AuthService.I.UserProfile.UserType);
            set => SetProperty(ref isMILAREXUser, value);
        }

        private string unbindDepartment;
        public string UnbindDepartment
        {
            get => unbindDepartment;
            set => SetProperty(ref unbindDepartment, value);
        }

        /// <summary>
        /// The task started in the constructor for the first load. Callers can await it to know
        /// when the first page has arrived.
        /// </summary>
        public Task Initialization { get; private set; }

        public UnbindListViewModel()
        {
            Logger.o.Info("UnbindListViewModel()");

            UnbindListItems = new ObservableCollection<UnBindRequest>();

            equipmentDataStore = Utility.GetEquipmentDataStore();

            // Create the Initialization task and store it in the property
            Initialization = InitializeAsync();

            // When the network state is changed, refresh the tips of the list page.
            MessagingCenter.Subscribe<string>(this, "NetworkStateChanged", (app) =>
            {
                this.RefreshListTips();
            });
        }

        protected async Task InitializeAsync()
        {
            Logger.o.Info("UnbindListViewModel.InitializeAsync()");

            await ExecuteLoadItemsCommand();
        }
        public void OnAppearing()
        {
            // Records the navigation stack depth while this page is showing.
            this.currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        public void OnDisAppearing()
        {
        }

        /// <summary>
        /// Clears the list and loads the first page. If another load holds the semaphore, the call
        /// returns at once and leaves the list untouched. Errors are logged and swallowed, and the
        /// busy flags are reset either way.
        /// </summary>
        public async Task ExecuteLoadItemsCommand(bool isReload = false)
        {
            Logger.o.Info("UnbindListViewModel.ExecuteLoadItemsCommand");

            if (!runningSemaphore.Wait(0))
            {
                return;
            }
            IsBusy = true;
            IsFullyLoaded = false;

            try
            {
                this.UnbindListItems.Clear();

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
        /// Each read builds a new Command that runs a full reload.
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
                    Logger.o.Info("UnbindListViewModel.LoadNextPageCommand");

                    // Asks for more only while fewer items are loaded than the server total. With
                    // 20 of 25 loaded it fetches once more; with 25 of 25 it does nothing.
                    if (this.UnbindListItems.Count < Count)
                    {
                        if (!runningSemaphore.Wait(0))
                        {
                            return;
                        }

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
                            IsBusy = false;
                            IsLoadingNextPage = false;
                            runningSemaphore.Release();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Fetches up to 10 items starting at the current item count and appends them. A result
        /// with null data or a zero amount sets Count to 0, and on a first-page call the list stays
        /// empty.
        /// </summary>
        private async Task GetPagedList(bool isNextPage, bool isReload = false)
        {
            Logger.o.Info("UnbindListViewModel.GetPagedList");

            if (!isNextPage)
            {
                this.UnbindListItems.Clear();
            }

            var rawResult = await equipmentDataStore.GetUnBindListByParameters(10, UnbindListItems.Count, UnbindDepartment);

            if (rawResult.Data != null && rawResult.Amount > 0)
            {
                foreach (var workOrder in rawResult.Data)
                {
                    this.UnbindListItems.Add(workOrder);
                }

                Count = rawResult.Amount;
            }
            else
            {
                Count = 0;
            }

            // True only when at least one item is loaded and none remain. With 25 of 25 loaded it
            // is true, with 20 of 25 it is false, and an empty list never counts as fully loaded.
            IsFullyLoaded = UnbindListItems != null && UnbindListItems.Count >= 1 && !(UnbindListItems.Count < Count);
        }

        /// <summary>
        /// refresh the tips of list page
        /// </summary>
        public void RefreshListTips()
        {
            // Reads the offline flag at call time. The constructor's NetworkStateChanged
            // subscription calls this method, so the tip follows connectivity changes.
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
}
