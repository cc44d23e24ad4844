/*
 * Hosts a work-order detail view model that is either passed in or obtained from the shared
 * factory by page type and work order numbers; the page forwards appearing to that view model and
 * clears the factory when it disappears.
 */
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeparturingPage : ContentPage
    {
        private WorkOrderDetailViewModel _viewModel;

        public DeparturingPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            // Setting the binding context before InitializeComponent lets XAML bindings resolve
            // against the view model as the page loads.
            BindingContext = _viewModel = myDetailViewModel;
            InitializeComponent();
        }

        public DeparturingPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel),pageType, workOrderNo, workOrderSegmentNo);
            InitializeComponent();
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
