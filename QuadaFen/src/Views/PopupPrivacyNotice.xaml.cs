using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Services;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    /// <summary>
    /// Asks the user to accept the updated privacy notice. DisplayAsync is true only when Agree
    /// closed it; CloseAsync (and any other close) counts as a decline.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPrivacyNotice : PopupPage
    {
        private static PopupPrivacyNotice current;
        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();
        private bool popupResult;

        private PopupPrivacyNotice()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (current == this)
            {
                current = null;
            }
            _taskCompletionSource.TrySetResult(popupResult);
        }

        private async void Accept_Clicked(object sender, EventArgs e)
        {
            popupResult = true;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        private async void Decline_Clicked(object sender, EventArgs e)
        {
            popupResult = false;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        public static async Task<bool> DisplayAsync()
        {
            await PopupHolder.Instance.WaitForPINClosed();
            // A notice already up is not shown twice; the caller of the one showing gets the answer.
            if (current != null)
            {
                return false;
            }
            var popup = current = new PopupPrivacyNotice();
            await PopupNavigation.Instance.PushAsync(popup);
            return await popup._taskCompletionSource.Task;
        }

        public static async Task CloseAsync()
        {
            var popup = current;
            current = null;
            if (popup != null && PopupNavigation.Instance.PopupStack.Contains(popup))
            {
                await PopupNavigation.Instance.RemovePageAsync(popup);
            }
        }
    }
}
