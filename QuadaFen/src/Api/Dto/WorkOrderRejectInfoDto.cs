/*
 * Records why and by whom a work order was rejected, with the time and a remark, as a data
 * contract. RejectedOn is nullable, so an unknown time stays null and is omitted on output.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class WorkOrderRejectInfoDto
    {
        [DataMember(Name = "workOrderNo", EmitDefaultValue = false)]
        public String WorkOrderNo { get; set; }

        [DataMember(Name = "rejectReason", EmitDefaultValue = false)]
        public String RejectReason { get; set; }

        [DataMember(Name = "rejectedBy", EmitDefaultValue = false)]
        public String RejectedBy { get; set; }

        [DataMember(Name = "rejectedOn", EmitDefaultValue = false)]
        public DateTime? RejectedOn { get; set; }

        [DataMember(Name = "rejectRemark", EmitDefaultValue = false)]
        public String RejectRemark { get; set; }
    }
}
