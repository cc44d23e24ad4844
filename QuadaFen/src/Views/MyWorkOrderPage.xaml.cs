/*
 * Shows four work order lists as tabs that share one filter view model, so one search here reloads
 * all four lists. It listens on MessagingCenter for offline-queue, offline-mode and network-state
 * messages from several sender types. On those messages it sets the cloud icon from whether the
 * offline queue is empty, and shows the offline notice in place of the search bar while either
 * offline flag is set. The offline button tries to upload queued data and, on success, broadcasts
 * messages that this page also receives, so its own icon and tab bar refresh along with other
 * listeners.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

// Resources
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using QuadaFen.Controls;
using QuadaFen.Services;
using QuadaFen.Views.WorkOrderViews;
using QuadaFen.Util;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyWorkOrderPage : STabbedPage
    {
        /// <summary>
        /// One filter instance is passed to every list view model, so setting SearchCriteria on it
        /// changes what all four tabs load.
        /// </summary>
        private WorkOrderFilterViewModel workOrderFilterViewModel;
        private WorkOrderListViewModel orderTakenViewModel;
        private WorkOrderListViewModel departuringViewModel;
        private WorkOrderListViewModel executingViewModel;
        private WorkOrderListViewModel temporaryFinishedViewModel;
        public MyWorkOrderPage()
        {
            InitializeComponent();
            workOrderFilterViewModel = new WorkOrderFilterViewModel();
            orderTakenViewModel = new WorkOrderListViewModel("全部", workOrderFilterViewModel);
            departuringViewModel = new WorkOrderListViewModel("待出发", workOrderFilterViewModel);
            executingViewModel = new WorkOrderListViewModel("执行中", workOrderFilterViewModel);
            temporaryFinishedViewModel = new WorkOrderListViewModel("暂结", workOrderFilterViewModel);
            // The order of these Add calls is the order of the tabs.
            Children.Add(new WorkOrderListPage(orderTakenViewModel));
            Children.Add(new WorkOrderListPage(departuringViewModel));
            Children.Add(new WorkOrderListPage(executingViewModel));
            Children.Add(new WorkOrderListPage(temporaryFinishedViewModel));
            MessagingCenter.Subscribe<WorkOrderDataStore>(this, "OfflineQueueChanged", (sender) =>
            {

                UpdateIcon();
            });
            // OfflineButton_Clicked sends with this page as sender, so this subscription is how
            // the page refreshes its own icon after an upload.
            MessagingCenter.Subscribe<MyWorkOrderPage>(this, "OfflineQueueChanged", (sender) =>
            {
                UpdateIcon();
            });

            MessagingCenter.Subscribe<OfflineNotice>(this, "OfflineQueueChanged", (sender) =>
            {
                UpdateIcon();
            });
            MessagingCenter.Subscribe<OfflineNotice>(this, "OfflineModeChanged", (sender) =>
            {
                UpdateTabBar();
            });
            MessagingCenter.Subscribe<OfflineNotice>(this, "NetworkStateChanged", (sender) =>
            {
                UpdateTabBar();
            });
            // MessagingCenter matches on sender type as well as message name, so the same message
            // sent with a string sender needs its own subscription.
            MessagingCenter.Subscribe<string>(this, "OfflineModeChanged", (sender) =>
            {
                UpdateTabBar();
            });
            MessagingCenter.Subscribe<string>(this, "NetworkStateChanged", (sender) =>
            {
                UpdateTabBar();
            });
            // Sets the starting icon and bar state, because no message may arrive before the page
            // is first shown.
            UpdateIcon();
            UpdateTabBar();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            OfflineNotice.UpdateNoticeBoard();
        }

        private void UpdateTabBar()
        {
            // Either flag is enough to count as offline and hide searching.
            if(Utility.GetIsOfflineFlag() || Utility.GetOffLineOperationModeFlag())
            {
                OfflineNotice.IsVisible = true;
                SearchBarFrame.IsVisible = false;
            }
            else
            {
                OfflineNotice.IsVisible = false;
                SearchBarFrame.IsVisible = true;
            }
        }
        private void UpdateIcon()
        {
            // A non-empty queue means data is still waiting to upload, which the offline cloud
            // icon shows.
            if(!QueueHelper.IsEmpty())
            {
                OfflineIcon.IconImageSource = "global_offlinecloud";
            }
            else
            {
                OfflineIcon.IconImageSource = "global_cloud";
            }
        }

        private async void OfflineButton_Clicked(object sender, EventArgs e)
        {
            // Nothing is broadcast when the upload fails, so the icon and tab bar keep their
            // offline state.
            if(await Utility.TryUploadOfflineData())
            {
                MessagingCenter.Send<MyWorkOrderPage>(this, "OfflineModeChanged");
                MessagingCenter.Send<MyWorkOrderPage>(this, "OfflineQueueChanged");
                MessagingCenter.Send<string>("MyWorkOrderPage", "RefreshList");
            }
        }

        async Task UpdateSubPages()
        {
            // The lists reload one after another, and shouldReloadCount is false on each call.
            await orderTakenViewModel.ExecuteLoadItemsCommand(shouldReloadCount: false);
            await departuringViewModel.ExecuteLoadItemsCommand(shouldReloadCount: false);
            await executingViewModel.ExecuteLoadItemsCommand(shouldReloadCount: false);
            await temporaryFinishedViewModel.ExecuteLoadItemsCommand(shouldReloadCount: false);


        }

        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            workOrderFilterViewModel.SearchCriteria = searchBar.Text;
            await UpdateSubPages();
        }

        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // Only clearing the box after a search triggers a reload. For example, with criteria
            // "abc", emptying the box stores the empty text and reloads all tabs. Typing new text
            // does not search until the search button is pressed.
            if(workOrderFilterViewModel.SearchCriteria != null && String.IsNullOrEmpty(searchBar.Text))
            {
                workOrderFilterViewModel.SearchCriteria = searchBar.Text;
                await UpdateSubPages();
            }
        }
    }
}
