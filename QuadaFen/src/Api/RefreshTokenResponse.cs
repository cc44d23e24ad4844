/*
 * Response wrapper whose payload carries only a new access token.
 */
namespace QuadaFen.Api
{
    class RefreshTokenResponse : AbstractResponse<RefreshTokenResult>
    {

    }

    class RefreshTokenResult
    {
        public string accessToken;
    }
}
