using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupAlert : PopupPage
    {
        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private bool popupResult;
        private Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        private PopupAlert(string title, string msg, string accept, string cancel)
        {
            InitializeComponent();
            TitleLabel.Text = title;
            TitleLabel.IsVisible = !string.IsNullOrEmpty(title);
            MessageLabel.Text = msg;
            MessageLabel.IsVisible = !string.IsNullOrEmpty(msg);
            AcceptButton.Text = accept;
            // With no cancel text the alert has the single accept button across the whole row.
            CancelButton.Text = cancel;
            CancelButton.IsVisible = cancel != null;
            if (cancel == null)
            {
                Grid.SetColumn(AcceptButton, 0);
                Grid.SetColumnSpan(AcceptButton, 2);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Any close, the back button included, completes the caller's task; only the accept
            // button sets the result to true.
            _taskCompletionSource.TrySetResult(popupResult);
        }

        private async void Accept_Clicked(object sender, EventArgs e)
        {
            popupResult = true;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            popupResult = false;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        private static async Task<bool> ShowAsync(string title, string msg, string accept, string cancel, bool waitForPIN)
        {
            // The PIN page shows its own alerts with waitForPIN false, since it would otherwise
            // wait for itself.
            if (waitForPIN)
            {
                await PopupHolder.Instance.WaitForPINClosed();
            }
            var popup = new PopupAlert(title, msg, accept, cancel);
            await PopupNavigation.Instance.PushAsync(popup);
            return await popup.PopupClosedTask;
        }

        /// <summary>
        /// One-button alert; completes when the button closes it. With flag true it first waits
        /// for an open PIN prompt to close.
        /// </summary>
        public static async Task Display(string title, string msg, string button, bool flag = false)
        {
            await ShowAsync(title, msg, button, null, flag);
        }

        /// <summary>
        /// Two-button alert; true when the accept button closed it.
        /// </summary>
        public static Task<bool> DisplayAsync(string title, string msg, string accept, string cancel)
        {
            return ShowAsync(title, msg, accept, cancel, true);
        }
    }
}
