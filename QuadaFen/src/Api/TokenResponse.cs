/*
 * Token payload sits under "result"; both expirations are strings, so callers must parse them
 * before use.
 */
namespace QuadaFen.Api
{
    public class TokenResponse
    {
        public Token result { get; set; }
    }

    public class Token
    {
        public string accessToken { get; set; }
        public string refreshToken { get; set; }
        public string tokenExpiration { get; set; }
        public string refreshTokenExpiration { get; set; }
    }
}
