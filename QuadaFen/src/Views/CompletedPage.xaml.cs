using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletedPage : ContentPage
    {
        private readonly WorkOrderDetailViewModel _viewModel;

        /// <summary>
        /// The detail tab of CompletedDetailPage, sharing the tabbed page's view model.
        /// </summary>
        public CompletedPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            // Set before InitializeComponent so the compiled bindings resolve against this view
            // model as soon as the XAML is loaded.
            BindingContext = _viewModel = myDetailViewModel;
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}
