/*
 * Wires an approve button to the detail view model's approve command and enabled state.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BindRequestDetailPage : ContentPage
    {
        private void ApplyApproveBindings(Button btnApprove)
        {
            // The button takes the inherited binding context as its own, so the following paths
            // resolve against that object.
            btnApprove.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            btnApprove.SetBinding(Button.CommandProperty, new Binding(nameof(BindRequestDetailViewModel.ApproveCommand)));
            btnApprove.SetBinding(Button.CommandParameterProperty, new Binding("."));
            // TwoWay writes changes to the button's IsEnabled back into IsButtonEnabled.
            btnApprove.SetBinding(VisualElement.IsEnabledProperty, new Binding(nameof(BindRequestDetailViewModel.IsButtonEnabled), BindingMode.TwoWay));
        }
    }
}
