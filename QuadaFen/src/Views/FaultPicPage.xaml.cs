/*
 * XAML-compiled page whose second constructor binds its controls to a supplied
 * WorkOrderDetailViewModel.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaultPicPage : ContentPage
    {
        public FaultPicPage()
        {
            InitializeComponent();
        }

        public FaultPicPage(WorkOrderDetailViewModel _viewModel)
        {
            // Assigned first, so bindings created during InitializeComponent already see this view
            // model.
            BindingContext = _viewModel;
            InitializeComponent();
        }
    }
}
