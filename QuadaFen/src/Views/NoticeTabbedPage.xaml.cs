/*
 * Shows notifications in three tabs, each backed by its own view model built with a different
 * category argument. Search bar input is copied into all three view models, which then reload one
 * after another. OnAppearing records how deep the Shell navigation stack is, and the filter icon
 * uses that depth to decide whether it may push the search page.
 */
using QuadaFen.Controls;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsListPage : STabbedPage
    {
        /// <summary>
        /// The same instances are held by the tabs and by the search handlers, so setting
        /// SearchText here changes what each tab loads.
        /// </summary>
        private readonly NoticesViewModel viewModelAll;
        private readonly NoticesViewModel viewModelSystem;
        private readonly NoticesViewModel viewModelProduct;
        /// <summary>
        /// Stack depth captured in OnAppearing, used as the baseline for FilterIcon_Clicked.
        /// </summary>
        private int currentPageLevel;
        public NotificationsListPage()
        {
            InitializeComponent();

            viewModelAll = new NoticesViewModel("All");
            viewModelSystem = new NoticesViewModel("01");
            viewModelProduct = new NoticesViewModel("03");

            // Tabs appear in insertion order: all, then "01", then "03".
            base.Children.Add(new NotificationsPage(viewModelAll));
            base.Children.Add(new NotificationsPage(viewModelSystem));
            base.Children.Add(new NotificationsPage(viewModelProduct));

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Refreshed on every appearance, so coming back from a pushed page resets the
            // baseline.
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;


            QuadaFen.Services.ThemeService.OSThemeService.SetStatusBarBackgroundColor((Color)Xamarin.Forms.Application.Current.Resources["PageBackgroundColor"]);

        }

        private async Task UpdateSubPages()
        {
            // Each reload is awaited before the next starts, so the tabs refresh sequentially
            // rather than in parallel.
            await viewModelAll.ExecuteLoadItemsCommand(true);
            await viewModelSystem.ExecuteLoadItemsCommand(true);
            await viewModelProduct.ExecuteLoadItemsCommand(true);
        }

        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            viewModelAll.SearchText = searchBar.Text;
            viewModelSystem.SearchText = searchBar.Text;
            viewModelProduct.SearchText = searchBar.Text;
            await UpdateSubPages();
        }

        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // Empty or null text clears the filter with null on all three view models instead of
            // passing an empty string.
            if (string.IsNullOrEmpty(searchBar.Text))
            {
                viewModelAll.SearchText = null;
                viewModelSystem.SearchText = null;
                viewModelProduct.SearchText = null;
            }
            else
            {
                viewModelAll.SearchText = searchBar.Text;
                viewModelSystem.SearchText = searchBar.Text;
                viewModelProduct.SearchText = searchBar.Text;
            }

            await UpdateSubPages();

        }

        private async void FilterIcon_Clicked(object sender, EventArgs e)
        {
            // With a baseline of 2 and a current count of 3, a page is already above this one, so
            // the click is ignored and repeated taps don't stack search pages.
            if (Shell.Current.Navigation.NavigationStack.Count > currentPageLevel)
            {
                return;
            }

            Logger.o.Info("Current Page Level" + currentPageLevel.ToString());

            await Shell.Current.Navigation.PushAsync(new SearchNotificationDetailPage());

            Logger.o.Info(Shell.Current.Navigation.NavigationStack.Count);
            Logger.o.Info(Shell.Current.Navigation.NavigationStack[Shell.Current.Navigation.NavigationStack.Count - 1]);
            Logger.o.Info(Shell.Current.Navigation.NavigationStack[Shell.Current.Navigation.NavigationStack.Count - 2]);
            Logger.o.Info(Shell.Current.Navigation.NavigationStack[Shell.Current.Navigation.NavigationStack.Count - 3]);
        }
    }
}
