/*
 * Builds a tabbed page for one work order: it takes a view model from a shared factory, shows it
 * on a detail tab next to a log tab, and clears the factory when the page disappears.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArrivingDetailPage : Controls.STabbedPage
    {
        public ArrivingDetailPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            var viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel), pageType, workOrderNo,
                workOrderSegmentNo);

            InitializeComponent();

            // The detail tab receives the same view model instance that becomes this page's
            // BindingContext.
            Children.Add(new ArrivingPage(viewModel) { Title = QuadaFen.Resources.AppResources.Detail });

            Children.Add(new WorkOrderLogPage());

            BindingContext = viewModel;
        }

        protected override void OnDisappearing()
        {
            // Clearing runs on every disappearance, including a switch to another page.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }
    }
}
