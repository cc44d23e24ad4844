/*
 * Pairs a county id with its display name.
 */
namespace QuadaFen.Models
{
    public class County
    {
        public string Id { get; set; }
        public string CountyName { get; set; }
    }
}
