using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    /// <summary>
    /// Download progress: shows msg while the bar fills, then successMsg and a button that closes
    /// it. At most one is shown; Close removes it from code.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupProgress : PopupPage
    {
        private static PopupProgress current;
        private readonly string successMessage;

        private PopupProgress(string title, string msg, string successMsg)
        {
            InitializeComponent();
            TitleLabel.Text = title;
            MessageLabel.Text = msg;
            successMessage = successMsg;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await DownloadProgressBar.ProgressTo(1, 800, Easing.Linear);
            MessageLabel.Text = successMessage;
            CloseButton.IsVisible = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (current == this)
            {
                current = null;
            }
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            await Close();
        }

        /// <summary>
        /// Shows the popup and returns once it is up. With flag true it first waits for an open
        /// PIN prompt to close.
        /// </summary>
        public static async Task DisplayAsync(string title, string msg, string successMsg, bool flag = false)
        {
            if (flag)
            {
                await PopupHolder.Instance.WaitForPINClosed();
            }
            await Close();
            current = new PopupProgress(title, msg, successMsg);
            await PopupNavigation.Instance.PushAsync(current);
        }

        public static async Task Close()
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
