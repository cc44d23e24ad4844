/*
 * Builds a two-tab page for one work order: a work-order detail view model is fetched from the
 * shared factory by page type and order numbers, then bound here and handed to the detail tab. The
 * factory is cleared when the page disappears.
 */
using QuadaFen.Controls;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeparturingDetailPage : STabbedPage
    {
        public DeparturingDetailPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            var viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel), pageType, workOrderNo, workOrderSegmentNo);
            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // as the page loads.
            BindingContext = viewModel;
            InitializeComponent();
            Children.Add(new DeparturingPage(viewModel) { Title = QuadaFen.Resources.AppResources.Detail });
            // The log tab is built without the view model.
            Children.Add(new WorkOrderLogPage());
        }

        protected override void OnDisappearing()
        {
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }

    }
}
