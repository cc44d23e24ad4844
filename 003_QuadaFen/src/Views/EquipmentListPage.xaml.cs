using QuadaFen.Api.Models;
using QuadaFen.Api.Services;
using QuadaFen.CustomRenders.CustomBorder;
using QuadaFen.Models;
using QuadaFen.ViewModels;
using QuadaFen.Views.Equipment;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentListPage : ContentPage
    {
        private DateTime? lastTapTime;
        EquipmentFilterViewModel filterViewModel;
        EquipmentListViewModel viewModelAll;
        public string EquipmentStatus;
        /// <summary>
        /// One filter model is shared with the list view model, so search and filter changes take
        /// effect on the next load.
        /// </summary>
        public EquipmentListPage()
        {
            Util.Logger.o.Info("EquipmentListPage");
            InitializeComponent();

            filterViewModel = new EquipmentFilterViewModel();
            viewModelAll = new EquipmentListViewModel("All", filterViewModel);
            BindingContext = viewModelAll;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            viewModelAll.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Requests the next page once an item within the last two of the loaded list becomes
            // visible. With 20 items loaded, showing index 18 or 19 gives 20 or 21, which is more
            // than 20, so paging starts before the very end is reached.
            if (e.ItemIndex + 2 > viewModelAll.EquipmentListItems.Count)
            {
                viewModelAll.LoadNextPageCommand.Execute(null);
            }
        }

        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // Only an emptied search box that had criteria applied before triggers a reload here.
            // Ordinary typing waits for the search button, and clearing a box that never searched
            // does nothing.
            if (filterViewModel.SearchCriteria != null && string.IsNullOrEmpty(searchBar.Text))
            { //Cancel
                filterViewModel.SearchCriteria = searchBar.Text;
                await viewModelAll.ExecuteLoadItemsCommand(true);
            }
        }

        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            filterViewModel.SearchCriteria = searchBar.Text;
            await viewModelAll.ExecuteLoadItemsCommand(true);
        }

        /// <summary>
        /// Ignores a second tap within 500 ms of the previous one, so a quick double tap cannot
        /// open two filter dialogs on top of each other. The first tap always passes because
        /// lastTapTime starts null.
        /// </summary>
        async void FilterIcon_Clicked(System.Object sender, System.EventArgs e)
        {
            if (lastTapTime != null)
            {
                if ((lastTapTime.Value.AddMilliseconds(500) > DateTime.Now))
                    return;
            }
            lastTapTime = DateTime.Now;

            // Reloads only when the dialog returns true; otherwise the list and icon are left
            // unchanged.
            if (await EquipmentFilterPage.DisplayAsync(filterViewModel))
            {
                Util.Logger.o.Info("EquipmentListPageFilter" + filterViewModel.UserName + "id:" + filterViewModel.MachineModelId + "type:" + filterViewModel.MachineType + "totalhourmax:" + filterViewModel.TotalHoursMax.ToString()
+ "total hour min:" + filterViewModel.TotalHoursMin.ToString() + "eqstatus:" + filterViewModel.EquipmentStatus + "location:" + filterViewModel.LocationName);
                // The plain icon is shown only when every filter field is at its default: empty
                // strings, both hour bounds at zero, and bound status "All". Any other value
                // switches to the highlighted icon.
                if (
                    string.IsNullOrEmpty(filterViewModel.UserName) &&
                    string.IsNullOrEmpty(filterViewModel.MachineModelId) &&
                    string.IsNullOrEmpty(filterViewModel.MachineType) &&
                    filterViewModel.TotalHoursMax == 0 &&
                    filterViewModel.TotalHoursMin == 0 &&
                    filterViewModel.EquipmentBoundStatus == "All" &&
                    string.IsNullOrEmpty(filterViewModel.LocationName))
                {
                    FilterIcon.IconImageSource = "toolbar_filter0";
                }
                else
                {
                    FilterIcon.IconImageSource = "toolbar_filter1";
                }

                // The current search box text is applied together with the filter, so a search
                // typed but not yet submitted is part of this reload.
                filterViewModel.SearchCriteria = searchBar.Text;
                await viewModelAll.ExecuteLoadItemsCommand(true);
            }
        }

        /// <summary>
        /// Highlights the tab matching EquipmentStatus and resets the other two. Any value other
        /// than the two checked strings selects the NotConnected tab.
        /// </summary>
        private void ChangeBackground()
        {
            Lane.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusBackgroundColor"]);

            if (EquipmentStatus == "全部")
            {
                All.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusColor"]);
                All.TextColor = ((Color)Application.Current.Resources["SecondButtonTextSelectedColor"]);

                Connected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                Connected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);

                NotConnected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                NotConnected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);
            }
            else if (EquipmentStatus == "已连接")
            {
                Connected.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusColor"]);
                Connected.TextColor = ((Color)Application.Current.Resources["SecondButtonTextSelectedColor"]);


                All.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                All.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);

                NotConnected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                NotConnected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);
            }
            else
            {
                NotConnected.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusColor"]);
                NotConnected.TextColor = ((Color)Application.Current.Resources["SecondButtonTextSelectedColor"]);


                All.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                All.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);

                Connected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                Connected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);
            }
        }

        private async void All_Clicked(object sender, EventArgs e)
        {
            // The display status and PageType are set together; ChangeBackground reads
            // EquipmentStatus, and the reload reads PageType.
            EquipmentStatus = "全部";
            ChangeBackground();
            
            viewModelAll.PageType = "All";
            // Tab switches pass false, while search and filter changes pass true.
            await viewModelAll.ExecuteLoadItemsCommand(false);
        }

        private async void Connected_Clicked(object sender, EventArgs e)
        {
            EquipmentStatus = "已连接";
            ChangeBackground();
            
            viewModelAll.PageType = "Y";
            await viewModelAll.ExecuteLoadItemsCommand(false);
        }

        private async void NotConnected_Clicked(object sender, EventArgs e)
        {
            EquipmentStatus = "未连接";
            ChangeBackground();
            
            viewModelAll.PageType = "N";
            await viewModelAll.ExecuteLoadItemsCommand(false);
        }
    }
}
