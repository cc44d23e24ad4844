using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhonePage : ContentPage
    {
        private readonly PhoneViewModel phoneViewModel;

        /// <summary>
        /// Changes the user's mobile number: a code is sent to the new number, then the code and
        /// the number are committed together.
        /// </summary>
        public PhonePage()
        {
            InitializeComponent();
            Shell.SetTabBarIsVisible(this, false);
            BindingContext = phoneViewModel = new PhoneViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            phoneViewModel.OnAppearing();
        }
    }
}
