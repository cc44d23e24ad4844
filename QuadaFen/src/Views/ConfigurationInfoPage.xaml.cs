/*
 * A page whose controls are built from compiled XAML and bound to the equipment detail view model
 * that the caller passes in.
 */
using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurationInfoPage : ContentPage
    {
        public ConfigurationInfoPage(EquipmentDetailViewModel viewModel)
        {
            Logger.o.Info("ConfigurationInfoPage constructor");
            InitializeComponent();
            // This is set after InitializeComponent, so the bindings declared in the XAML resolve
            // against the passed view model.
            BindingContext = viewModel;
        }
    }
}
