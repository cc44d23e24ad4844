/*
 * Pairs a province id with its display name.
 */
namespace QuadaFen.Models
{
    public class Province
    {
        public string Id { get; set; }
        public string ProvinceName { get; set; }
    }
}
