/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartScanInfoOperationView : ContentView
    {
        public PartScanInfoOperationView()
        {
            // Builds the XAML-declared children; named elements stay null until this returns.
            InitializeComponent();
        }
    }
}
