/*
 * Holds query fragments ending in '=' and a slash delimiter, so a value can follow each one
 * directly.
 */
namespace QuadaFen.Consts
{
    public static class LoginParameter
    {
        public const string ClientId = "clientId=";
        public const string Secret = "secret=";
        public const string Delimiter = "/";
    }
}
