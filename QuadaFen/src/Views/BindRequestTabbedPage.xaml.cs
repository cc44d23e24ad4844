/*
 * Shows bind requests in four tabs, each a list view model built with its own code string: the
 * first empty, the others "30", "10" and "20". All four share one filter view model. A search or a
 * confirmed filter change first writes the search text into that shared filter, then reloads the
 * four lists one after another. The filter icon opens a filter page, ignores quick repeat taps,
 * and shows whether an applicant filter is set.
 */
using System;
using System.Threading.Tasks;
using QuadaFen.Controls;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindRequestTabbedPage : STabbedPage
    {
        /// <summary>
        /// Every tab reads this one instance, so setting SerialNumber or Applicant here affects the
        /// next load of each list.
        /// </summary>
        private BindRequestFilterViewModel bindRequestFilterViewModel;

        private BindRequestListViewModel viewModelAll;
        private BindRequestListViewModel viewModelWaitingApproval;
        private BindRequestListViewModel viewModelApproved;
        private BindRequestListViewModel viewModelRejected;

        public BindRequestTabbedPage()
        {
            Logger.o.Info("BindRequestTabbedPage");
            InitializeComponent();

            bindRequestFilterViewModel = new BindRequestFilterViewModel();

            viewModelAll = new BindRequestListViewModel("", bindRequestFilterViewModel);
            viewModelWaitingApproval = new BindRequestListViewModel("30", bindRequestFilterViewModel);
            viewModelApproved = new BindRequestListViewModel("10", bindRequestFilterViewModel);
            viewModelRejected = new BindRequestListViewModel("20", bindRequestFilterViewModel);

            // Tabs appear in the order of these Add calls.
            Children.Add(new BindRequestListPage(viewModelAll));
            Children.Add(new BindRequestListPage(viewModelWaitingApproval));
            Children.Add(new BindRequestListPage(viewModelApproved));
            Children.Add(new BindRequestListPage(viewModelRejected));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }



        /// <summary>
        /// The search text is copied into the filter before any load so that each load sees it. If
        /// one load throws, the loads after it do not run.
        /// </summary>
        private async Task UpdateSubPages()
        {
            bindRequestFilterViewModel.SerialNumber = searchBar.Text;
            await viewModelAll.ExecuteLoadItemsCommand(true);
            await viewModelWaitingApproval.ExecuteLoadItemsCommand(true);
            await viewModelApproved.ExecuteLoadItemsCommand(true);
            await viewModelRejected.ExecuteLoadItemsCommand(true);
        }
        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // https://forums.xamarin.com/discussion/83700/searchbar-in-xamarin-forms-search-on-clear-clicking-x
            if (bindRequestFilterViewModel.SerialNumber != null && string.IsNullOrEmpty(searchBar.Text))
            {
                await UpdateSubPages();
            }
        }
        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            await UpdateSubPages();
        }

        /// <summary>
        /// This stays null until the first tap, so the first tap always passes.
        /// </summary>
        DateTime? lastTapTime = null;
        private async void FilterIcon_Clicked(object sender, EventArgs e)
        {
            // Taps at 10.0 s, 10.3 s and 10.6 s: the second is dropped, and because a dropped tap
            // leaves lastTapTime unchanged, the third passes.
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now) // 不到 0.5 秒就 reject
                    return;
            }
            lastTapTime = DateTime.Now;

            // The icon and the lists change only when the page returns true.
            if (await BindRequestFilterPage.DisplayAsync(bindRequestFilterViewModel))
            {
                // The icon reflects only Applicant; other filter fields leave it unchanged.
                if (string.IsNullOrEmpty(bindRequestFilterViewModel.Applicant))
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
    }
}
