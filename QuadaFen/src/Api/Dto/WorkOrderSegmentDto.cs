using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// Work order Segment Dto.
    /// </summary>
    [DataContract]
    public class WorkOrderSegmentDto
    {
        /// <summary>
        /// Gets or sets order seg no.
        /// </summary>
        [DataMember(Name = "orderSegNo", EmitDefaultValue = false)]
        public string OrderSegNo { get; set; }

        /// <summary>
        /// Gets or sets work status.
        /// </summary>
        [DataMember(Name = "workStatus", EmitDefaultValue = false)]
        public string WorkStatus { get; set; }

        /// <summary>
        /// Gets or sets work status id.
        /// </summary>
        [DataMember(Name = "workStatusId", EmitDefaultValue = false)]
        public int WorkStatusId { get; set; }

        /// <summary>
        /// Gets or sets work order no.
        /// </summary>
        [DataMember(Name = "workOrderNo", EmitDefaultValue = false)]
        public string WorkOrderNo { get; set; }

        /// <summary>
        /// Gets or sets order NO -> Previous WO NO.
        /// </summary>
        [DataMember(Name = "previousWorkOrderNo", EmitDefaultValue = false)]
        public string PreviousWorkOrderNo { get; set; }

        /// <summary>
        /// Gets or sets work order status.
        /// </summary>
        [DataMember(Name = "workOrderStatus", EmitDefaultValue = false)]
        public string WorkOrderStatus { get; set; }

        /// <summary>
        /// Gets or sets work order status id.
        /// </summary>
        [DataMember(Name = "workOrderStatusId", EmitDefaultValue = false)]
        public int WorkOrderStatusId { get; set; }

        /// <summary>
        /// Gets or sets machine no.
        /// </summary>
        [DataMember(Name = "machineNo", EmitDefaultValue = false)]
        public string MachineNo { get; set; }

        /// <summary>
        /// Gets or sets machine model.
        /// </summary>
        [DataMember(Name = "machineModel", EmitDefaultValue = false)]
        public string MachineModel { get; set; }

        /// <summary>
        /// Gets or sets warranty registration no.
        /// </summary>
        [DataMember(Name = "warrantyRegistrationNo", EmitDefaultValue = false)]
        public string WarrantyRegistrationNo { get; set; }

        /// <summary>
        /// Gets or sets dealer.
        /// </summary>
        [DataMember(Name = "dealer", EmitDefaultValue = false)]
        public string Dealer { get; set; }

        /// <summary>
        /// Gets or sets maintenance dept.
        /// </summary>
        [DataMember(Name = "maintenanceDept", EmitDefaultValue = false)]
        public long? MaintenanceDept { get; set; }

        /// <summary>
        /// Gets or sets reported by.
        /// </summary>
        [DataMember(Name = "reportedBy", EmitDefaultValue = false)]
        public string ReportedBy { get; set; }

        /// <summary>
        /// Gets or sets reporter tel.
        /// </summary>
        [DataMember(Name = "reporterTel", EmitDefaultValue = false)]
        public string ReporterTel { get; set; }

        /// <summary>
        /// Gets or sets report time -> Order Dispatch Time.
        /// </summary>
        [DataMember(Name = "reportTime", EmitDefaultValue = false)]
        public DateTime? ReportTime { get; set; }

        /// <summary>
        /// Gets or sets end customer code.
        /// </summary>
        [DataMember(Name = "endCustomerCode", EmitDefaultValue = false)]
        public string EndCustomerCode { get; set; }

        /// <summary>
        /// Gets or sets end customer name -> Customer Name.
        /// </summary>
        [DataMember(Name = "endCustomerName", EmitDefaultValue = false)]
        public string EndCustomerName { get; set; }

        /// <summary>
        /// Gets or sets appoint ment time.
        /// </summary>
        [DataMember(Name = "appointmentTime", EmitDefaultValue = false)]
        public DateTime? AppointmentTime { get; set; }

        /// <summary>
        /// Gets or sets contact person.
        /// </summary>
        [DataMember(Name = "contactPerson", EmitDefaultValue = false)]
        public string ContactPerson { get; set; }

        /// <summary>
        /// Gets or sets contact tel.
        /// </summary>
        [DataMember(Name = "contactTel", EmitDefaultValue = false)]
        public string ContactTel { get; set; }

        /// <summary>
        /// Gets or sets purchasing date -> Customer Purchase Date.
        /// </summary>
        [DataMember(Name = "purchasingDate", EmitDefaultValue = false)]
        public DateTime? PurchasingDate { get; set; }

        /// <summary>
        /// Gets or sets service car number.
        /// </summary>
        [DataMember(Name = "serviceCarNumber", EmitDefaultValue = false)]
        public string ServiceCarNumber { get; set; }

        /// <summary>
        /// Gets or sets work hour.
        /// </summary>
        [DataMember(Name = "workHour", EmitDefaultValue = false)]
        public decimal? WorkHour { get; set; }

        /// <summary>
        /// Gets or sets construction location.
        /// </summary>
        [DataMember(Name = "constructionLocation", EmitDefaultValue = false)]
        public string ConstructionLocation { get; set; }

        /// <summary>
        /// Gets or sets work order description.
        /// </summary>
        [DataMember(Name = "workOrderDescription", EmitDefaultValue = false)]
        public string WorkOrderDescription { get; set; }

        /// <summary>
        /// Gets or sets assigned by.
        /// </summary>
        [DataMember(Name = "assignedBy", EmitDefaultValue = false)]
        public string AssignedBy { get; set; }

        /// <summary>
        /// Gets or sets assigned on.
        /// </summary>
        [DataMember(Name = "assignedOn", EmitDefaultValue = false)]
        public DateTime? AssignedOn { get; set; }

        /// <summary>
        /// Gets or sets work order level.
        /// </summary>
        [DataMember(Name = "workOrderLevel", EmitDefaultValue = false)]
        public string WorkOrderLevel { get; set; }

        /// <summary>
        /// Gets or sets work order source.
        /// </summary>
        [DataMember(Name = "workOrderSource", EmitDefaultValue = false)]
        public string WorkOrderSource { get; set; }

        /// <summary>
        /// Gets or sets work order type.
        /// </summary>
        [DataMember(Name = "workOrderType", EmitDefaultValue = false)]
        public string WorkOrderType { get; set; }

        /// <summary>
        /// Gets or sets work order type id.
        /// </summary>
        [DataMember(Name = "workOrderTypeId", EmitDefaultValue = false)]
        public int? WorkOrderTypeId { get; set; }

        /// <summary>
        /// Gets or sets on site or not.
        /// </summary>
        [DataMember(Name = "onSiteOrNot", EmitDefaultValue = false)]
        public string OnSiteOrNot { get; set; }

        /// <summary>
        /// Gets or sets not on site reason.
        /// </summary>
        [DataMember(Name = "notOnSiteReason", EmitDefaultValue = false)]
        public string NotOnSiteReason { get; set; }

        /// <summary>
        /// Gets or sets delay reason.
        /// </summary>
        [DataMember(Name = "delayReason", EmitDefaultValue = false)]
        public string DelayReason { get; set; }

        /// <summary>
        /// Gets or sets delay reason maintained by.
        /// </summary>
        [DataMember(Name = "delayReasonMaintainedBy", EmitDefaultValue = false)]
        public string DelayReasonMaintainedBy { get; set; }

        /// <summary>
        /// Gets or sets delay reason maintained on.
        /// </summary>
        [DataMember(Name = "delayReasonMaintainedOn", EmitDefaultValue = false)]
        public DateTime? DelayReasonMaintainedOn { get; set; }

        /// <summary>
        /// Gets or sets reject reason.
        /// </summary>
        [DataMember(Name = "rejectReason", EmitDefaultValue = false)]
        public string RejectReason { get; set; }

        /// <summary>
        /// Gets or sets rejected by.
        /// </summary>
        [DataMember(Name = "rejectedBy", EmitDefaultValue = false)]
        public string RejectedBy { get; set; }

        /// <summary>
        /// Gets or sets rejected on.
        /// </summary>
        [DataMember(Name = "rejectedOn", EmitDefaultValue = false)]
        public DateTime? RejectedOn { get; set; }

        /// <summary>
        /// Gets or sets order dispatch time.
        /// </summary>
        [DataMember(Name = "orderDispatchTime", EmitDefaultValue = false)]
        public DateTime? OrderDispatchTime { get; set; }

        /// <summary>
        /// Gets or sets transfer to CC completed.
        /// </summary>
        [DataMember(Name = "transferToCCCompleted", EmitDefaultValue = false)]
        public string TransferToCCCompleted { get; set; }

        /// <summary>
        /// Gets or sets complete feedback.
        /// </summary>
        [DataMember(Name = "completeFeedback", EmitDefaultValue = false)]
        public string CompleteFeedback { get; set; }

        /// <summary>
        /// Gets or sets complete time.
        /// </summary>
        [DataMember(Name = "completeTime", EmitDefaultValue = false)]
        public DateTime? CompleteTime { get; set; }

        /// <summary>
        /// Gets or sets order feedback result.
        /// </summary>
        [DataMember(Name = "orderFeedbackResult", EmitDefaultValue = false)]
        public string OrderFeedbackResult { get; set; }

        /// <summary>
        /// Gets or sets reasons for the complete or cancel order.
        /// </summary>
        [DataMember(Name = "feedbackReason", EmitDefaultValue = false)]
        public string FeedbackReason { get; set; }

        /// <summary>
        /// Gets or sets feedback time.
        /// </summary>
        [DataMember(Name = "feedbackTime", EmitDefaultValue = false)]
        public DateTime? FeedbackTime { get; set; }

        /// <summary>
        /// Gets or sets suggestions of the complete or cancel order.
        /// </summary>
        [DataMember(Name = "dispatchFeedback", EmitDefaultValue = false)]
        public string DispatchFeedback { get; set; }

        /// <summary>
        /// Gets or sets create date.
        /// </summary>
        [DataMember(Name = "createDate", EmitDefaultValue = false)]
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// Gets or sets create by user.
        /// </summary>
        [DataMember(Name = "createByUser", EmitDefaultValue = false)]
        public string CreateByUser { get; set; }

        /// <summary>
        /// Gets or sets create by user name.
        /// </summary>
        [DataMember(Name = "createByUserName", EmitDefaultValue = false)]
        public string CreateByUserName { get; set; }

        /// <summary>
        /// Gets or sets last modify  by user.
        /// </summary>
        [DataMember(Name = "lastModifyByUser", EmitDefaultValue = false)]
        public string LastModifyByUser { get; set; }

        /// <summary>
        /// Gets or sets last modify by user name.
        /// </summary>
        [DataMember(Name = "lastModifyByUserName", EmitDefaultValue = false)]
        public string LastModifyByUserName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether[need reminder].
        /// </summary>
        [DataMember(Name = "needReminder", EmitDefaultValue = false)]
        public bool NeedReminder { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether[offline approved].
        /// </summary>
        [DataMember(Name = "offlineApproved", EmitDefaultValue = false)]
        public string OfflineApproved { get; set; }

        /// <summary>
        /// Gets or sets work order service segment list.
        /// </summary>
        [DataMember(Name = "worD_OrderSegmentDto", EmitDefaultValue = false)]
        public IList<WORD_OrderSegmentDto> WORD_OrderSegmentDto { get; set; }
    }

    /// <summary>
    /// Binds a list of segments as the payload of the generic response wrapper; the JSON names in
    /// the DataMember attributes above must match the server's exactly or the fields stay at their
    /// defaults.
    /// </summary>
    internal class WorkOrderSegmentResponse : AbstractResponse<List<WorkOrderSegmentDto>>
    {
    }
}
