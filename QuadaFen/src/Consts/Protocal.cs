/*
 * Holds the lowercase scheme prefix http; an https address also begins with it.
 */
namespace QuadaFen.Consts
{
    public static class Protocal
    {
        public const string Web = "http";
    }
}
