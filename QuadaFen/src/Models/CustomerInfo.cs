/*
 * Holds an end customer's code, name, address, owner, contacts, email and warranty registration
 * number, all as plain strings.
 */
namespace QuadaFen.Models
{
    public class CustomerInfo
    {
      
        public string EndCustomerCode { get; set; }
        public string EndCustomerName { get; set; }
        public string Country { get; set; }
        public string Province { get; set; }
        public string CustomerAddress { get; set; }
        public string DistanceLevel { get; set; }
        public string Postcode { get; set; }
        public string Owner { get; set; }
        public string OwnerTel { get; set; }
        public string OwnerPhone { get; set; }
        public string AlternativeContact { get; set; }
        public string AlternativeContactTel { get; set; }
        public string CustomerEmail { get; set; }
        /// <summary>
        /// MachineInfo carries a property of the same name.
        /// </summary>
        public string WarrantyRegistrationNo { get; set; }
        

    }
}
