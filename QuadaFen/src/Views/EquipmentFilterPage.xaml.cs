/*
 * Shows a filter popup for the equipment list that edits the caller's EquipmentFilterViewModel in
 * place and returns whether the user committed. Machine types are a multi-choice set and bound
 * status is a single choice, both coded by each button's ClassId. ChangeOptionBackground paints
 * the buttons after every change and on a theme change. DisplayAsync waits for PopupHolder, pushes
 * a new page and awaits the task that OnDisappearing completes with popupResult.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentFilterPage : PopupPage
    {
        /// <summary>
        /// This is completed once, in OnDisappearing, and a TaskCompletionSource cannot be
        /// completed twice, so each display needs a new page.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private bool popupResult;
        private readonly EquipmentFilterViewModel equipmentFilterViewModel;
        private Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        private EquipmentFilterPage(EquipmentFilterViewModel viewModel)
        {
            Logger.o.Info("EquipmentFilterPage");
            InitializeComponent();
            // The caller's view model is edited in place; only the result tells it to reload.
            BindingContext = equipmentFilterViewModel = viewModel;
            popupResult = false;
            // Painted here so the buttons match the values the view model already holds when the
            // popup opens.
            ChangeOptionBackground();
            // The option colours are assigned in code, so a theme change repaints them.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", (sender) =>
            {
                ChangeOptionBackground();
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            equipmentFilterViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The view model is told about the close before the result is handed back to
            // DisplayAsync.
            equipmentFilterViewModel.OnDisAppearing();
            // Runs on any close, including a background tap, which leaves popupResult false.
            _taskCompletionSource.SetResult(popupResult);
        }

        /// <summary>
        /// Highlights the chosen machine types and the chosen bound status; the option's code is
        /// its ClassId.
        /// </summary>
        private void ChangeOptionBackground()
        {
            // Every child of both grids is cast to Button, so the grids may hold only buttons.
            foreach (var child in MachineTypeGrid.Children)
            {
                SetOptionColor((Button)child, equipmentFilterViewModel.MachineTypes.Contains(child.ClassId));
            }
            foreach (var child in BoundStatusGrid.Children)
            {
                SetOptionColor((Button)child, equipmentFilterViewModel.EquipmentBoundStatus == child.ClassId);
            }
        }

        /// <summary>
        /// Each of the six resource keys must hold a Color in the application resources for the
        /// casts to succeed.
        /// </summary>
        private static void SetOptionColor(Button button, bool isSelected)
        {
            var current = Application.Current;
            button.TextColor = (Color)current.Resources[isSelected ? "EquipmentFilterSelectColor" : "EquipmentFilterUnSelectColor"];
            button.BorderColor = (Color)current.Resources[isSelected ? "EquipmentFilterSelectBrColor" : "EquipmentFilterUnSelectBrColor"];
            button.BackgroundColor = (Color)current.Resources[isSelected ? "EquipmentFilterSelectBgColor" : "EquipmentFilterUnSelectBgColor"];
        }

        private void MachineType_Clicked(object sender, EventArgs e)
        {
            // Each tap adds the type to the list or takes it out again.
            var machineType = ((Button)sender).ClassId;
            // List.Remove returns false when the type was absent, and only then is it added;
            // tapping a button with ClassId "A" twice leaves the list without "A".
            if (!equipmentFilterViewModel.MachineTypes.Remove(machineType))
            {
                equipmentFilterViewModel.MachineTypes.Add(machineType);
            }
            ChangeOptionBackground();
        }

        private void BoundStatus_Clicked(object sender, EventArgs e)
        {
            // Bound status holds one code, so choosing a button replaces the previous choice.
            equipmentFilterViewModel.EquipmentBoundStatus = ((Button)sender).ClassId;
            ChangeOptionBackground();
        }

        /// <summary>
        /// Clear resets the fields but keeps the popup open; the reset reaches the list only when
        /// Commit follows.
        /// </summary>
        private void Clear_Clicked(object sender, EventArgs e)
        {
            // Every field goes back to its default, which the list page shows as no filter.
            equipmentFilterViewModel.UserId = string.Empty;
            equipmentFilterViewModel.UserName = string.Empty;
            equipmentFilterViewModel.MachineModelId = string.Empty;
            equipmentFilterViewModel.MachineModelName = string.Empty;
            equipmentFilterViewModel.MachineTypes.Clear();
            equipmentFilterViewModel.TotalHoursMin = 0;
            equipmentFilterViewModel.TotalHoursMax = 0;
            // The bound-status button whose ClassId is "All", if there is one, becomes the
            // highlighted one.
            equipmentFilterViewModel.EquipmentBoundStatus = "All";
            equipmentFilterViewModel.LocationCode = string.Empty;
            equipmentFilterViewModel.LocationName = string.Empty;
            // The check marks in the three picker lists are cleared as well, to agree with the
            // emptied id and name fields.
            foreach (MultPickerItem item in equipmentFilterViewModel.UserList)
            {
                item.IsChecked = false;
            }
            foreach (MultPickerItem item in equipmentFilterViewModel.EquipmentModelList)
            {
                item.IsChecked = false;
            }
            foreach (MultPickerItem item in equipmentFilterViewModel.CountryList)
            {
                item.IsChecked = false;
            }
            // The fields were changed in code, so the buttons are repainted here.
            ChangeOptionBackground();
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            popupResult = false;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        private async void Commit_Clicked(object sender, EventArgs e)
        {
            // Set before removal, because removing the page triggers OnDisappearing, which reads
            // it.
            popupResult = true;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        public static async Task<bool> DisplayAsync(EquipmentFilterViewModel equipmentFilterViewModel)
        {
            // The push waits until PopupHolder's WaitForPINClosed task finishes.
            await PopupHolder.Instance.WaitForPINClosed();
            var popup = new EquipmentFilterPage(equipmentFilterViewModel);
            await PopupNavigation.Instance.PushAsync(popup);
            return await popup.PopupClosedTask;
        }
    }
}
