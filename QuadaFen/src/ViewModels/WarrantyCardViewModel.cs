using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Threading;
using QuadaFen.Models;
using QuadaFen.Services;
using System;
using Rg.Plugins.Popup.Services;
using QuadaFen.Views;
using QuadaFen.Resources;
using QuadaFen.Util;
using Newtonsoft.Json;
using QuadaFen.Api.Dto;

namespace QuadaFen.ViewModels
{
    public class WarrantyCardViewModel : BaseViewModel
    {
        private readonly WarrantyCardDataStore DataStore;
        public string PageType { get; set; }
        public ObservableCollection<WarrantyCardListItem> WarrantyCardListItems { get; set; }

        private int currentPageLevel;
        private readonly WarrantyCardFilterViewModel warrantyCardFilter;

        private bool isVisible;
        private bool isManualLoading;
        private bool isAutoLoading;
        private int count;
        private bool isFullyLoaded;
        private bool hasValue;
        private bool isLoadingNextPage;
        private bool isOffline;

        private void UpdateIsLoadingVisible()
        {
            // The spinner shows only while the page is visible and no manual reload indicator is
            // up, during a first load or a next-page load.
            IsAutoLoading = isVisible && !isManualLoading && (isLoadingNextPage || IsBusy);
        }

        /// <summary>
        /// <para/> 1. Controls the visibility auto loading.
        /// <para/> 2. isVisible = true -> Loading will be shown if IsBusy = true or isAutoLoadingNextPage = true
        /// <para/> 3. isVisible = false -> Loading won't be shown if IsBusy = true or isAutoLoadingNextPage = true
        /// </summary>
        public bool IsVisible { get => isVisible; set { SetProperty(ref isVisible, value); UpdateIsLoadingVisible(); if (!IsVisible) { IsManualLoading = false; } } }

        /// <summary>
        /// <para/> Controls the visibility of the "Manual Loading...".
        /// </summary>
        public bool IsManualLoading { get => isManualLoading; set { SetProperty(ref isManualLoading, value); UpdateIsLoadingVisible(); } }

        /// <summary>
        /// <para/> 1. Controls the visibility of the "Auto Loading...".
        /// <para/> 2. isVisible = true -> IsAutoLoading will be updated to be true if IsBusy = true or isAutoLoadingNextPage = true
        /// <para/> 2. isVisible = false -> IsAutoLoading will be updated to be false
        /// </summary>
        public bool IsAutoLoading { get => isAutoLoading; set => SetProperty(ref isAutoLoading, value); }

        /// <summary>
        /// The total number of records in the server
        /// </summary>
        public int Count { get => count; set { SetProperty(ref count, value); HasValue = count > 0; UpdateIsLoadingVisible(); } }

        /// <summary>
        /// Indicating loaded WarrantyCardListItems count is same or more than total records from server
        /// </summary>
        public bool IsFullyLoaded { get => isFullyLoaded; set => SetProperty(ref isFullyLoaded, value); }

        /// <summary>
        /// The total number of records is more than zero or not
        /// </summary>
        public bool HasValue { get => hasValue; set => SetProperty(ref hasValue, value); }

        /// <summary>
        /// Indicating there is LoadNextPage job in progress
        /// </summary>
        public bool IsLoadingNextPage { get => isLoadingNextPage; set { SetProperty(ref isLoadingNextPage, value); UpdateIsLoadingVisible(); } }

        /// <summary>
        /// Shows the connection error page if connection is failed.
        /// </summary>
        public bool IsOffline { get => isOffline; set => SetProperty(ref isOffline, value); }

        /// <summary>
        /// Allows one load at a time; reload and next-page both try it without waiting and skip
        /// their work if it is taken.
        /// </summary>
        readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        public WarrantyCardViewModel(string pageType, WarrantyCardFilterViewModel filterVM)
        {
            Logger.o.Info($"WarrantyCardViewModel({pageType})");

            PageType = pageType;
            warrantyCardFilter = filterVM;
            WarrantyCardListItems = new ObservableCollection<WarrantyCardListItem>();
            DataStore = Util.Utility.GetWarrantyCardDataStore();
            // The first load starts in the constructor; callers can await Initialization to see it
            // finish.
            Initialization = InitializeAsync();
        }

        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {
            Logger.o.Info($"WarrantyCardViewModel()");
            await ExecuteLoadItemsCommand(false);
        }

        public void OnAppearing()
        {

            // Records the stack depth at the point this page appears, so taps can be ignored once
            // another page has been pushed above it.
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

            IsVisible = true;
            // Note: We cannot call LoadItems here as the code cannot be run twice on pointerEnter and pointerExit.
        }

        public void OnDisappearing()
        {
            IsVisible = false;
        }

