/*
 * Xamarin.Forms view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartScanInfoListView : ContentView
    {
        public PartScanInfoListView()
        {
            // Builds the XAML-defined child elements; without it the view stays empty.
            InitializeComponent();
        }
    }
}
