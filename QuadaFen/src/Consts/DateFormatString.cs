/*
 * Holds one date-time pattern; HH gives a 24-hour clock, so 3 PM prints as 15.
 */
namespace QuadaFen.Consts
{
    public static class DateFormatString
    {
        public const string yyyyMMddhhmmss = "yyyy/MM/dd HH:mm:ss";
    }
}
