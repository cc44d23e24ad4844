/*
 * Code-behind that fills a compiled XAML resource dictionary from its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            // Without this call the dictionary holds no resources.
            InitializeComponent();
        }
    }
}
