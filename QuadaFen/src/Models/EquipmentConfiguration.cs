/*
 * Pairs one configuration code with its description and one chosen value with its description.
 */
namespace QuadaFen.Models
{
    public class EquipmentConfiguration
    {
        public string Configuration { get; set; }
        public string ConfigDesc { get; set; }
        public string ConfigurationValue { get; set; }
        public string ConfigValueDesc { get; set; }
    }
}
