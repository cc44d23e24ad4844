/*
 * Shows a popup that edits the caller's BindRequestFilterViewModel and reports whether the user
 * committed it. DisplayAsync waits for PopupHolder, pushes a new page and awaits a task that
 * OnDisappearing completes with popupResult. The Commit and Cancel buttons set popupResult before
 * removing the page.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindRequestFilterPage : PopupPage
    {
        /// <summary>
        /// A TaskCompletionSource can be completed only once, so every display builds a new page.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private bool popupResult;
        private readonly BindRequestFilterViewModel bindRequestFilterViewModel;
        private Task<bool> PopupClosedTask { get { return _taskCompletionSource.Task; } }

        private BindRequestFilterPage(BindRequestFilterViewModel viewModel)
        {
            Logger.o.Info("BindRequestFilterPage");
            InitializeComponent();
            // The caller's view model is edited in place; only the result tells it to reload.
            BindingContext = bindRequestFilterViewModel = viewModel;
            popupResult = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Runs on any close, including a background tap, which leaves popupResult false.
            _taskCompletionSource.SetResult(popupResult);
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

        /// <summary>
        /// Gives true only after Commit; Cancel or any other close gives false, and the caller
        /// reads the chosen filter from its own view model.
        /// </summary>
        public static async Task<bool> DisplayAsync(BindRequestFilterViewModel bindRequestFilterViewModel)
        {
            await Services.PopupHolder.Instance.WaitForPINClosed();
            BindRequestFilterPage popup = new BindRequestFilterPage(bindRequestFilterViewModel);
            await PopupNavigation.Instance.PushAsync(popup);
            // PushAsync returns once the popup is shown, but this await lasts until the popup
            // disappears.
            return await popup.PopupClosedTask;
        }
    }
}
