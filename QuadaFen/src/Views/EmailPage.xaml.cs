/*
 * Page built from an email string that hides the shell tab bar and passes each appearance on to
 * the view model it binds to.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmailPage : ContentPage
    {
        private EmailViewModel emailViewModel;

        public EmailPage(string email)
        {
            InitializeComponent();
            Shell.SetTabBarIsVisible(this, false);
            // Keeping the bound view model in a field lets OnAppearing call it without casting
            // BindingContext.
            BindingContext = emailViewModel = new EmailViewModel(email);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            emailViewModel.OnAppearing();
        }
    }
}
