using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    /// <summary>
    /// Runs a piece of work under a progress popup. The work reports through UpdateProgress and
    /// ends with SetResult, which closes the popup and completes DisplayAsync with that value.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupActivity : PopupPage
    {
        private readonly TaskCompletionSource<bool> _taskCompletionSource = new TaskCompletionSource<bool>();

        private PopupActivity()
        {
            InitializeComponent();
        }

        /// <summary>
        /// progress is a fraction; values past 1 (the final 100) show a full bar.
        /// </summary>
        public void UpdateProgress(double progress)
        {
            ActivityProgressBar.Progress = Math.Min(Math.Max(progress, 0), 1);
        }

        public void SetResult(bool result)
        {
            _taskCompletionSource.TrySetResult(result);
        }

        public static async Task<bool> DisplayAsync(Action<PopupActivity> work)
        {
            var popup = new PopupActivity();
            await PopupNavigation.Instance.PushAsync(popup);
            work(popup);
            var result = await popup._taskCompletionSource.Task;
            await PopupNavigation.Instance.RemovePageAsync(popup);
            return result;
        }
    }
}
