/*
 * Pairs an end customer id with its display name.
 */
namespace QuadaFen.Models
{
    public class EndCustomer
    {
        public string Id { get; set; }
        public string EndCustomerName { get; set; }
    }
}
