using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        private readonly NoticesViewModel _viewModel;

        /// <summary>
        /// One tab of NotificationsListPage: the notices of one type.
        /// </summary>
        public NotificationsPage(NoticesViewModel viewModel)
        {
            Logger.o.Info("NotificationsPage(" + viewModel.PageType + ")");
            InitializeComponent();
            BindingContext = _viewModel = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.OnDisappearing();
        }

        async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // One of the last two rows coming into view starts loading the next page.
            if (e.ItemIndex + 2 > _viewModel.Items.Count)
            {
                await _viewModel.OnLoadNextPageCommand();
            }
        }
    }
}
