/*
 * Sets the contact page title and dials a phone number through the Xamarin.Essentials PhoneDialer.
 */
using Xamarin.Essentials;

using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Resources;

namespace QuadaFen.ViewModels
{
    public class ContactUsViewModel : BaseViewModel
    {
        public ContactUsViewModel()
        {
            Title = AppResources.ContactUs;
        }
        /// <summary>
        /// Static, so callers can dial without an instance; the number is passed to
        /// PhoneDialer.Open unchanged.
        /// </summary>
        public static void PlacePhoneCall(string number)
        {
            PhoneDialer.Open(number);
        }
    }
}
