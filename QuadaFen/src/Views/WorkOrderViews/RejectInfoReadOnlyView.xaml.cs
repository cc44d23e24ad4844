/*
 * Code-behind for a Xamarin.Forms view built entirely from its compiled XAML, adding no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RejectInfoReadOnlyView : ContentView
    {
        public RejectInfoReadOnlyView()
        {
            // Builds the XAML-defined children; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
