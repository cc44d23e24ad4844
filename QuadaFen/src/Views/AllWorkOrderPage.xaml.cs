/*
 * Builds a tabbed page of four work-order list tabs whose view models all share one filter view
 * model, so filter and search changes reach every tab. The toolbar filter handler opens the filter
 * page, switches the filter icon depending on whether any filter is set, and then reloads every
 * tab. The search bar handlers copy the search text into the shared filter and reload in the same
 * way.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuadaFen.ViewModels;
using System.Threading.Tasks;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllWorkOrderPage : Controls.STabbedPage
    {
        /// <summary>
        /// Time of the last accepted filter tap. It stays null until the first tap and is used to
        /// ignore taps that come within 500 ms of it.
        /// </summary>
        DateTime? lastTapTime;
        /// <summary>
        /// Shared by all four list view models, so changing it here changes what every tab loads.
        /// </summary>
        private readonly WorkOrderFilterViewModel workOrderFilterViewModel;
        private readonly WorkOrderListViewModel dispatchingViewModel;
        private readonly WorkOrderListViewModel orderTakenViewModel;
        private readonly WorkOrderListViewModel completedViewModel;
        private readonly WorkOrderListViewModel cancelledViewModel;

        public AllWorkOrderPage()
        {
            InitializeComponent();

            workOrderFilterViewModel = new WorkOrderFilterViewModel();
            // Each list view model gets its own label string plus the same filter, and the tab
            // order follows the order the children are added below.
            dispatchingViewModel = new WorkOrderListViewModel("待派工", workOrderFilterViewModel);
            orderTakenViewModel = new WorkOrderListViewModel("已接单", workOrderFilterViewModel);
            completedViewModel = new WorkOrderListViewModel("已完成", workOrderFilterViewModel);
            cancelledViewModel = new WorkOrderListViewModel("已退单", workOrderFilterViewModel);

            Children.Add(new WorkOrderListPage(dispatchingViewModel));
            Children.Add(new WorkOrderListPage(orderTakenViewModel));
            Children.Add(new WorkOrderListPage(completedViewModel));
            Children.Add(new WorkOrderListPage(cancelledViewModel));
        }

        async void FilterIcon_Clicked(object sender, EventArgs e)
        {
            // For example, a tap at 10.3 s after one accepted at 10.0 s is dropped, while a tap at
            // 10.6 s goes through; only accepted taps update lastTapTime.
            if (lastTapTime != null)
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now) return;

            lastTapTime = DateTime.Now;

            // The tabs are reloaded only when the filter page returns true.
            if (await WorkOrderFilterPage.DisplayAsync(workOrderFilterViewModel))
            {
                // toolbar_filter0 marks the default state, where both fields are "全部" and no
                // department is selected; any other state shows toolbar_filter1.
                if (workOrderFilterViewModel.WorkOrderSource == "全部"
                    && workOrderFilterViewModel.SiteOrNot == "全部"
                    && string.IsNullOrEmpty(workOrderFilterViewModel.SelectedServiceDepartmentList))
                {
                    FilterIcon.IconImageSource = "toolbar_filter0";
                }
                else
                {
                    FilterIcon.IconImageSource = "toolbar_filter1";
                }

                await UpdateSubPages();
            }
        }

        private async Task UpdateSubPages()
        {
            // The reloads run one after another rather than in parallel, and each is passed true.
            await dispatchingViewModel.ExecuteLoadItemsCommand(true);
            await orderTakenViewModel.ExecuteLoadItemsCommand(true);
            await completedViewModel.ExecuteLoadItemsCommand(true);
            await cancelledViewModel.ExecuteLoadItemsCommand(true);
        }

        async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            workOrderFilterViewModel.SearchCriteria = searchBar.Text;
            await UpdateSubPages();
        }

        async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // This runs only when the text is cleared after a search was set: it stores the
            // cleared text and reloads, so typing on its own never reloads.
            if (workOrderFilterViewModel.SearchCriteria != null && string.IsNullOrEmpty(searchBar.Text))
            {
                workOrderFilterViewModel.SearchCriteria = searchBar.Text;
                await UpdateSubPages();
            }
        }
    }
}
