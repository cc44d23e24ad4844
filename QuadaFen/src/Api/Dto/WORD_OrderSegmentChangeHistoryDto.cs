/*
 * Holds one entry of a work-order segment's change history: the segment and work order, who worked
 * it, the status as a number plus display name, the location and the creation time.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    public class WORD_OrderSegmentChangeHistoryDto
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public long Id { get; set; }

        [DataMember(Name = "orderSegNo", EmitDefaultValue = false)]
        public string OrderSegNo { get; set; }

        [DataMember(Name = "workOrderNo", EmitDefaultValue = false)]
        public string WorkOrderNo { get; set; }

        [DataMember(Name = "serviceMember", EmitDefaultValue = false)]
        public string ServiceMember { get; set; }

        [DataMember(Name = "workStatus", EmitDefaultValue = false)]
        public int WorkStatus { get; set; }

        [DataMember(Name = "workStatusName", EmitDefaultValue = false)]
        public string WorkStatusName { get; set; }

        [DataMember(Name = "workLocation", EmitDefaultValue = false)]
        public string WorkLocation { get; set; }

        /// <summary>
        /// Nullable, so a missing timestamp stays null and is left out of output instead of being
        /// written as DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "createDate", EmitDefaultValue = false)]
        public DateTime? CreateDate { get; set; }
    }
}
