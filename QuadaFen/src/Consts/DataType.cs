/*
 * Declares two data type strings, each equal to its member name.
 */
namespace QuadaFen.Consts
{
    public static class DataType
    {
        public const string WorkOrder = "WorkOrder";
        public const string WarrantyCard = "WarrantyCard";
    }
}
