/*
 * Page code-behind whose constructor builds its elements from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationCodePage
    {
        public VerificationCodePage()
        {
            InitializeComponent();
        }
    }
}
