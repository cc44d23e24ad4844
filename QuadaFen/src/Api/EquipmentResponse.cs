/*
 * Binds the generic response base to a single EquipmentDto payload.
 */
using QuadaFen.Api.Dto;

namespace QuadaFen.Api
{
    class EquipmentResponse : AbstractResponse<EquipmentDto>
    {

    }
}
