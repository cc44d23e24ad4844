/*
 * Holds one equipment binding request as plain properties. It also has a customer picker whose
 * checked item is copied into CustomerId and CustomerName. Assigning CustomerList stores the
 * collection through SetProperty, then runs LoadCustomerItem, which reads the first checked item.
 * Only that setter calls LoadCustomerItem in this class. Checking items in a list that is already
 * assigned does not update the id and name from here.
 */
using System;
using System.Linq;

namespace QuadaFen.Models
{
    public class BindRequestDetail : ObservableObject
    {
        public long Id { get; set; }

        public string Dealer { get; set; }
        public string SerialNumber { get; set; }
        public string Model { get; set; }

        public string NameNote { get; set; }
        public string EquipmentType { get; set; }
        public string OrderType { get; set; }

        public string Organization { get; set; }
        public bool BoundStatus { get; set; }

        /// <summary>
        /// Nullable, so a request can carry no purchase date; RequestDate and ApprovalDate below
        /// are nullable the same way.
        /// </summary>
        public DateTime? PurchasingDate { get; set; }
        public string Industry { get; set; }
        public bool SecondHand { get; set; }

        public string PreviousDealer { get; set; }
        public string Applicant { get; set; }

        public string ApprovalType { get; set; }
        public DateTime? RequestDate { get; set; }

        public string Customer { get; set; }
        public string CustomerCode { get; set; }

        public string ApprovalStatus { get; set; }
        public string ApproverTel { get; set; }
        public string AdministratorTel { get; set; }

        public string Approver { get; set; }

        public DateTime? ApprovalDate { get; set; }
        public string Comments { get; set; }

        private FullyObservableCollection<MultPickerItem> customerList = new FullyObservableCollection<MultPickerItem>();
        public FullyObservableCollection<MultPickerItem> CustomerList
        {
            get => customerList;
            set
            {
                // LoadCustomerItem runs even when SetProperty returns false for the same instance,
                // so reassigning the current list re-reads its checked item.
                SetProperty(ref customerList, value);
                LoadCustomerItem();
            }
        }

        /// <summary>
        /// Set by LoadCustomerItem or directly; PropertyChanged is raised only when the new value
        /// differs.
        /// </summary>
        private string customerId;
        public string CustomerId
        {
            get => customerId;
            set
            {
                SetProperty(ref customerId, value);
            }
        }

        private string customerName;
        public string CustomerName
        {
            get => customerName;
            set
            {
                SetProperty(ref customerName, value);
            }
        }

        /// <summary>
        /// When no item is checked, or the list is null, CustomerId and CustomerName are cleared.
        /// If several are checked, the first in list order wins.
        /// </summary>
        private void LoadCustomerItem()
        {
            var item = CustomerList?.FirstOrDefault(o => o.IsChecked);
            CustomerId = item?.Id;
            CustomerName = item?.Text;
        }
    }
}
