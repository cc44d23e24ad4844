/*
 * Holds the detail of one equipment binding record: dealer, machine, customer, request and
 * approval fields.
 */
using System;

namespace QuadaFen.Models
{
    public class EquipmentBindingDetail
    {
        public string DealerName { get; set; }
        public string SerialNumber { get; set; }
        public string EquipmentModel { get; set; }

        public string NameNote { get; set; }
        public string EquipmentType { get; set; }
        public string OrderType { get; set; }

        public string CustomerCompany { get; set; }
        public bool BoundStatus { get; set; }

        /// <summary>
        /// Non-nullable, so an unset date reads as DateTime.MinValue; the same holds for
        /// RequestDate and ApprovalDate.
        /// </summary>
        public DateTime PurchasingDate { get; set; }
        public string Industry { get; set; }
        public bool SecondHandStatus { get; set; }

        public string PreviousDealerName { get; set; }
        public string Applicant { get; set; }


        public string ApprovalTypes { get; set; }
        public DateTime RequestDate { get; set; }

        public string EndCustomer { get; set; }

        /// <summary>
        /// A bool here, while BindRequestDetail keeps ApprovalStatus as a string.
        /// </summary>
        public bool ApprovalStatus { get; set; }
        public string ApprovalTel { get; set; }
        public string AdministratorTel { get; set; }

        public string Approver { get; set; }

        public DateTime ApprovalDate { get; set; }
        public string Comments { get; set; }
    }
}
