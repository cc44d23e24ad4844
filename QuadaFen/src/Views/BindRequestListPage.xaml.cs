/*
 * Shows a list bound to a view model passed in by the caller, asking it for the next page when the
 * last row appears and passing page-appearing on to it.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindRequestListPage : ContentPage
    {
        private BindRequestListViewModel bindRequestListViewModel;

        public BindRequestListPage(BindRequestListViewModel viewModel)
        {
            Util.Logger.o.Info("BindRequestListPage");

            InitializeComponent();

            BindingContext = bindRequestListViewModel = viewModel;
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Only the last row triggers this: with 20 items, index 19 gives 21 > 20, while index
            // 18 gives 20, which is not greater.
            if ((e.ItemIndex + 2) > bindRequestListViewModel.BindRequestListItems.Count)
            {
                bindRequestListViewModel.LoadNextPageCommand.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs after the base handler so the view model's own appearing logic follows the
            // page's.
            bindRequestListViewModel.OnAppearing();
        }
    }
}
