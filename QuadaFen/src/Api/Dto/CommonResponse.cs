/*
 * Binds the generic response base to a plain string payload.
 */
namespace QuadaFen.Api.Dto
{
    class CommonResponse : AbstractResponse<string>
    {
    }
}
