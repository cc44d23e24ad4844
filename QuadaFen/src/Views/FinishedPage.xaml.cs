/*
 * Shows a work order detail view model as the page's binding context, either passed in or obtained
 * from the shared view model factory by page type and order numbers. The page forwards appearing
 * to the view model and clears the factory when it disappears.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishedPage : ContentPage
    {
        WorkOrderDetailViewModel _viewModel;
        public FinishedPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            // Assigned before InitializeComponent, so bindings created while the XAML loads
            // already see the view model.
            BindingContext = _viewModel = myDetailViewModel;
            InitializeComponent();
        }

        public FinishedPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel), pageType, workOrderNo, workOrderSegmentNo);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Runs on every disappearance, whichever constructor built the page.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }
    }
}
