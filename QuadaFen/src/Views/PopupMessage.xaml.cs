/*
 * Shows a title and optional message with one close button, and lets the caller await the close:
 * DisplayAsync pushes the page, then waits on a task that OnDisappearing completes, whatever
 * removed the page.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupMessage : PopupPage
    {
        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        private PopupMessage(string title, string msg)
        {
            InitializeComponent();
            TitleLabel.Text = title;
            MessageLabel.Text = msg;
            // A null or empty message hides its label, leaving only the title.
            MessageLabel.IsVisible = !string.IsNullOrEmpty(msg);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // TrySetResult does not throw if the page disappears again, and the value is always
            // true, so callers learn only that it closed.
            _taskCompletionSource.TrySetResult(true);
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>
        /// Shows a message with one close button; completes when the popup has closed.
        /// </summary>
        public static async Task DisplayAsync(string title, string msg)
        {
            var popup = new PopupMessage(title, msg);
            await PopupNavigation.Instance.PushAsync(popup);
            await popup.PopupClosedTask;
        }
    }
}
