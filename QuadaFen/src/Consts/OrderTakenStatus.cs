/*
 * Declares three order status labels whose values are Chinese text, not codes.
 */
namespace QuadaFen.Consts
{
    public static class OrderTakenStatus
    {
        public const string Departuring = "待出发";

        public const string Executing = "执行中";

        public const string TemporaryFinished = "暂结";
    }
}
