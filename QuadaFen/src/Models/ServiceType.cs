/*
 * Pairs a service type's numeric Id with its name.
 */
namespace QuadaFen.Models
{
    public class ServiceType
    {
        public string Name { get; set; }
        
        public int Id { get; set; }
    }
}
