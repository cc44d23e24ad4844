/*
 * Builds a tabbed page for a completed work order: one view model from the shared factory is bound
 * to the page and passed to three tabs, and the factory is cleared when the page disappears.
 */
using QuadaFen.Controls;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletedDetailPage : STabbedPage
    {
        public CompletedDetailPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            WorkOrderDetailViewModel vm = ViewModelFactory.Factory.GetViewModel<WorkOrderDetailViewModel>(pageType, workOrderNo, workOrderSegmentNo);
            BindingContext = vm;
            InitializeComponent();
            // The same view model is shared by all three tabs.
            Children.Add(new CompletedPage(vm){Title = AppResources.Detail});
            Children.Add(new FaultPicPage(vm));
            Children.Add(new WorkOrderLogPage(vm));
        }
        protected override void OnDisappearing()
        {
            // Also runs when another page is pushed over this one.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }
    }
}
