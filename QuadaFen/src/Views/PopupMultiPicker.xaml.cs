/*
 * Shows a multi-select picker as a popup page and lets a caller await its closing. DisplayAsync
 * first awaits PopupHolder, then builds the page around a view model over the given item
 * collection, pushes it, and awaits a task that OnDisappearing completes with false.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Models;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMultiPicker : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Created per page in the constructor and completed in OnDisappearing; DisplayAsync awaits
        /// it through PopupClosedTask.
        /// </summary>
        TaskCompletionSource<bool> _taskCompletionSource;
        Task<bool> PopupClosedTask => _taskCompletionSource.Task;
        MultiPickerViewModel multiPickerViewModel;

        bool popupResult;

        private PopupMultiPicker(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            _taskCompletionSource = new TaskCompletionSource<bool>();
            InitializeComponent();
            // The view model is kept in a field so OnDisappearing can reset its search criteria.
            BindingContext = multiPickerViewModel = new MultiPickerViewModel(allItemsWithSelection);
            Title = pageType;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            popupResult = false;
            // Releases the await in DisplayAsync; since popupResult is set to false just above,
            // every close reports false.
            _taskCompletionSource.SetResult(popupResult);
            multiPickerViewModel.SearchCriteria = null;
        }

        public static async Task<bool> DisplayAsync(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            await PopupHolder.Instance.WaitForPINClosed();

            PopupMultiPicker popup = new PopupMultiPicker(allItemsWithSelection, pageType);
            popup.popupResult = false;

            await PopupNavigation.Instance.PushAsync(popup, true);

            // Resumes only after the page disappears, for example once OnClosePopup removes it.
            return await popup.PopupClosedTask;
        }

        async void OnClosePopup(object sender, EventArgs e)
        {
            // Removing the page raises OnDisappearing, which completes the task the caller awaits.
            await PopupNavigation.Instance.RemovePageAsync(this, true);
        }

        void OnDoNothing(object sender, EventArgs e)
        {
            // Don't close popup if tap on frame
            return;
        }
    }
}
