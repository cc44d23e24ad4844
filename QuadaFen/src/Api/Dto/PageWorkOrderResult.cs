/*
 * One page of work order segments with an amount and an isOffline flag, carried inside
 * AbstractResponse by PagedWorkOrderResponse.
 */
using System.Collections.Generic;

namespace QuadaFen.Api.Dto
{

    class PagedWorkOrderResponse : AbstractResponse<PagedWorkOrderResult>
    {

    }

    public class PagedWorkOrderResult
    {
        public List<WorkOrderSegmentDto> data { get; set; }
        public int amount { get; set; }

        public bool isOffline { get; set; }
    }
}
