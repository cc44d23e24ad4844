/*
 * Binds the generic response base to a single BindRequestDto payload.
 */
namespace QuadaFen.Api.Dto
{
    class BindRequestResponse : AbstractResponse<BindRequestDto>
    {
    }
}
