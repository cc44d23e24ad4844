/*
 * Pairs a nation id with its display name.
 */
namespace QuadaFen.Models
{
    public class Nation
    {
        public string Id { get; set; }
        public string NationName { get; set; }
    }
}
