/*
 * Shows a multi-select picker popup over a caller's item collection and lets callers await its
 * closing. DisplayAsync waits for the PIN popup to close, pushes a new page, then awaits a task
 * that OnDisappearing completes once either button removes the page.
 */
using System;
using NLog;
using Rg.Plugins.Popup.Pages;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupProvincePicker : PopupPage
    {
        /// <summary>
        /// Completed in OnDisappearing; DisplayAsync awaits its task.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private Task<bool> PopupClosedTask => _taskCompletionSource.Task;
        private MultiPickerViewModel multiPickerViewModel;

        private bool popupResult = false;

        private PopupProvincePicker(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            InitializeComponent();
            // Kept in a field so OnDisappearing can clear the search text.
            BindingContext = multiPickerViewModel = new MultiPickerViewModel(allItemsWithSelection);

            Title = pageType;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Reset before completing, so awaiting callers receive false whichever handler closed
            // the page.
            popupResult = false;
            _taskCompletionSource.SetResult(popupResult);
            multiPickerViewModel.SearchCriteria = null;
        }

        public static async Task<bool> DisplayAsync(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            // Waits for the PIN popup so this one is not pushed while it is open.
            await PopupHolder.Instance.WaitForPINClosed();

            var popup = new PopupProvincePicker(allItemsWithSelection, pageType);
            popup.popupResult = false;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(popup);
            // Resumes only after OnDisappearing sets the result.
            return await popup.PopupClosedTask;
        }

        private async void OnClosePopup(object sender, EventArgs e)
        {
            // Removing the page triggers OnDisappearing, which completes DisplayAsync.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }

        private async void OnConfirm(object sender, EventArgs e)
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.RemovePageAsync(this);
        }

        private void OnDoNothing(object sender, EventArgs e)
        {
        }
    }
}
