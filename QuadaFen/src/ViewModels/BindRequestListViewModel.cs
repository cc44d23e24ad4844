/*
 * Drives a paged list of bind requests for one page type. Each page of 10 is requested from the
 * equipment data store, with the offset set to the number of items already shown and the applicant
 * and serial-number filter taken from the shared filter view model. A full load clears the list
 * first, while the next-page command appends. Both share runningSemaphore, so only one fetch runs
 * at a time and extra requests are dropped. MessagingCenter messages trigger a full reload after a
 * detail page submits, and switch the empty-list tip between the offline and no-data text.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

using QuadaFen.Api.Dto;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;

namespace QuadaFen.ViewModels
{
    public class BindRequestListViewModel : BaseViewModel
    {
        int currentPageLevel;
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);
        private readonly EquipmentDataStore equipmentDataStore;
        private readonly BindRequestFilterViewModel bindRequestFilterViewModel;

        public string PageType { get; set; }

        public ObservableCollection<BindRequest> BindRequestListItems { get; set; }

        long id;
        public long Id
        {
            get => id;
            set
            {
                SetProperty(ref id, value);
                // The load starts without being awaited on every assignment, and its result is not
                // used here.
                LoadItemById(value);
            }
        }

        int count;
        public int Count
        {
            get => count;
            set
            {
                SetProperty(ref count, value);
                // HasValue tracks whether the server reported any matching requests; for example,
                // a Count of 0 sets it to false.
                HasValue = value > 0;
            }
        }

        bool isFullyLoaded;
        public bool IsFullyLoaded
        {
            get => isFullyLoaded;
            set => SetProperty(ref isFullyLoaded, value);
        }

        bool hasValue;
        public bool HasValue
        {
            get => hasValue;
            set => SetProperty(ref hasValue, value);
        }

        bool isLoadingNextPage;
        public bool IsLoadingNextPage
        {
            get => isLoadingNextPage;
            set => SetProperty(ref isLoadingNextPage, value);
        }

        bool isOffline;
        public bool IsOffline
        {
            get => isOffline;
            set => SetProperty(ref isOffline, value);
        }

        string listTips = AppResources.EquipmentNoDataTips;
        public string ListTips
        {
            get => listTips;
            set => SetProperty(ref listTips, value);
        }

        public BindRequestListViewModel(string pageType, BindRequestFilterViewModel filterVM)
        {
            Logger.o.Info("BindRequestListViewModel");

            this.PageType = pageType;
            Title = Utility.GetBindrequestPageType(PageType);
            this.bindRequestFilterViewModel = filterVM;

            BindRequestListItems = new ObservableCollection<BindRequest>();
            equipmentDataStore = Utility.GetEquipmentDataStore();

            Initialization = InitializeAsync();

            // Both subscriptions use this instance as the subscriber. The string sender is
            // compared, so only a message sent with "BindRequestListViewModel" as its payload
            // reloads the list.
            MessagingCenter.Subscribe<string>(this, "RefreshList", async (sender) =>
            {
                if (sender.Equals("BindRequestListViewModel"))
                {
                    await this.ExecuteLoadItemsCommand();
                }
            });

            MessagingCenter.Subscribe<string>(this, "NetworkStateChanged", (app) =>
            {
                RefreshListTips();
            });
        }

        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {
            Logger.o.Info("BindRequestListViewModel.InitializeAsync");
            await ExecuteLoadItemsCommand();
        }

        public async Task ExecuteLoadItemsCommand(bool isReload = false)
        {
            Logger.o.Info("BindRequestListViewModel.ExecuteLoadItemsCommand");

            // Wait(0) drops the request if a full load or a next-page fetch is already running.
            if (!runningSemaphore.Wait(0)) return;

            IsBusy = true;
            IsFullyLoaded = false;

            try
            {
                // The list is cleared here and again in GetPagedList, so the first page is always
                // requested with offset 0.
                BindRequestListItems.Clear();
                await GetPagedList(false, isReload);
            }
            catch (Exception ex)
            {
                Logger.o.Error(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoadingNextPage = false;
                runningSemaphore.Release();
            }
        }

        public Command ReloadItemsCommand
        {
            get
            {
                // A new Command is created on each read; it runs a full load with isReload set to
                // true.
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
                    Logger.o.Info("BindRequestListViewModel.LoadNextPageCommand");
                    // Fetches only when fewer items are shown than the server total; for example,
                    // 20 shown out of 25 requests the next page at offset 20.
                    if (BindRequestListItems.Count < Count)
                    {
                        if (!runningSemaphore.Wait(0)) return;

                        IsLoadingNextPage = true;

                        try
                        {
                            await GetPagedList(true,false);
                        }
                        catch (Exception ex)
                        {
                            Logger.o.Error(ex);
                        }
                        finally
                        {
                            // Both flags are reset and the semaphore released even if the fetch
                            // throws, so a later scroll can try again.
                            IsBusy = false;
                            IsLoadingNextPage = false;
                            runningSemaphore.Release();
                        }
                    }
                });
            }
        }

        private async Task GetPagedList(bool isNextPage,bool isReload=false)
        {
            Logger.o.Info("BindRequestListViewModel.GetPagedList");
            this.IsOffline = false;
            if (!isNextPage)
            {
                BindRequestListItems.Clear();
            }

            // The page size is 10 and the offset is the current item count. For a total of 25,
            // successive calls ask for offsets 0, 10 and 20, and fetching stops once 25 items are
            // shown.
            var listDto = await equipmentDataStore.GetBindListByParameters(10, BindRequestListItems.Count, this.bindRequestFilterViewModel.Applicant, this.bindRequestFilterViewModel.SerialNumber, this.PageType);

            // A null or empty page sets Count to 0, which also clears HasValue.
            if (listDto.Data != null && listDto.Amount > 0)
            {

                foreach (BindRequest dto in listDto.Data)
                {
                    BindRequestListItems.Add(dto);
                }

                this.Count = listDto.Amount;
            }
            else
            {
                this.Count = 0;
            }

            // The list is fully loaded when it has at least one item and no fewer items than
            // Count: 25 of 25 is true, while 20 of 25 or 0 of 0 is false.
            IsFullyLoaded = BindRequestListItems?.Count >= 1 && !(BindRequestListItems.Count < this.Count);

            // The title shows the page-type label followed by the server total, such as "(25)".
            Title = Utility.GetBindrequestPageType(PageType) + $" ({Count})";
        }
        public Command<BindRequest> ItemTapped
        {
            get
            {
                return new Command<BindRequest>(
                    async (BindRequest item) =>
                    {
                        Logger.o.Info("BindRequestListViewModel.ItemTapped");
                        if (item == null)
                        {
                            return;
                        }

                        // A deeper stack than the depth recorded in OnAppearing means a page is
                        // already pushed above this list, so further taps are ignored until the
                        // user returns.
                        if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
                        {
                            return;
                        }

                        // Only the request id is passed to the detail page.
                        await Shell.Current.Navigation.PushAsync(new BindRequestDetailPage(item.Id));
                    });
            }
        }

        public async void LoadItemById(long id)
        {
            Logger.o.Info("BindRequestListViewModel.LoadItemById");

            try
            {
                // Fetches the request by id and discards the result; any exception is swallowed.
                await Utility.GetEquipmentDataStore().GetBindRequestByBoundId(id);
            }
            catch (Exception)
            {
            }
        }

        public void OnAppearing()
        {
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        public void OnDisAppearing()
        {

        }

        public void RefreshListTips()
        {
            // The offline flag chooses the tip shown for an empty list: the no-network text when
            // offline, otherwise the no-data text.
            if (Utility.GetIsOfflineFlag())
            {
                this.IsOffline = true;
                this.ListTips = AppResources.EquipmentNoNetworkTips;
            }
            else
            {
                this.IsOffline = false;
                this.ListTips = AppResources.EquipmentNoDataTips;
            }
        }
    }
}
