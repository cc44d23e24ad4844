using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportInfoEditableView : ContentView
    {
        /// <summary>
        /// Layout and bindings live in the XAML; the binding context comes from the host page.
        /// </summary>
        public ReportInfoEditableView()
        {
            // Must run first: named elements stay null until the XAML loads.
            InitializeComponent();
        }
    }
}
