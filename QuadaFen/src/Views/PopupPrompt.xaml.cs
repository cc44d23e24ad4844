using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPrompt : PopupPage
    {
        private readonly TaskCompletionSource<string> _taskCompletionSource = new TaskCompletionSource<string>();
        private string popupResult;
        private Task<string> PopupClosedTask => _taskCompletionSource.Task;

        private PopupPrompt(string title, string msg, string accept)
        {
            InitializeComponent();
            TitleLabel.Text = title;
            InputEditor.Placeholder = msg;
            if (accept != null)
            {
                AcceptButton.Text = accept;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Null unless the accept button closed the prompt, so callers can tell a cancel from
            // an empty answer.
            _taskCompletionSource.TrySetResult(popupResult);
        }

        private async void Accept_Clicked(object sender, EventArgs e)
        {
            popupResult = InputEditor.Text ?? string.Empty;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            popupResult = null;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>
        /// Asks for a line of text under title, with msg as the hint and third (when given) as the
        /// accept button's text. Returns the text typed, or null on cancel.
        /// </summary>
        public static async Task<string> DisplayAsync(string title, string msg, string third = null)
        {
            var popup = new PopupPrompt(title, msg, third);
            await PopupNavigation.Instance.PushAsync(popup);
            return await popup.PopupClosedTask;
        }
    }
}
