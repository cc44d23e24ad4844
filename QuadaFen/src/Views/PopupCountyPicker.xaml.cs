/*
 * Shows a popup where the user picks from a shared item collection through a bound
 * MultiPickerViewModel. DisplayAsync waits for the PIN popup to close, pushes a new page, then
 * awaits a TaskCompletionSource that OnDisappearing completes, so callers resume only once the
 * page leaves.
 */
using System;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Services;
using QuadaFen.ViewModels;
using QuadaFen.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Services;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupCountyPicker : Rg.Plugins.Popup.Pages.PopupPage
    {
        TaskCompletionSource<bool> _taskCompletionSource;
        readonly MultiPickerViewModel multiPickerViewModel;
        private bool popupResult;
        private Task<bool> PopupClosedTask { get { return _taskCompletionSource.Task; } }

        /// <summary>
        /// Private, so pages come only from DisplayAsync, each with a fresh completion source.
        /// </summary>
        PopupCountyPicker(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            _taskCompletionSource = new TaskCompletionSource<bool>();
            InitializeComponent();
            BindingContext = multiPickerViewModel = new MultiPickerViewModel(allItemsWithSelection);
            Title = pageType;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            popupResult = false;
            // SetResult throws if called twice, so this relies on OnDisappearing running once per
            // page.
            _taskCompletionSource.SetResult(popupResult);
            multiPickerViewModel.SearchCriteria = null;
        }

        public static async Task<bool> DisplayAsync(FullyObservableCollection<MultPickerItem> allItemsWithSelection, string pageType)
        {
            await PopupHolder.Instance.WaitForPINClosed();
            var popup = new PopupCountyPicker(allItemsWithSelection, pageType);
            popup.popupResult = false;

            await PopupNavigation.Instance.PushAsync(popup);
            // Close and confirm both just remove the page; the value returned here comes from
            // OnDisappearing.
            return await popup.PopupClosedTask;
        }

        async void OnClosePopup(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        async void OnConfirm(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>
        /// Empty handler that absorbs the event without acting.
        /// </summary>
        void OnDoNothing(object sender, EventArgs e)
        { }

    }
}
