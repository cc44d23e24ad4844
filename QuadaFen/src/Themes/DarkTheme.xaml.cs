/*
 * Code-behind for a Xamarin.Forms resource dictionary filled from its paired XAML.
 */
namespace QuadaFen.Themes
{
    public partial class DarkTheme : global::Xamarin.Forms.ResourceDictionary
    {
        public DarkTheme()
        {
            // Loads the XAML-declared resources into this dictionary.
            InitializeComponent();
        }
    }
}
