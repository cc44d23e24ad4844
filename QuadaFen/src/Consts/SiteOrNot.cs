/*
 * Declares two single-letter flag values, uppercase Y and N.
 */
namespace QuadaFen.Consts
{
    public static class SiteOrNot
    {
        public const string Y = "Y";
        public const string N = "N";
    }
}
