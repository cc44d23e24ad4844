/*
 * Internal response type binding the generic base to WorkOrderSegmentDto.
 */
namespace QuadaFen.Api.Dto
{
    internal class WorkOrderResponse : AbstractResponse<WorkOrderSegmentDto>
    {
        public WorkOrderResponse()
        {

        }
    }
}
