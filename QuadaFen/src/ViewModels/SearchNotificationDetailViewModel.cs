/*
 * Shows the results of a notice search as a paged list backed by NoticesDataStore.
 * ExecuteLoadItemsCommand starts a fresh query and OnLoadNextPageCommand appends the next page.
 * Both check connectivity first and share runningSemaphore, so only one load runs at a time.
 * LoadNoticeListPage builds the query from SearchCriteria and from each filter whose Confirmed
 * flag is set, asks for ten more items, and updates Count, HasValue and IsFullyLoaded from the
 * reply. Selecting an item navigates to its detail page, guarded by the navigation depth recorded
 * in OnAppearing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using QuadaFen.Resources;
using QuadaFen.Services;
using System.Threading.Tasks;
using QuadaFen.Util;
using QuadaFen.Views;
using Xamarin.Forms;
using Cmd = Xamarin.Forms.Command;
using XamForms = Xamarin.Forms;
using QuadaFen.Models;
using System.Diagnostics.CodeAnalysis; 

namespace QuadaFen.ViewModels
{
    public class SearchNotificationDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for SelectedItem; assigning the property also triggers navigation to the
        /// item's detail page.
        /// </summary>
        private NoticesItem _selectedItem;

        public ObservableCollection<NoticesItem> Items { get; set; }

        public Cmd SearchItemCommand { get; }

        public Cmd SaveCommand { get; }

        public Cmd CancelCommand { get; }

        private bool hasValue = true;

        // SemaphoreSlim object for ExecuteLoadItemsCommand
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        public Command<NoticesItem> ItemTapped { get; }

        public Command SearchCommand { get; }

        public Command ReloadItemsCommand { get; }

        public Command LoadNextPageCommand { get; }
        /// <summary>
        /// The setter raises the change and then calls OnItemSelected without awaiting it, so
        /// navigation runs fire-and-forget. A null value only updates the field.
        /// </summary>
        public NoticesItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                OnItemSelected(value);
            }
        }


        /// <summary>
        /// True once every item the server reported has been loaded; recalculated after each page.
        /// </summary>
        private bool isFullyLoaded;
        public bool IsFullyLoaded
        {
            get => isFullyLoaded;
            set => SetProperty(ref isFullyLoaded, value);
        }

        private bool isLoadingNextPage;
        public bool IsLoadingNextPage
        {
            get => isLoadingNextPage;
            set => SetProperty(ref isLoadingNextPage, value);
        }

        /// <summary>
        /// Goes false when the last query returned no list or zero items, or when offline.
        /// LoadNoticeListPage sets it back to true at the start of each load.
        /// </summary>
        public bool HasValue
        {
            get => hasValue;
            set => SetProperty(ref hasValue, value);
        }


        private bool isOffline;
        public bool IsOffline
        {
            get => isOffline;
            set => SetProperty(ref isOffline, value);
        }


        /// <summary>
        /// The three Confirmed flags decide whether their filter values are sent. An unconfirmed
        /// filter is passed as an empty type or null dates, whatever its fields hold.
        /// </summary>
        private bool isNotificationTypeConfirmed;
        public bool IsNotificationTypeConfirmed
        {
            get => isNotificationTypeConfirmed;
            set => SetProperty(ref isNotificationTypeConfirmed, value);
        }


        private bool isPublishDateConfirmed;
        public bool IsPublishDateCofirmed
        {
            get => isPublishDateConfirmed;
            set => SetProperty(ref isPublishDateConfirmed, value);
        }

        private bool isExpireDateConfirmed;
        public bool IsExpireDateCofirmed
        {
            get => isExpireDateConfirmed;
            set => SetProperty(ref isExpireDateConfirmed, value);
        }

        /// <summary>
        /// Total number of matching notices as reported by the last page (page.amount), not the
        /// number held in Items. It is compared with Items.Count to decide whether more pages
        /// remain.
        /// </summary>
        private int count;
        public int Count
        {
            get => count;
            set => SetProperty(ref count, value);
        }


        /// <summary>
        /// Non-empty text alone is enough to allow a query, even with no filter confirmed.
        /// </summary>
        private string searchCriteria;
        public string SearchCriteria
        {
            get => searchCriteria;
            set => SetProperty(ref searchCriteria, value);
        }


        private string filterCategory;
        public string FilterCategory
        {
            get => filterCategory;
            set => SetProperty(ref filterCategory, value);
        }


        private string notificationType;
        public string NotificationType
        {
            get => notificationType;
            set => SetProperty(ref notificationType, value);
        }


        private string publishDateType;
        public string PublishDateType
        {
            get => publishDateType;
            set => SetProperty(ref publishDateType, value);
        }

        private string expireDateType;
        public string ExpireDateType
        {
            get => expireDateType;
            set => SetProperty(ref expireDateType, value);
        }


        private bool isNotificationTypeVisible;
        public bool IsNotificationTypeVisible
        {
            get => isNotificationTypeVisible;
            set => SetProperty(ref isNotificationTypeVisible, value);
        }


        private bool isPublishDateVisible;
        public bool IsPublishDateVisible
        {
            get => isPublishDateVisible;
            set => SetProperty(ref isPublishDateVisible, value);
        }


        private bool isOtherPublishDateVisible;
        public bool IsOtherPublishDateVisible
        {
            get => isOtherPublishDateVisible;
            set => SetProperty(ref isOtherPublishDateVisible, value);
        }


        private bool isOtherExpireDateVisible;
        public bool IsOtherExpireDateVisible
        {
            get => isOtherExpireDateVisible;
            set => SetProperty(ref isOtherExpireDateVisible, value);
        }


        private bool isExpireDateVisible;
        public bool IsExpireDateVisible
        {
            get => isExpireDateVisible;
            set => SetProperty(ref isExpireDateVisible, value);
        }


        /// <summary>
        /// Publish date bounds. Either may be null, and they are only used when
        /// IsPublishDateCofirmed is true.
        /// </summary>
        DateTime? publishDateFrom;
        public DateTime? PublishDateFrom
        {
            get => publishDateFrom;
            set => SetProperty(ref publishDateFrom, value);
        }


        DateTime? publishDateTo;
        public DateTime? PublishDateTo
        {
            get => publishDateTo;
            set => SetProperty(ref publishDateTo, value);
        }

        /// <summary>
        /// Expire date bounds, used only when IsExpireDateCofirmed is true.
        /// </summary>
        DateTime? expireDateFrom;
        public DateTime? ExpireDateFrom
        {
            get => expireDateFrom;
            set => SetProperty(ref expireDateFrom, value);
        }


        DateTime? expireDateTo;
        public DateTime? ExpireDateTo
        {
            get => expireDateTo;
            set => SetProperty(ref expireDateTo, value);
        }

        /// <summary>
        /// Navigation stack depth recorded by OnAppearing. OnItemSelected compares against it so
        /// only one detail page can be pushed from this page at a time.
        /// </summary>
        public int CurrentPageLevel { get; set; }

        public Task Initialization { get; private set; }
        protected async Task InitializeAsync()
        {
            await ExecuteLoadItemsCommand(false);
        }

        public ObservableCollection<NoticesItem> NotificationItems { get; set; }

        [SuppressMessage("Major Bug", "S2933:Fields that are only assigned in the constructor should be \"readonly\"", Justification = "<Pending>")]
        readonly NoticesDataStore DataStore = new NoticesDataStore();

        /// <summary>
        /// Items starts empty and IsBusy and IsFullyLoaded start false. Only the reload and
        /// next-page commands are wired here, each wrapping its async handler.
        /// </summary>
        public SearchNotificationDetailViewModel()
        {
            Logger.o.Info("NoticesViewModel()");

            IsFullyLoaded = false;
            IsBusy = false;
            Items = new ObservableCollection<NoticesItem>();
            ReloadItemsCommand = new Command(async () => await OnReloadItemsCommand());
            LoadNextPageCommand = new Command(async () => await OnLoadNextPageCommand());
        }

        public void OnAppearing()
        {
            // Must run when the page appears, before any selection; otherwise CurrentPageLevel
            // keeps its default of 0 and the depth check compares against that.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        async void OnItemSelected(NoticesItem item)
        {
            Logger.o.Info("NoticesViewModel.OnItemSelected");

            if (item == null)
            {
                return;
            }

            // If the stack is deeper than when this page appeared, a detail page is already on
            // top, so a second tap does not push another one.
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }

            // Passes the item's Id as the ItemId query parameter of the detail route.
            await Shell.Current.GoToAsync($"{nameof(NotificationDetailPage)}?ItemId={item.Id}");
        }

        // Used by pull-to-refresh
        public async Task OnReloadItemsCommand()
        {
            await ExecuteLoadItemsCommand(true);
        }

        /// <summary>
        /// This method tries to take runningSemaphore without waiting. If it is already taken,
        /// the method exits since loading is already running elsewhere; this guarantees that
        /// items won't be double-added.
        /// </summary>
        /// <returns></returns>
        public async Task ExecuteLoadItemsCommand(bool isReload = false)
        {
            Logger.o.Info("NoticesViewModel.ExecuteLoadItemsCommand");

            // Connectivity is checked before the semaphore, so the offline branch runs even while
            // another load holds it.
            IsOffline = await Utility.IsOffline();
            if (IsOffline == false)
            {
                if (!runningSemaphore.Wait(0))
                {
                    return;
                }

                // showns "now busy" view and disables other buttons
                IsBusy = true;
                IsFullyLoaded = false;

                try
                {
                    // Always loads as a new query (isNextPage false), which clears Items first.
                    // Both the initial load and pull-to-refresh therefore restart from the first
                    // page.
                    await LoadNoticeListPage(false);
                }
                catch (Exception ex)
                {
                    // A failed load shows a network error toast and keeps whatever Items state
                    // LoadNoticeListPage had reached.
                    await PopupToast.Display(AppResources.NetworkConnectionError);
                    Logger.o.Error(ex);
                }
                finally
                {
                    // The finally block releases the semaphore even after an exception, so later
                    // loads are not locked out.
                    IsBusy = false;
                    runningSemaphore.Release();
                }
            }
            else
            {
                // Offline: the list is emptied, Count and HasValue are reset and both progress
                // indicators are turned off.
                Items.Clear();
                Count = 0;
                HasValue = false;
                IsBusy = false;
                IsLoadingNextPage = false;
            }
        }

        /// <summary>
        /// loadPage method is used to load content and determine whether or not it is the end of the list
        /// </summary>
        /// <param name="isNextPage">isNextPage</param>
        /// <returns></returns>
        private async Task<IEnumerable<NoticesItem>> LoadNoticeListPage(bool isNextPage)
        {
            // Set first so the view assumes content until the reply says otherwise.
            HasValue = true;
            Logger.o.Info("NoticesViewModel.LoadNoticeListPage");

            // checks to see if this is a new query
            if (!isNextPage && Items != null)
            {
                Items.Clear();
            }

            // Requires at least one confirmed filter or non-empty search text. With none, the user
            // gets the NoticeTips toast and nothing is requested, although Items was already
            // cleared above for a new query.
            if (IsNotificationTypeConfirmed || IsPublishDateCofirmed || IsExpireDateCofirmed || !string.IsNullOrEmpty(searchCriteria))
            {
                string newNotificationType = string.Empty;
                DateTime? newPublishDateFrom = null;
                DateTime? newPublishDateTo = null;
                DateTime? newExpireDateFrom = null;
                DateTime? newExpireDateTo = null;

                if (IsNotificationTypeConfirmed)
                {
                    newNotificationType = NotificationType;
                }
                if (IsPublishDateCofirmed)
                {
                    newPublishDateFrom = PublishDateFrom;
                    newPublishDateTo = PublishDateTo;
                }
                if (IsExpireDateCofirmed)
                {
                    newExpireDateFrom = ExpireDateFrom;
                    newExpireDateTo = ExpireDateTo;
                }

                // Passes the number of items already held, e.g. 20 after two pages of 10, together
                // with 10 as the size of each requested page.
                var page = await DataStore.GetItemsByConditionsAsync(SearchCriteria, newNotificationType, newPublishDateFrom, newPublishDateTo, newExpireDateFrom, newExpireDateTo, Items.Count, 10);


                // A null list means no result: HasValue goes false, Count keeps its old value and
                // the method returns null.
                if (page.NoticeList == null)
                {
                    HasValue = false;
                    return null;
                }

                // Count takes the server's total, not the page length; e.g. adding 10 items with
                // amount 25 gives Count 25.
                if (page.NoticeList != null && page.amount > 0)
                {
                    foreach (var notice in page.NoticeList)
                    {
                        Items.Add(notice);
                    }
                    Count = page.amount;
                }
                else
                {
                    // An empty page or a zero total marks the search as having no results.
                    HasValue = false;
                    Count = 0;
                }

                // True only when Items is non-empty and holds at least Count entries. With Count
                // 25, 10 or 20 items give false and 25 gives true; an empty result always gives
                // false.
                IsFullyLoaded = Items == null || Items.Count < 1 || Items.Count < Count ? false : true;

                return page.NoticeList;
            }
            else
            {
                await PopupToast.Display(AppResources.NoticeTips);
                return null;
            }
        }

        /// <summary>
        /// Appends the next page when more remain. Unlike ExecuteLoadItemsCommand, it signals
        /// progress through IsLoadingNextPage and only logs errors, with no toast.
        /// </summary>
        public async Task OnLoadNextPageCommand()
        {
            Logger.o.Info("NoticesViewModel.OnLoadNextPageCommand");

            IsOffline = await Utility.IsOffline();
            if (IsOffline == false)
            {
                // Skips the request when everything is already loaded, e.g. 25 of 25. It also
                // skips when no query has counted anything, since 0 >= 0.
                if (!(Items.Count >= Count))
                {
                    // Shares runningSemaphore with ExecuteLoadItemsCommand, so a next-page load is
                    // dropped while a fresh query runs, and vice versa.
                    if (!runningSemaphore.Wait(0))
                    {
                        return;
                    }

                    IsLoadingNextPage = true;

                    try
                    {
                        await LoadNoticeListPage(true);
                    }
                    catch (Exception ex)
                    {
                        Logger.o.Error(ex);
                    }
                    finally
                    {
                        IsLoadingNextPage = false;
                        IsBusy = false;
                        runningSemaphore.Release();
                    }
                }
            }
            else
            {
                // Same offline reset as in ExecuteLoadItemsCommand.
                Items.Clear();
                Count = 0;
                HasValue = false;
                IsBusy = false;
                IsLoadingNextPage = false;
            }
        }

    }

}
