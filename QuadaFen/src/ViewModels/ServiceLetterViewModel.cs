/*
 * Drives a paged list of service letters: the constructor starts a first load, ReloadItemsCommand
 * clears the list and reloads from the start, and LoadNextPageCommand appends the next page while
 * Items holds fewer than Count. Both load paths check connectivity first and then share one
 * single-slot semaphore taken with Wait(0), so a load requested while another is running is
 * dropped rather than queued. LoadNoticeListPage does the fetch and sets Count, HasValue and
 * IsFullyLoaded. IsAutoLoading is recomputed from the visibility, manual-refresh, next-page and
 * busy flags whenever one of their setters runs. OnAppearing records the navigation depth that
 * OnItemSelected uses to decide whether a tap may push the detail page.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using QuadaFen.Services;
using QuadaFen.Resources;
using QuadaFen.Models;
using QuadaFen.Util;
using QuadaFen.Views;

using Xamarin.Essentials;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;

namespace QuadaFen.ViewModels
{
    public class ServiceLetterViewModel : BaseViewModel
    {
        private ServiceLetterItem _selectedItem;

        private bool isVisible = false;  
        private bool isManualLoading = false;
        private bool isAutoLoading = false;
        private int count = 0;
        private bool isFullyLoaded = false;
        private bool isLoadingNextPage = false;
        private bool isOffline = false;
        /// <summary>
        /// Navigation stack depth captured in OnAppearing; OnItemSelected refuses to push while the
        /// stack is deeper than this.
        /// </summary>
        private int currentPageLevel;
        public ObservableCollection<ServiceLetterItem> Items { get; set; }
        public Command SearchItemCommand { get; }
        public Command<ServiceLetterItem> ItemTapped { get; }
        public Command SearchCommand { get; }
        public Command ReloadItemsCommand { get; }
        public Command LoadNextPageCommand { get; }

        public ServiceLetterItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // Setting SelectedItem also opens the detail page through OnItemSelected, so both
                // a bound selection and ItemTapped lead to navigation; a null value is ignored
                // there.
                OnItemSelected(value);
            }
        }

        private void UpdateIsLoadingVisible()
        {
            // The automatic indicator shows only on a visible page, never alongside the
            // pull-to-refresh indicator, and only while a next page or the busy state is pending.
            // For example, visible, not manual and IsBusy true give true, while IsManualLoading
            // true gives false. IsBusy is read here, but a change to it only takes effect when one
            // of the setters that call this method runs next.
            IsAutoLoading = isVisible && !isManualLoading && (isLoadingNextPage || IsBusy);
        }

        public bool IsVisible
        {
            get => isVisible;
            set
            {
                SetProperty(ref isVisible, value);
                UpdateIsLoadingVisible();

                if (!IsVisible)
                {
                    //Page is no visible anymore -> Hide loading indicator
                    IsManualLoading = false;
                }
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
                // HasValue follows the total, so a Count of 0 marks the list as empty.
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
        public bool IsLoadingNextPage
        {
            get => isLoadingNextPage;
            set
            {
                SetProperty(ref isLoadingNextPage, value);
                UpdateIsLoadingVisible();
            }
        }

        /// <summary>
        /// Starts true, so HasValue reports a value until a load or a Count change says otherwise.
        /// </summary>
        bool hasValue = true;
        public bool HasValue
        {
            get => hasValue;
            set
            {
                SetProperty(ref hasValue, value);
            }
        }
        public bool IsOffline
        {
            get => isOffline;
            set
            {
                SetProperty(ref isOffline, value);
            }
        }
        public string PageType { get; set; }
        public string SearchText { get; set; }
        /// <summary>
        /// Task of the first load started by the constructor; it is not awaited there, so callers
        /// that need the initial list can await it.
        /// </summary>
        public Task Initialization { get; private set; }
        protected async Task InitializeAsync()
        {
            await ExecuteLoadItemsCommand();
        }

        readonly ServiceLetterDataStore DataStore = new ServiceLetterDataStore();

        /// <summary>
        /// Single slot shared by the reload and next-page paths; both take it with Wait(0), return
        /// at once if it is held, and release it in finally.
        /// </summary>
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        public ServiceLetterViewModel()
        {
            Logger.o.Info("ServiceLetteViewModel");
            // The first load counts as busy for the loading indicator from construction on.
            IsBusy = true;

            SelectedItem = null;
            IsFullyLoaded = false;

            Items = new ObservableCollection<ServiceLetterItem>();

            ItemTapped = new Command<ServiceLetterItem>(OnItemSelected);

            //When someone manually reloads the Items list, fully reload the list
            ReloadItemsCommand = new Command(async () => await OnReloadItemsCommand());

            //Load Next Page
            LoadNextPageCommand = new Command(async () => await OnLoadNextPageCommand());

            // Starts the first load without awaiting it, because a constructor can't; the
            // connectivity check and the fetch finish after construction.
            Initialization = InitializeAsync();
        }


        public void OnAppearing()
        {
            // Depth while this page is on top; OnItemSelected compares against it.
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
            IsVisible = true;
        }
        public void OnDisappearing()
        {
            IsVisible = false;
        }
        public async Task OnReloadItemsCommand()
        {
            //Manual Reload
            await ExecuteLoadItemsCommand(isReload: true);
        }

        /// <summary>
        /// Execute the command 'LoadItemsCommand'.
        /// (Load a new "full size" list from zero)
        /// </summary>
        public async Task ExecuteLoadItemsCommand(bool isReload = false)
        {
            Logger.o.Info($"ServiceLetterViewModel.ExecuteLoadItemsCommand");

            // When offline, the fetch is skipped and an empty list is shown with a title count of
            // zero.
            IsOffline = await Utility.IsOffline();
            if (IsOffline == false)//online
            {
                // If a load is already running, hide the pull-to-refresh indicator and return
                // without clearing the list or touching the other flags the other load owns.
                if (!runningSemaphore.Wait(0))
                {
                    IsManualLoading = false;
                    return;
                }
                // IsBusy is set before Count = 0 because the Count setter is what recomputes
                // IsAutoLoading, so the automatic indicator picks up the busy state here.
                IsBusy = true;

                IsFullyLoaded = false;
                Count = 0;

                Items.Clear();

                try
                {
                    Items.Clear();
                    // isNextPage false makes LoadNoticeListPage request from offset 0.
                    await LoadNoticeListPage(isNextPage: false);
                }
                catch (Exception exc)
                {
                    // Any failure of the fetch, not only a network one, shows the network error
                    // toast; the list stays cleared.
                    await PopupToast.Display(AppResources.NetworkConnectionError, null);
                    Logger.o.Error(exc);
                }
                finally
                {
                    // These flags are reset whether the load succeeded or failed; the
                    // IsManualLoading and IsLoadingNextPage setters recompute IsAutoLoading after
                    // IsBusy has been cleared.
                    IsBusy = false;
                    IsManualLoading = false;
                    IsLoadingNextPage = false;

                    // Released last, after the flags, so a new load can't start before this one's
                    // cleanup.
                    runningSemaphore.Release();
                }
            }
            else//offline
            {
                Items.Clear();

                Count = 0;
                HasValue = false;
                IsBusy = false;
                IsManualLoading = false;
                IsLoadingNextPage = false;
                // The title is the page type label, a line break, then the count in parentheses,
                // which is " (0)" here because Count was just set to 0.
                Title = Utility.GetNoticeTypeLabel(PageType) + "\n" + string.Format($" ({Count})");
            }
        }

        private async void OnItemSelected(ServiceLetterItem item)
        {
            Logger.o.Info("NoticesViewModel.OnItemSelected");
            if (item == null)
                return;

            // If another page was pushed above this one since OnAppearing, the tap is ignored,
            // which keeps a repeated tap from stacking a second detail page.
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
                return;

            // This will push the ServiceLetterQueryResultPage onto the navigation stack
            Logger.o.Info(item.PublicationNo);
            await Shell.Current.Navigation.PushAsync(new ServiceLetterQueryResultPage(item.PublicationNo));
        }

        public async Task OnLoadNextPageCommand()
        {
            Logger.o.Info("ServiceLetterViewModel.OnLoadNextPageCommand");

            IsOffline = await Utility.IsOffline();
            if (IsOffline == false)//online
            {
                // A next page is requested only when the total in Count exceeds what is loaded.
                // For example, Count 23 with 20 items loaded allows one more request, and 23 items
                // loaded stops.
                if (Items.Count < Count)
                {
                    // A running reload or page load holds the slot, so this request is dropped.
                    if (!runningSemaphore.Wait(0))
                    {
                        return;
                    }
                    Logger.o.Info("ServiceLetterViewModel.OnLoadNextPageCommand.LoadingNextPage");
                    IsLoadingNextPage = true;

                    try
                    {
                        await LoadNoticeListPage(isNextPage: true);
                    }
                    catch (Exception exc)
                    {
                        // Unlike the reload path, a failed page load is only logged; the items
                        // already shown stay.
                        Logger.o.Error(exc);
                    }
                    finally
                    {
                        IsBusy = false;
                        IsLoadingNextPage = false;
                        runningSemaphore.Release();
                    }
                }
            }
            else//offline
            {
                // Going offline while paging also empties the list rather than keeping the loaded
                // pages.
                Items.Clear();
                Count = 0;
                HasValue = false;
                IsBusy = false;
                IsLoadingNextPage = false;
            }
        }
   
        private async Task LoadNoticeListPage(bool isNextPage)
        {
            Logger.o.Info($"ServiceLetterViewModel.LoadServiceLetterListPage");

            // Assumed true up front; the else branch below clears it when nothing comes back.
            HasValue = true;

            if (!isNextPage)
            {
                Items.Clear();
            }

            // The offset is the number of items already held, at most 10 records are requested per
            // call, and the four date filters are left null.
            ServiceLetterDataStore.PageServiceLetterList pageResult = await DataStore.GetItemsByConditionsAsync(
                                                               null,   //PeriodStart
                                                               null,   //PeriodEnd
                                                               null,   //IssueStartDate
                                                               null,   //IssueEndDate
                                                               skipCount: Items.Count,
                                                               requestedAmount: 10);  // mximum number of records that client can receive per page = 10

            if (pageResult.ServiceLetterList != null
                 && pageResult.amount > 0)
            {
                foreach (var item in pageResult.ServiceLetterList)
                {
                    Items.Add(item);
                }
                // amount is taken as the total available, not this page's size, since the
                // next-page guard compares it with Items.Count.
                Count = pageResult.amount;
            }
            else
            {
                // A null list or an amount of 0 marks the whole list empty, even on a next-page
                // call that already has items.
                HasValue = false;
                Count = 0;
            }
            // Fully loaded needs at least one item and all of Count held. With Count 23, 10 or 20
            // items give false and 23 give true; an empty result stays false.
            IsFullyLoaded = (Items != null) && (Items.Count >= 1) && (Items.Count >= Count);

            Logger.o.Info(HasValue);
            Logger.o.Info(Count);
        }
    }
}
