/*
 * One page of service members with their amount, carried inside AbstractResponse by
 * ServiceMembersResponse.
 */
using System.Collections.Generic;

namespace QuadaFen.Api.Dto
{
    class ServiceMembersResponse : AbstractResponse<PagedServiceMemberResult>
    {

    }

    public class PagedServiceMemberResult
    {
        public List<ServiceMemberDto> data { get; set; }

        public int amount { get; set; }
    }
}
