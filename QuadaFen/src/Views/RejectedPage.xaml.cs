/*
 * Displays a work order detail view model through XAML bindings, tells it when the page appears,
 * and clears the shared view model factory when the page disappears.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RejectedPage : ContentPage
    {
        WorkOrderDetailViewModel _viewModel;
        public RejectedPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            InitializeComponent();
            // The same instance serves as the binding context and the stored field, so OnAppearing
            // acts on the object the XAML is bound to.
            BindingContext = _viewModel = myDetailViewModel;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }
	}
}
