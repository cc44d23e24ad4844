/*
 * Shows a popup for picking items from a caller-supplied collection and lets the caller await its
 * closing. DisplayAsync waits on PopupHolder, pushes a new instance, then awaits a
 * TaskCompletionSource that OnDisappearing completes. Both close handlers only remove the page, so
 * the awaited result is false either way.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Services;
using QuadaFen.ViewModels;

namespace QuadaFen.Views
{
    public partial class PopupCityPicker : PopupPage
    {
        /// <summary>
        /// Completed in OnDisappearing; its task is what DisplayAsync hands back to the caller.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private MultiPickerViewModel multiPickerViewModel;
        private bool popupResult;
        private Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        private PopupCityPicker(Models.FullyObservableCollection<Models.MultPickerItem> allItemsWithSelection, string pageType)
        {
            InitializeComponent();
            // The page keeps the view model so it can clear the search text once it disappears.
            BindingContext = multiPickerViewModel = new MultiPickerViewModel(allItemsWithSelection);
            Title = pageType;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            popupResult = false;
            // Releases the awaiting DisplayAsync.
            _taskCompletionSource.SetResult(popupResult);
            multiPickerViewModel.SearchCriteria = null;
        }

        public static async Task<bool> DisplayAsync(Models.FullyObservableCollection<Models.MultPickerItem> allItemsWithSelection, string pageType)
        {
           // The popup is not shown until this PopupHolder task finishes.
           await PopupHolder.Instance.WaitForPINClosed();
            var popup = new PopupCityPicker(allItemsWithSelection, pageType);
            popup.popupResult = false;
            await PopupNavigation.Instance.PushAsync(popup);
            // Resumes only after OnDisappearing sets the result.
            return await popup.PopupClosedTask;
        }

        private async void OnClosePopup(object sender, EventArgs e) => await PopupNavigation.Instance.RemovePageAsync(this);
        private async void OnConfirm(object sender, EventArgs e)
        {
            // Closes exactly like OnClosePopup; confirming does not change the returned value.
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
        private void OnDoNothing(object sender, EventArgs e) { }
    }
}
