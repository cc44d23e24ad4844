/*
 * Shows a work-order detail page bound to a view model that comes either from the shared factory,
 * keyed by page type, work order and optional segment number, or from the caller. Showing the page
 * forwards to the view model, and hiding it clears the factory.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchingPage : ContentPage
    {
        WorkOrderDetailViewModel _viewModel;
        public DispatchingPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel), pageType, workOrderNo, workOrderSegmentNo);
            InitializeComponent();
        }

        public DispatchingPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            BindingContext = _viewModel = myDetailViewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs after the base handler, on either constructor's view model.
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Runs on every disappearance, even when the caller supplied the view model.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }
    }
}
