/*
 * Binds the page to a work order detail view model obtained from the shared factory, forwards
 * appearance to that view model, and clears the factory whenever the page disappears.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemporaryLeftPage : ContentPage
   {
        WorkOrderDetailViewModel _viewModel;
        public TemporaryLeftPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            // The same instance is kept in the field so OnAppearing can reach it.
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel<WorkOrderDetailViewModel>(pageType, workOrderNo, workOrderSegmentNo);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // This runs on every disappearance, not only when the page is closed.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }
   }
}
