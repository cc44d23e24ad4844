/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using QuadaFen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RepairInfoReadOnlyView : ContentView
    {
        public RepairInfoReadOnlyView()
        {
            // Builds the XAML-declared children; without this call the view stays empty.
            InitializeComponent();
        }
    }
}
