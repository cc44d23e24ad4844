/*
 * Shows a filter popup bound to the caller's unbind-list view model and lets the caller await
 * whether the user committed. DisplayAsync pushes a new page, the buttons set a result flag and
 * remove the page, and OnDisappearing completes the awaited task with that flag.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnbindListFilterPage : PopupPage {
        /// <summary>
        /// Each page gets its own source, completed once in OnDisappearing.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private Boolean popupResult;
        private readonly UnbindListViewModel unbindListViewModel;
        private Task<bool> PopupClosedTask { get { return _taskCompletionSource.Task; } }

        /// <summary>
        /// Private, so pages are only created through DisplayAsync.
        /// </summary>
        private UnbindListFilterPage(UnbindListViewModel viewModel) {
            Logger.o.Info("UnbindListFilterPage");
            InitializeComponent();
            BindingContext = unbindListViewModel = viewModel;
            popupResult = false;
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();
            // The flag stays false unless Commit was clicked, so a close by any other path reports
            // false.
            _taskCompletionSource.SetResult(popupResult);
        }

        private async void Cancel_Clicked(System.Object sender, System.EventArgs e) {
            popupResult = false;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        private async void Commit_Clicked(System.Object sender, System.EventArgs e) {
            popupResult = true;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }


        public static async Task<bool> DisplayAsync(UnbindListViewModel unbindListViewModel) {
            // Waits so this popup is not pushed while the PIN popup is still open.
            await Services.PopupHolder.Instance.WaitForPINClosed();
            UnbindListFilterPage popup = new UnbindListFilterPage(unbindListViewModel);
            popup.popupResult = false;
            await PopupNavigation.Instance.PushAsync(popup);
            // Resolves only when the page disappears, not when PushAsync returns.
            return await popup.PopupClosedTask;
        }
    }
}
