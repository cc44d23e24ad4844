/*
 * Builds the first-login page from its compiled XAML, then binds it to a view model given the
 * platform service.
 */
namespace QuadaFen.Views
{
    using QuadaFen.Models;
    using QuadaFen.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DomesticMainDealerFirstLoginPage : ContentPage
    {
        public DomesticMainDealerFirstLoginPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML-created elements exist and take this
            // context.
            this.BindingContext = new FirstLoginViewModel(DependencyService.Get<IPlatformService>());
        }
    }
}
