/*
 * Holds the warranty card search text and stores null in place of an empty string.
 */
namespace QuadaFen.ViewModels
{
    public class WarrantyCardFilterViewModel : BaseViewModel
    {
        private string searchCriteria;

        public string SearchCriteria
        {
            get => searchCriteria;
            set {
                // A cleared box and an unset one both read back as null.
                if (string.IsNullOrEmpty(value))
                {
                    SetProperty(ref searchCriteria, null);
                }
                else
                {
                    SetProperty(ref searchCriteria, value);
                }
            }
        }
    }
}
