/*
 * Describes one app module: display and localized names, function code, sort index and optional
 * image id.
 */
namespace QuadaFen.Models
{
    public class Module
    {
        public string DisplayName { get; set; }
        public string ModelnameCN { get; set; }
        public string ModelnameEN { get; set; }
        public string FunctionCode { get; set; }
        public int DisplayIndex { get; set; }
        public long? ImageId { get; set; }
    }
}
