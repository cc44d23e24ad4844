using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    /// <summary>
    /// Spinner over an H5 page while its WebView loads; the page shows through.
    /// At most one is shown: DisplayAsync while it is up does nothing, and Close when it is not
    /// up does nothing.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupH5Refreshing : PopupPage
    {
        private static PopupH5Refreshing current;

        private PopupH5Refreshing()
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
            current = new PopupH5Refreshing();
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
