/*
 * Builds a tabbed warranty-card detail page whose three child tabs and the page itself are all
 * given one shared WarrantyCardDetailViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.ViewModels;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarrantyCardDetailPage : Controls.STabbedPage
    {
        public WarrantyCardDetailPage()
        {
            InitializeComponent();
            // A single instance is created here and passed to every tab, so they work with the
            // same object.
            WarrantyCardDetailViewModel viewModel = new WarrantyCardDetailViewModel();
            this.Children.Add(new WarrantyInfoPage(viewModel));
            this.Children.Add(new WarrantyMachineInfoPage(viewModel));
            this.Children.Add(new WarrantyCustomerInfoPage(viewModel));
            this.BindingContext = viewModel;
        }
    }
}
