/*
 * Abstract base that gives derived list entries a string Id.
 */
namespace QuadaFen.Models
{
    public abstract class Item
    {
        public string Id { get; set; }

        protected Item()
        {
        }
    }
}