        public Command ReloadItemsCommand
        {
            get
            {
                return new Command(async () =>
                {
                    await ExecuteLoadItemsCommand(shouldReloadCount: true);
                });
            }
        }



        /// <summary>
        /// Update the list.
        /// 
        /// Note: This function will be called from both manual Reload and initialization.
        /// Cannot call ViewModel.OnAppearing from here.
        /// 
        /// </summary>
        public async Task ExecuteLoadItemsCommand(bool shouldReloadCount = false)
        {

            Logger.o.Info($"WarrantyCardViewModel.ExecuteLoadItemsCommand");

            // Wait(0) returns at once, so a reload requested while another load is running is
            // dropped, not queued.
            if (!runningSemaphore.Wait(0))
            {
                // cannot get permission to continue. there are other jobs in progress...
                return;
            }

            IsBusy = true;
            IsFullyLoaded = false;

            // Count is reset before fetching, which also clears HasValue, so the list reads empty
            // until the server answers.
            Count = 0;

            try
            {
                WarrantyCardListItems.Clear();
                await GetPagedList(false, shouldReloadCount);
            }
            catch (Exception e)
            {
                Logger.o.Error(e);
            }
            finally
            {

                IsBusy = false;
                IsLoadingNextPage = false;
                IsManualLoading = false;

                // Release sits in finally so a failed load still frees the gate; without it, every
                // later load would return early.
                runningSemaphore.Release();
            }
        }

        /// <summary>
        /// Add more 10 items to the list
        /// </summary>
        public Command LoadNextPageCommand
        {
            get
            {
                return new Command(async () =>
                {

                    Logger.o.Info($"WorkOrderListViewModel.OnLoadNextPageCommand");

                    // Next page is asked for only while fewer items are held than the server
                    // total; once Count is reached, scrolling does nothing.
                    if (WarrantyCardListItems.Count < Count)
                    {
                        if (!runningSemaphore.Wait(0))
                        {
                            // cannot get permission to continue. there are other jobs in progress...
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
                            IsManualLoading = false;
                            IsLoadingNextPage = false;
                            runningSemaphore.Release();
                        }

                    }
                });
            }
        }

        private async Task GetPagedList(bool isNextPage, bool shouldReloadCount = false)
        {
            IsOffline = false;
            Logger.o.Info($"WarrantyCardViewModel.GetPagedList");

            // clear the list only if it isn't loading next page
            if (!isNextPage)
                WarrantyCardListItems.Clear();

            // The offset equals the number of items already held. For example, with 20 items
            // loaded the request asks for items 20 to 29.
            var resultVar = await DataStore.SearchItemsByMachineNoAsync(
                approvalStatus: PageType, 
                machineNo: warrantyCardFilter.SearchCriteria, 
                offset: WarrantyCardListItems.Count, 
                limit: 10);
            // A zero Amount is treated like no data: the page's items are not added and Count
            // drops to 0.
            if (resultVar.Data != null && resultVar.Amount > 0)
            {
                foreach (var item in resultVar.Data)
                {
                    WarrantyCardListItems.Add(item);
                }
                Count = resultVar.Amount;
            }
            else
            {
                if (resultVar.IsOffline)
                {
                    IsOffline = true;

                    await PopupToast.Display(AppResources.DefaultConnectionError);
                }
                // A failed or empty next-page fetch also sets Count to 0, which stops further
                // next-page loads until a reload.
                Count = 0;
            }

            // An empty list never counts as fully loaded, even when the server total is 0.
            IsFullyLoaded =
                (WarrantyCardListItems == null) ? false : // if the list is null, then it is not fully loaded
                (WarrantyCardListItems.Count < 1) ? false : // if the list count is 0, then it is not fully loaded
                (WarrantyCardListItems.Count < Count) ? false : // the list count is smaller than total count, then is is not fully loaded
                true; // the list count is same or more than total count

            // For example, with a total of 37 the title becomes the page label followed by "
            // (37)".
            Title = Utility.GetPageTypeLabel(PageType) + string.Format(" ({0})", Count);
        }

        /// <summary>
        /// Navigate a page to show detail info of the selected item from the list
        /// </summary>
        public Command<WarrantyCardListItem> ItemTapped
        {
            get
            {
                return new Command<WarrantyCardListItem>(async (WarrantyCardListItem item) =>
                {
                    Logger.o.Info($"WarrantyCardViewModel.OnItemSelected");

                    if (item == null)
                        return;

                    // ignore a tap if there are multiple confirm pages opened
                    if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
                        return;

                    await Shell.Current.GoToAsync($"{nameof(WarrantyCardDetailPage)}?WarrantyCardId={item.Id}");
                });
            }
        }
    }
}
