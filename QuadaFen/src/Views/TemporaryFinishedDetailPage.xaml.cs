/*
 * Builds a tabbed work-order detail page: one view model from the factory, chosen by page type,
 * work order number and optional segment, backs both this page and its three child tabs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.ViewModels;
using QuadaFen.Controls;

namespace QuadaFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TemporaryFinishedDetailPage : STabbedPage
    {
        public TemporaryFinishedDetailPage (String pageType, string workOrderNo, String workOrderSegmentNo = null)
        {
            var viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel),
                                                 pageType, workOrderNo, workOrderSegmentNo);
            // Set before InitializeComponent so bindings created while loading the XAML already
            // see this context.
            BindingContext = viewModel;
            
            InitializeComponent();

            // Tabs appear in the order they are added.
            Children.Add(new TemporaryFinishedPage(viewModel){ Title = QuadaFen.Resources.AppResources.Detail });
            Children.Add(new FaultPicPage(viewModel));
            Children.Add(new WorkOrderLogPage(viewModel));
        }

	}
}
