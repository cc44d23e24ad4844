/*
 * Pairs a dealer id with its display name.
 */
namespace QuadaFen.Models
{
    public class Dealer
    {
        public string Id { get; set; }
        public string DealerName { get; set; }
    }
}
