/*
 * Builds a tabbed page of four warranty card list tabs, each with its own view model created with
 * a status label, all sharing one filter view model. Search input goes into that shared filter,
 * then every tab reloads in turn.
 */
using QuadaFen.Controls;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using QuadaFen.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarrantyCardMainPage : STabbedPage
    {
        /// <summary>
        /// Shared by all four tab view models, so a criterion set here reaches each of them.
        /// </summary>
        WarrantyCardFilterViewModel filterViewModel;
        WarrantyCardViewModel viewModelAll;
        WarrantyCardViewModel viewModelPassed;
        WarrantyCardViewModel viewModelFailed;
        WarrantyCardViewModel viewModelReview;

        public WarrantyCardMainPage()
        {
            InitializeComponent();


            filterViewModel = new WarrantyCardFilterViewModel();
            viewModelAll = new WarrantyCardViewModel("All", filterViewModel);
            viewModelPassed = new WarrantyCardViewModel("Approved", filterViewModel);
            viewModelFailed = new WarrantyCardViewModel("Rejected", filterViewModel);
            viewModelReview = new WarrantyCardViewModel("Wait For Approval", filterViewModel);


            Children.Add(new WarrantyCardListPage(viewModelAll));
            Children.Add(new WarrantyCardListPage(viewModelPassed));
            Children.Add(new WarrantyCardListPage(viewModelFailed));
            Children.Add(new WarrantyCardListPage(viewModelReview));
        }

        /// <summary>
        /// Writes the search text into the shared filter before reloading, then reloads the tabs
        /// one after another, each awaited before the next starts.
        /// </summary>
        async Task UpdateSubPages()
        {
            filterViewModel.SearchCriteria = searchBar.Text;

            await viewModelAll.ExecuteLoadItemsCommand(true);
            await viewModelPassed.ExecuteLoadItemsCommand(true);
            await viewModelFailed.ExecuteLoadItemsCommand(true);
            await viewModelReview.ExecuteLoadItemsCommand(true);
        }

        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            await UpdateSubPages();
        }

        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // Reloads only when the bar is emptied after a criterion was set, so clearing a search
            // reloads the lists while typing alone does not.
            if (filterViewModel.SearchCriteria != null)
            {
                if (string.IsNullOrEmpty(searchBar.Text))
                {
                    await UpdateSubPages();
                }
            }
        }
    }
}
