/*
 * Declares two response codes as strings: Success is "1" and SameEmail is "3".
 */
namespace QuadaFen.Consts
{
    public static class EmailResponse
    {
        public const string Success = "1";

        public const string SameEmail = "3";
    }
}
