using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupToast : PopupPage
    {
        /// <summary>
        /// How long a toast stays up unless it is tapped away first.
        /// </summary>
        private const int DisplayMilliseconds = 2000;

        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        private PopupToast(string msg, string detail)
        {
            InitializeComponent();
            MessageLabel.Text = msg;
            DetailLabel.Text = detail;
            DetailLabel.IsVisible = !string.IsNullOrEmpty(detail);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _taskCompletionSource.TrySetResult(true);
        }

        /// <summary>
        /// Closes the toast at once. AppShell calls it when back is pressed over a toast.
        /// </summary>
        public async void Background_Tapped(object sender, EventArgs e)
        {
            await CloseAsync();
        }

        private async Task CloseAsync()
        {
            // The timer and a tap can both try to close the toast; only the first one removes it.
            if (PopupNavigation.Instance.PopupStack.Contains(this))
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }

        /// <summary>
        /// Shows msg (and detail under it, when given) and completes when the toast has closed,
        /// after DisplayMilliseconds or on a tap.
        /// </summary>
        public static async Task Display(string msg, string detail = null)
        {
            var popup = new PopupToast(msg, detail);
            await PopupNavigation.Instance.PushAsync(popup);
            if (await Task.WhenAny(popup.PopupClosedTask, Task.Delay(DisplayMilliseconds)) != popup.PopupClosedTask)
            {
                await Device.InvokeOnMainThreadAsync(popup.CloseAsync);
            }
            await popup.PopupClosedTask;
        }
    }
}
