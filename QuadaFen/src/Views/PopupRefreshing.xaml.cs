using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    /// <summary>
    /// Spinner over the page while a view model talks to the server.
    /// At most one is shown: DisplayAsync while it is up does nothing, and Close when it is not
    /// up does nothing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupRefreshing : PopupPage
    {
        private static PopupRefreshing current;

        private PopupRefreshing()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Also covers removal by anyone else (e.g. all popups cleared at logout).
            if (current == this)
            {
                current = null;
            }
        }

        public static async Task DisplayAsync()
        {
            if (current != null)
            {
                return;
            }
            current = new PopupRefreshing();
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
