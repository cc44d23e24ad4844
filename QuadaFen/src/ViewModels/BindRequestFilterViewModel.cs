/*
 * Holds the applicant and serial-number filter that BindRequestListViewModel reads when requesting
 * each page, and records the navigation depth when its page appears.
 */
using QuadaFen.Services;
using QuadaFen.Util;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadaFen.ViewModels
{
    public class BindRequestFilterViewModel : BaseViewModel
    {
        int currentPageLevel;
        private readonly EquipmentDataStore equipmentDataStore;

        string serialNumber;
        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                // An empty string is stored as null, so a cleared serial-number field passes null
                // rather than "" to the list query.
                if (string.IsNullOrEmpty(value))
                {
                    SetProperty(ref serialNumber, null);
                }
                else
                {
                    SetProperty(ref serialNumber, value);
                }
            }
        }

        string applicant;
        public string Applicant
        {
            get => applicant;
            set => SetProperty(ref applicant, value);
        }

        public BindRequestFilterViewModel()
        {
            Logger.o.Info("BindRequestFilterViewModel");
        }

        public void OnAppearing()
        {
            // Records the Shell navigation stack depth at the moment the page appears.
            currentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        public void OnDisAppearing()
        {

        }
    }
}
