/*
 * Compiled XAML content page whose bindings resolve against a warranty card detail view model
 * passed in by the caller.
 */
using QuadaFen.Converter;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarrantyMachineInfoPage : ContentPage
    {
        public WarrantyMachineInfoPage(WarrantyCardDetailViewModel vm)
        {
            InitializeComponent();

            // The caller's instance is used as is, so whoever creates the page must supply the
            // view model.
            BindingContext = vm;
        }
    }
}
