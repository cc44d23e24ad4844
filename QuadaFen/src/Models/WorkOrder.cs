using System;
using System.Collections.Generic;

namespace QuadaFen.Models
{
    /// <summary>
    /// 服务工单
    /// </summary>
    public class WorkOrder : Item
    {
        /// <summary>
        /// 服务工单编号
        /// </summary>
        public string WorkOrderNo { get; set; }
        /// <summary>
        /// Nullable numeric ID for WorkOrderType; null means no type was chosen, not type zero.
        /// </summary>
        public int? WorkOrderTypeId { get; set; }
        /// <summary>
        /// 多详细查看时的.
        /// </summary>
        public string MyWorkOrderSegNo { get; set; }
        /// <summary>
        /// Number of an earlier work order this one follows on from; null or empty when there is
        /// none.
        /// </summary>
        public string PreviousWorkOrderNo { get; set; }
        /// <summary>
        /// 服务工单状态
        /// </summary>
        public int WorkOrderStatus { get; set; }
        /// <summary>
        /// 服务类型最小ID
        /// </summary>
        public int? MinServiceType { get; set; }
        /// <summary>
        /// 服务类型最大ID
        /// </summary>
        public int? MaxServiceType { get; set; }
        /// <summary>
        /// 状态名
        /// </summary>
        public string WorkOrderStatusName { get; set; }
        /// <summary>
        /// 机器系列号
        /// </summary>
        public string MachineNo { get; set; }
        /// <summary>
        /// 机器机型
        /// </summary>
        public string MachineModel { get; set; }
        /// <summary>
        /// 保修卡号
        /// </summary>
        public string WarrantyRegistrationNo { get; set; }
        /// <summary>
        /// 经销商名
        /// </summary>
        public string Dealer { get; set; }
        /// <summary>
        /// Nullable department ID of the dealer; it sits beside the Dealer name with nothing
        /// keeping them in step.
        /// </summary>
        public long? MaintenanceDept { get; set; }
        /// <summary>
        /// 报修人
        /// </summary>
        public string ReportedBy { get; set; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public string ReporterTel { get; set; }
        /// <summary>
        /// 报修时间
        /// </summary>
        public DateTime? ReportTime { get; set; }
        /// <summary>
        /// 终端客户代码
        /// </summary>
        public string EndCustomerCode { get; set; }
        /// <summary>
        /// 终端客户名称
        /// </summary>
        public string EndCustomerName { get; set; }
        /// <summary>
        /// 预计到达时间
        /// </summary>
        public DateTime? AppointmentTime { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string ContactPerson { get; set; }
        /// <summary>
        /// 联系方式
        /// </summary>
        public string ContactTel { get; set; }
        /// <summary>
        /// 购机时间
        /// </summary>
        public DateTime? PurchasingDate { get; set; }
        /// <summary>
        /// 订单总编号
        /// </summary>
        public string ServiceCarNumber { get; set; }
        /// <summary>
        /// 工时
        /// </summary>
        public decimal? WorkHour { get; set; }
        /// <summary>
        /// 客户地址
        /// </summary>
        public string ConstructionLocation { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string WorkOrderDescription { get; set; }

        /// <summary>
        /// 派发人
        /// </summary>
        public string AssignedBy { get; set; }

        /// <summary>
        /// 派发时间
        /// </summary>
        public DateTime? AssignedOn { get; set; }
        
        /// <summary>
        /// 紧急度
        /// </summary>
        public string WorkOrderLevel { get; set; }
        /// <summary>
        /// 工单来源
        /// </summary>
        public string WorkOrderSource { get; set; }
        /// <summary>
        /// 服务类型
        /// </summary>
        public string WorkOrderType { get; set; }
        /// <summary>
        /// 是否现场订单
        /// </summary>
        public string OnSiteOrNot { get; set; }
        /// <summary>
        /// 非现场订单原因
        /// </summary>
        public string NotOnSiteReason { get; set; }
        /// <summary>
        /// 延误原因
        /// </summary>
        public string DelayReason { get; set; }
        /// <summary>
        /// 延误原因记录人
        /// </summary>
        public string DelayReasonMaintainedBy { get; set; }
        /// <summary>
        /// 延误原因记录时间
        /// </summary>
        public DateTime? DelayReasonMaintainedOn { get; set; }
        /// <summary>
        /// 拒接原因
        /// </summary>
        public string RejectReason { get; set; }
        /// <summary>
        /// 拒接人
        /// </summary>
        public string RejectedBy { get; set; }
        /// <summary>
        /// 拒接时间
        /// </summary>
        public DateTime? RejectedOn { get; set; }

        /// <summary>
        /// 派发单生成时间
        /// </summary>
        public DateTime? OrderDispatchTime { get; set; }
        /// <summary>
        /// 服务工单创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 服务工单创建人
        /// </summary>
        public string CreateByUser { get; set; }
        /// <summary>
        /// 创建人名
        /// </summary>
        public string CreateByUserName { get; set; }
        /// <summary>
        /// 服务工单最近修改人
        /// </summary>
        public string LastModifyByUser { get; set; }
        /// <summary>
        /// 最近修改人名
        /// </summary>
        public string LastModifyByUserName { get; set; }
        /// <summary>
        /// 转入财务反馈是否已完成
        /// </summary>
        public string TransferToCCCompleted { get; set; }
        /// <summary>
        /// 完成反馈
        /// </summary>
        public string CompleteFeedback { get; set; }

        /// <summary>
        /// 派工反馈
        /// </summary>
        public string DispatchFeedback { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime? CompleteTime { get; set; }

        /// <summary>
        /// 服务工单反馈结果
        /// </summary>
        public string OrderFeedbackResult { get; set; }

        /// <summary>
        /// 非现场处理原因
        /// </summary>
        public string FeedbackReason { get; set; }

        /// <summary>
        /// 反馈日期
        /// </summary>
        public DateTime? FeedbackTime { get; set; }

        /// <summary>
        /// 离线下载审批通过
        /// </summary>
        public bool OfflineApproved { get; set; }

        /// <summary>
        /// 段
        /// </summary>
        public List<WorkOrderSegment> WorkOrderSegments { get; set; }

        /// <summary>
        /// 服务类型列表
        /// </summary>
        public List<ServiceType> ServiceList { get; set; }

        /// <summary>
        /// 部门列表
        /// </summary>
        public List<ServiceDepartment> DepartmentList { get; set; }

        /// <summary>
        /// 成员列表
        /// </summary>
        public List<ServiceMember> MemberList { get; set; }

        /// <summary>
        /// 零件控制信息
        /// </summary>
        public List<PartScanInfo> PartScanInfoList { get; set; }
    }

    /// <summary>
    /// One entry of a work order's change history, tied to a segment through SegNo.
    /// </summary>
    public class WorkOrderLogInfo
    {
        /// <summary>
        /// 服务工单状态
        /// </summary>
        public int WorkOrderStatus { get; set; }

        /// <summary>
        /// 服务工单子编号
        /// </summary>
        public string SegNo { get; set; }
        
        /// <summary>
        /// 备注变更人
        /// </summary>
        public string ChangedBy { get; set; }
        
        /// <summary>
        /// 备注变更时间
        /// </summary>
        public DateTime? ChangedOn { get; set; }

        /// <summary>
        /// 备注变更历史
        /// </summary>
        public string ChangedHistory { get; set; }

        /// <summary>
        /// Flag stored with the log entry; this class sets no rule on how many entries may carry
        /// it.
        /// </summary>
        public bool IsTop { get; set; }
    }

    /// <summary>
    /// Carries the details of one rejection of a work order, keyed by WorkOrderNo.
    /// </summary>
    public class WorkOrderRejectInfo
    {
        /// <summary>
        /// 服务工单编号
        /// </summary>
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// 拒绝原因
        /// </summary>
        public string RejectReason { get; set; }

        /// <summary>
        /// 拒绝人
        /// </summary>
        public string RejectedBy { get; set; }

        /// <summary>
        /// 拒绝日期
        /// </summary>
        public DateTime? RejectedOn { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string RejectRemark { get; set; }
    }
}
