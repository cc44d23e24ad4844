/*
 * Defines a ContentView with no behaviour of its own; its constructor only builds the layout from
 * its XAML-compiled markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views.WorkOrderViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderInfoReadOnlyView : ContentView
    {
        public WorkOrderInfoReadOnlyView()
        {
            InitializeComponent();
        }
    }
}
