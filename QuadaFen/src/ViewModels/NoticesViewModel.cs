/*
 * Shows a paged list of notices of one type, fetched ten at a time from NoticesDataStore, and
 * opens the detail page for a tapped notice. The constructor starts the first load;
 * ReloadItemsCommand starts over, and LoadNextPageCommand appends the next page while fewer items
 * are held than the server's total. A single-slot semaphore lets only one load run at a time, and
 * an offline check before each load clears the list instead of fetching. Count, IsBusy, IsVisible
 * and the loading flags together decide IsAutoLoading, HasValue and IsFullyLoaded, and the title
 * shows the total in brackets.
 */
using QuadaFen.Models;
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
    public class NoticesViewModel : BaseViewModel
    {
        public ObservableCollection<NoticesItem> Items { get; set; }
        public Command SearchItemCommand { get; }
        public Command<NoticesItem> ItemTapped { get; }
        public Command SearchCommand { get; }
        public Command ReloadItemsCommand { get; }
        public Command LoadNextPageCommand { get; }

        public string PageType { get; set; }
        public string SearchText { get; set; }

        private NoticesItem _selectedItem;
        private bool isVisible;
        private bool isManualLoading;
        private bool isAutoLoading;
        private int count;
        private bool isFullyLoaded;
        private bool isLoadingNextPage;
        private bool isOffline;

        public NoticesItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }

        /// <summary>
        /// True only while the page is visible, no manual refresh is running, and a next page or a
        /// full load is in progress; visible, not manual and IsBusy true gives true. It is
        /// recomputed from the setters of IsVisible, IsManualLoading, Count and IsLoadingNextPage.
        /// </summary>
        void UpdateIsLoadingVisible()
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
                // Leaving the page drops the manual-refresh flag, so it does not carry over to the
                // next appearance.
                if (!IsVisible)
                {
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
            set { SetProperty(ref isAutoLoading, value); }
        }
        public int Count
        {
            get => count;
            set
            {
                SetProperty(ref count, value);
                // Any Count above zero sets HasValue true, and zero sets it false.
                HasValue = count > 0;
                UpdateIsLoadingVisible();
            }
        }
        public bool IsFullyLoaded
        {
            get => isFullyLoaded;
            set { SetProperty(ref isFullyLoaded, value); }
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
        /// Starts true so the empty state is not reported before the first load finishes.
        /// </summary>
        private bool hasValue = true;
        public bool HasValue
        {
            get => hasValue;
            set { SetProperty(ref hasValue, value); }
        }
        public bool IsOffline
        {
            get => isOffline;
            set { SetProperty(ref isOffline, value); }
        }

        /// <summary>
        /// The Task of the first load started by the constructor, kept so callers can await it.
        /// </summary>
        public Task Initialization { get; private set; }
        protected async Task InitializeAsync()
        {
            await ExecuteLoadItemsCommand();
        }
        private readonly NoticesDataStore DataStore = new NoticesDataStore();
        /// <summary>
        /// One slot, taken with Wait(0): a load that finds it held returns at once instead of
        /// waiting, so overlapping reload and next-page requests are dropped rather than queued.
        /// </summary>
        readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);
        private int currentPageLevel;
        public NoticesViewModel(string noticeType)
        {
            Logger.o.Info("NoticesViewModel(" + noticeType + ")");
            PageType = noticeType;
            Title = Utility.GetNoticeTypeLabel(PageType);
            IsBusy = true;
            SelectedItem = null;
            IsFullyLoaded = false;
            Items = new ObservableCollection<NoticesItem>();
            ItemTapped = new Command<NoticesItem>(OnItemSelected);
            ReloadItemsCommand = new Command(async () => await OnReloadItemsCommand());
            LoadNextPageCommand = new Command(async () => await OnLoadNextPageCommand());
            Initialization = InitializeAsync();
        }

        /// <summary>
        /// Records the navigation stack depth while this page is on top, which OnItemSelected
        /// compares against.
        /// </summary>
        public void OnAppearing()
        {
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
            IsVisible = true;
        }

        public void OnDisappearing()
        {
            IsVisible = false;
        }

        public async Task OnReloadItemsCommand()
        {
            await ExecuteLoadItemsCommand(true);
        }

        public async Task ExecuteLoadItemsCommand(bool isReload = false)
        {
            Logger.o.Info("NoticesViewModel.ExecuteLoadItemsCommand");
            IsOffline =await Utility.IsOffline();
            if (!IsOffline)
            {
            if (!runningSemaphore.Wait(0))
                return;
            IsBusy = true;


            // The list and total restart from empty before fetching; the finally block clears
            // every busy flag and releases the semaphore whether or not the fetch throws.
            IsFullyLoaded = false;
            Count = 0;
            Items.Clear();
            try
            {
                Items.Clear();
                await LoadNoticeListPage(false);
            }
            catch (Exception ex)
            {
                await PopupToast.Display(AppResources.NetworkConnectionError);
                Logger.o.Error(ex);
            }
            finally
            {
                IsBusy = false;
                IsManualLoading = false;
                IsLoadingNextPage = false;
                runningSemaphore.Release();
            }
            }
            else
            {
                // Offline: nothing is fetched, the list is emptied and the title shows a total of
                // (0).
                Items.Clear();
                Count = 0;
                HasValue = false;
                IsBusy = false;
                IsManualLoading = false;
                IsLoadingNextPage = false;
                Title = Utility.GetNoticeTypeLabel(PageType) + "\n" + string.Format(" ({0})", Count);
            }
        }

        private async void OnItemSelected(NoticesItem item)
        {
            Logger.o.Info("NoticesViewModel.OnItemSelected");
            if (item == null)
                return;
            // A deeper stack than at OnAppearing means a page has already been pushed, such as
            // recorded depth 1 and current depth 2, so repeated taps do not open a second detail
            // page.
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }
            await Shell.Current.GoToAsync($"NotificationDetailPage?ItemId={item.Id}");
        }

        public async Task OnLoadNextPageCommand()
        {
            Logger.o.Info("NoticesViewModel.OnLoadNextPageCommand");
            IsOffline = await Utility.IsOffline();
            if (!IsOffline)
            {
             // Loads more only while fewer items are held than the total last reported; once
             // Items.Count reaches Count the call does nothing.
             if (Items.Count() < Count)
             {
             if (!runningSemaphore.Wait(0))
                return;
             IsLoadingNextPage = true;
            try
            {
                await LoadNoticeListPage(true);
            }
            catch (Exception ex)
            {
                // Errors on a next-page load are only logged, with no toast as in the full load.
                Logger.o.Error(ex);
            }
            finally
            {
                IsBusy = false;
                IsLoadingNextPage = false;
                runningSemaphore.Release();
            }
            }
            }
            else
            {
                // Going offline here also clears the pages already loaded.
                Items.Clear();
                Count = 0;
                HasValue = false;
                IsBusy = false;
                IsLoadingNextPage = false;
                Title = Utility.GetNoticeTypeLabel(PageType) + "\n" + string.Format(" ({0})", Count);
            }
        }

        /// <summary>
        /// The offset is the number of items already held and the page size is 10: with 20 loaded
        /// and a total of 35 the request starts at 20 and leaves 30 held, and the following call
        /// brings 35. A response with no list or a zero amount sets Count to 0 and HasValue false.
        /// </summary>
        private async Task LoadNoticeListPage(bool isNextPage)
        {
            Logger.o.Info("NoticesViewModel.LoadNoticeListPage");
            HasValue = true;
            if (!isNextPage)
            {
                Items.Clear();
            }
            var noticeList = await DataStore.GetItemsByConditionsAsync(SearchText, PageType, null, null, null, null, Items.Count, 10);
            if (noticeList.NoticeList != null && noticeList.amount > 0)
            {
                foreach (var item in noticeList.NoticeList)
                {
                    Items.Add(item);
                }
                Count = noticeList.amount;
            }
            else
            {
                HasValue = false;
                Count = 0;
            }

            // True only when at least one item is held and the held count has reached the total,
            // such as 35 of 35; an empty list never counts as fully loaded.
            IsFullyLoaded = Items != null && Items.Count >= 1 ? (Items.Count() >= Count ? true : false) : false;

            // The title is the type label, a line break, then the total in brackets, such as "
            // (35)".
            Title = Utility.GetNoticeTypeLabel(PageType) + "\n" + string.Format(" ({0})", Count);
        }
    }
}
