/*
 * Gathers what a work order edit screen needs: the current status id, the order being edited and
 * the option lists for departments, members, dispatchers, cars and service types. Its properties
 * carry no DataMember names, so their key names come from the serializer's defaults.
 */
using System.Collections.Generic;

namespace QuadaFen.Api.Dto
{
    public class WorkOrderEditDto
    {
        public long workOrderStatusId { get; set; }//工单状态
        public WorkOrderSegmentDto editWorkOrderModel { get; set; }//编辑工单模型

        public List<SelectListItem> departmentList { get; set; }//联系人部门列表
        public List<MD_ServiceMemberDto> memberList { get; set; }//工单Segment中的服务人员列表
        public List<MD_ServiceMemberDto> assignedByList { get; set; } //派单人列表
        public List<SelectListItem> carList { get; set; }//服务车辆列表
        public List<SelectListItem> serviceList { get; set; }//工单类型列表

        public int? minServiceType { get; set; }
        public int? maxServiceType { get; set; }
    }

    internal class WorkOrderEditResponse : AbstractResponse<WorkOrderEditDto>
    {
        public WorkOrderEditResponse()
        {

        }
    }
}
