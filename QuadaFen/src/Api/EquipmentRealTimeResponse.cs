/*
 * Binds the generic response base to an EquipmentRealTime snapshot.
 */
using QuadaFen.Api.Dto;

namespace QuadaFen.Api
{
    class EquipmentRealTimeResponse : AbstractResponse<EquipmentRealTime>
    {
    }
}
