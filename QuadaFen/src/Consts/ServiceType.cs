/*
 * Declares two service type labels whose values are Chinese text.
 */
namespace QuadaFen.Consts
{
    public static class ServiceType
    {
        public const string OutOf = "保外服务";

        public const string Other = "其他跟踪服务";
    }
}
