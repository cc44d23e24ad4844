/*
 * Shows a list of service letters bound to a view model, loading the next page as the list scrolls
 * to its end and opening a query page from the search bar. The depth recorded on appearing lets
 * the search handler skip presses once a page sits above this one.
 */
using System;
using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceLetterListPage : ContentPage
    {
        public int CurrentPageLevel { get; set; }

        private ViewModels.ServiceLetterViewModel _viewModel;

        public ServiceLetterListPage()
        {
            Logger.o.Info("ServiceLetterListPage");
            InitializeComponent();
            _viewModel = new ViewModels.ServiceLetterViewModel();
            BindingContext = _viewModel;
            Logger.o.Info(_viewModel.Items.Count);     
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.OnDisappearing();
        }

        async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Fires only for the last item: with 20 items, index 19 gives 21 > 20 and loads, while
            // index 18 gives 20 and does not.
            if (e.ItemIndex + 2 > _viewModel.Items.Count)
            {
                await _viewModel.OnLoadNextPageCommand();
            }
        }


        async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            Logger.o.Info("ServiceLetterQueryPage SearchBar_ButtonPressed");
            // A deeper stack means the query page, or another page, is already pushed, so a
            // repeated press does not push a second copy.
            if (Shell.Current.Navigation.NavigationStack.Count > CurrentPageLevel)
            {
                return;
            }
            await Shell.Current.GoToAsync("ServiceLetterQueryPage");
        }


    }


}
