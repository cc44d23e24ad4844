/*
 * Code-behind for a contact page. The constructor hides the shell tab bar and binds a new view
 * model. One tap handler starts a phone call through the view model's static helper, and the other
 * opens the device email composer for a fixed recipient, showing any failure in a popup.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUsPage : ContentPage
    {
        QuadaFen.ViewModels.ContactUsViewModel contactUsViewModel;

        public ContactUsPage()
        {
            InitializeComponent();

            // The tab bar is set per page, so it is hidden only while this page is shown.
            Shell.SetTabBarIsVisible(this, false);

            contactUsViewModel = new QuadaFen.ViewModels.ContactUsViewModel();

            this.BindingContext = contactUsViewModel;
        }

        private void PhoneGrid_Tapped(object sender, EventArgs e)
        {
            ViewModels.ContactUsViewModel.PlacePhoneCall("12345678901");
        }

        private async void EmailGrid_Tapped(object sender, EventArgs e)
        {
            try
            {
                var message = new EmailMessage
                {
                    To = new List<string> { "support@contact.example" }
                };
                // On devices without email support this throws FeatureNotSupportedException. That
                // case is caught first, and both handlers reuse the page Title as the alert
                // heading.
                await Email.ComposeAsync(message);
                
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                await PopupAlert.Display(Title, fbsEx.Message, "Close", true);
            }
            catch (Exception ex)
            {
                // Some other exception occurred
                await PopupAlert.Display(Title, ex.Message, "Close", true);
            }
        }
    }
}
