/*
 * Shows a paged list whose data lives in an UnbindListViewModel, which the constructor creates and
 * binds as the page's context. Appearing is passed on to the view model, and scrolling near the
 * end of the list asks it for the next page. The filter button opens a filter page that shares the
 * same view model, then updates the button icon and reloads.
 */
using QuadaFen.Api.Dto;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnbindListPage : ContentPage
    {
        /// <summary>
        /// Stays null until the first accepted filter tap.
        /// </summary>
        DateTime? lastTapTime = null;
        private UnbindListViewModel unbindListViewModel;

        public UnbindListPage()
        {
            Logger.o.Info("UnbindListPage");
            InitializeComponent();
            unbindListViewModel = new UnbindListViewModel();
            BindingContext = unbindListViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            unbindListViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // With 20 items loaded, index 19 gives 21 > 20 and loads the next page, while index 18
            // gives 20 and does not.
            if (e.ItemIndex + 2 > unbindListViewModel.UnbindListItems.Count)
            {
                unbindListViewModel.LoadNextPageCommand.Execute(null);
            }
        }

        private async void FilterIcon_Clicked(object sender, EventArgs e)
        {
            // A tap within 500 ms of the last accepted tap returns before opening a second filter
            // page.
            if (lastTapTime != null)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }
            lastTapTime = DateTime.Now;
            var r = await UnbindListFilterPage.DisplayAsync(unbindListViewModel);
            // The icon and list change only when the filter page returns true.
            if (r)
            {
                // An empty department picks the unfiltered icon, and any other value picks the
                // filtered one.
                if (string.IsNullOrEmpty(unbindListViewModel.UnbindDepartment))
                {
                    FilterIcon.IconImageSource = "toolbar_filter0";
                }
                else
                {
                    FilterIcon.IconImageSource = "toolbar_filter1";
                }
                await unbindListViewModel.ExecuteLoadItemsCommand(true);
            }
        }
    }
}
