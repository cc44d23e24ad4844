/*
 * Binds the generic response base to an EquipmentListDto payload.
 */
using QuadaFen.Api.Dto;

namespace QuadaFen.Api
{
    class EquipmentListResponse : AbstractResponse<EquipmentListDto>
    {
    }
}
