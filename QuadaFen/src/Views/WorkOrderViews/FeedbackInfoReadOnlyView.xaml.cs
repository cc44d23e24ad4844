/*
 * Code-behind for a XAML content view; its constructor just builds the compiled markup and adds no
 * logic.
 */
using Xamarin.Forms;
using QuadaFen.Resources;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedbackInfoReadOnlyView : ContentView
    {
        public FeedbackInfoReadOnlyView()
        {
            // Builds the child elements declared in XAML, so named elements stay unset until this
            // call runs.
            InitializeComponent();
        }
    }
}
