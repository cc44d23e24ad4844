/*
 * Shows a rejected work order as two tabs: a detail tab that shares the page's factory-supplied
 * view model, and a log tab.
 */
using QuadaFen.Controls;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RejectedDetailPage : STabbedPage
    {
        public RejectedDetailPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            var viewModel = ViewModelFactory.Factory.GetViewModel<WorkOrderDetailViewModel>(pageType, workOrderNo, workOrderSegmentNo);

            BindingContext = viewModel;
            InitializeComponent();

            // The same view model instance serves as this page's binding context and the detail
            // tab's, so both see the same state.
            this.Children.Add(new RejectedPage(viewModel) { Title = QuadaFen.Resources.AppResources.Detail });
            this.Children.Add(new WorkOrderLogPage());
        }

        protected override void OnDisappearing()
        {
            // This runs on every disappearance, including when another page is pushed over this
            // one, not only when it is popped.
            ViewModelFactory.Factory.Clear();

            base.OnDisappearing();
        }
    }
}
