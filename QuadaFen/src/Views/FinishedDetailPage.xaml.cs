/*
 * Builds a tabbed detail view for a finished work order: a factory supplies a view model chosen by
 * page type and work order numbers, which the page binds and passes to its first tab.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuadaFen.Controls;
using QuadaFen.ViewModels;
using QuadaFen.Models;
using QuadaFen.Resources;


namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishedDetailPage : STabbedPage
    {
        public FinishedDetailPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            var viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel),pageType,workOrderNo,workOrderSegmentNo);

            // Set before InitializeComponent, so bindings declared in the XAML resolve against
            // this view model when created.
            BindingContext = viewModel;

            InitializeComponent();

            Children.Add(new FinishedPage(viewModel) {Title = AppResources.Detail});
            // The other two tabs are built without arguments.
            Children.Add(new FaultPicPage());
            Children.Add(new WorkOrderLogPage());
        }

  
    }
}
