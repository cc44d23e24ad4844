/*
 * Pairs a numeric department id with its code and name.
 */
namespace QuadaFen.Models
{
    public class ServiceDepartment
    {
        public long Id { get; set; }
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
    }
}
