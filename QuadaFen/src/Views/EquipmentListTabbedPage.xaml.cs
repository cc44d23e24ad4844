/*
 * Declares a tabbed page derived from STabbedPage, with its XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuadaFen.Controls;
using QuadaFen.Resources;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentListTabbedPage : STabbedPage
    {
        /// <summary>
        /// Only the implicit STabbedPage base constructor runs here; this class adds no setup of
        /// its own.
        /// </summary>
        public EquipmentListTabbedPage()
        {
        }
    }
}
