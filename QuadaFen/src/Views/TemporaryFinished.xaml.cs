/*
 * Shows a work order's details in a Xamarin.Forms page, using a view model that is either passed
 * in or fetched from the shared ViewModelFactory by page type and work order numbers. Appearing
 * forwards to the view model's OnAppearing, and disappearing clears the factory.
 */
using QuadaFen.ViewModels;
using QuadaFen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemporaryFinishedPage : ContentPage
    {
        private WorkOrderDetailViewModel _viewModel;

        public TemporaryFinishedPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            InitializeComponent();

            BindingContext = _viewModel = myDetailViewModel;
        }

        public TemporaryFinishedPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            // Here the binding context is set before InitializeComponent, the reverse of the other
            // constructor.
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel(
                typeof(WorkOrderDetailViewModel), pageType, workOrderNo, workOrderSegmentNo);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // This runs on every disappearance, even when the view model was passed in rather than
            // fetched from the factory.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }
    }
}
