using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCountryPicker : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Controls

        #endregion

        #region Private Fields

        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();

        private bool popupResult;

        #endregion

        #region Public Fields

        #endregion

        #region Constructor

        //Constructor, take in the items from parent view
        private PopupCountryPicker(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            InitializeComponent();

            BindingContext = multiPickerViewModel = new MultiPickerViewModel(allItemsWithSelection);

            Title = pageType;
        }
        #endregion

        #region Properties

        //How the overriden PopUpClosed returns a bool to the async call in parent
        private Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        #endregion

        #region Protected Methods

        //Overrides the default OnDisappearing method so we can trigger the async call in parent
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Every way of closing ends here, so the awaited value is always false.
            popupResult = false;
            // SetResult may run only once per TaskCompletionSource, so each DisplayAsync call
            // creates a fresh popup and each caller gets its own task.
            _taskCompletionSource.SetResult(popupResult);
            multiPickerViewModel.SearchCriteria = null;
        }

        #endregion

        MultiPickerViewModel multiPickerViewModel;
        //Make this first call async to be able to wait for the PopupClosedTask
        public static async Task<bool> DisplayAsync(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            // The picker is not pushed until this wait completes.
            await PopupHolder.Instance.WaitForPINClosed();

            var popup = new PopupCountryPicker(allItemsWithSelection, pageType);
            popup.popupResult = false;

            // The returned task completes only after the page disappears, not when the push
            // finishes.
            await PopupNavigation.Instance.PushAsync(popup, true);
            // Wait for it to be closed then return the result
            return await popup.PopupClosedTask;
        }

        #region Event Handlers

        private async void OnClosePopup(object sender, EventArgs e)
        {
            // Close popup since we don't need to return anything
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>
        /// Removing the page triggers OnDisappearing, which completes the task DisplayAsync is
        /// awaiting.
        /// </summary>
        private async void OnConfirm(object sender, EventArgs e)
        {
                // Close popup since we're done
                await PopupNavigation.Instance.RemovePageAsync(this);
        }

        private void OnDoNothing(object sender, EventArgs e)
        {
            //Doesn't do anything, but prevents the PopUp from being closed when clicking on the Stacklayout part of the pop up.
        }

        #endregion
    }
}
