using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarrantyCardListPage : ContentPage
    {
        private readonly WarrantyCardViewModel warrantyCardViewModel;

        /// <summary>
        /// One tab of WarrantyCardMainPage: the cards of one approval status.
        /// </summary>
        public WarrantyCardListPage(WarrantyCardViewModel viewModel)
        {
            Util.Logger.o.Info("WarrantyCardListPage");
            InitializeComponent();
            BindingContext = warrantyCardViewModel = viewModel;
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // One of the last two rows coming into view starts loading the next page.
            if ((e.ItemIndex + 2) > warrantyCardViewModel.WarrantyCardListItems.Count)
            {
                warrantyCardViewModel.LoadNextPageCommand.Execute(null);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            warrantyCardViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            warrantyCardViewModel.OnDisappearing();
        }
    }
}
