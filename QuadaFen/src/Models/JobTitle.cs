/*
 * Pairs a job title id with its display name.
 */
namespace QuadaFen.Models
{
    public class JobTitle
    {
        public string Id { get; set; }

        public string JobTitleName { get; set; }
    }
}
