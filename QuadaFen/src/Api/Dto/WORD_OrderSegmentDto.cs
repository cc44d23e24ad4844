/*
 * Describes one segment of a work order as a data contract. It holds identifiers, service type and
 * work status (each as a numeric id paired with a name), the assigned service members, a
 * description and picture, and nested lists of change-history entries and parts. Nested lists left
 * null are omitted from output.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class WORD_OrderSegmentDto
    {
        [DataMember(Name = "orderSegNo", EmitDefaultValue = false)]
        public String OrderSegNo { get; set; }

        [DataMember(Name = "workOrderNo", EmitDefaultValue = false)]
        public String WorkOrderNo { get; set; }

        [DataMember(Name = "segNo", EmitDefaultValue = false)]
        public String SegNo { get; set; }

        [DataMember(Name = "serviceTypeId", EmitDefaultValue = false)]
        public Int32 ServiceTypeId { get; set; }

        [DataMember(Name = "serviceType", EmitDefaultValue = false)]
        public string ServiceType { get; set; }

        /// <summary>
        /// A list of names here, whereas each history entry records a single ServiceMember string.
        /// </summary>
        [DataMember(Name = "serviceMember", EmitDefaultValue = false)]
        public List<string> ServiceMember { get; set; }

        [DataMember(Name = "workDescription", EmitDefaultValue = false)]
        public string WorkDescription { get; set; }

        [DataMember(Name = "workStatusId", EmitDefaultValue = false)]
        public Int32 WorkStatusId { get; set; }

        [DataMember(Name = "workStatus", EmitDefaultValue = false)]
        public string WorkStatus { get; set; }

        [DataMember(Name = "picture", EmitDefaultValue = false)]
        public String Picture { get; set; }

        /// <summary>
        /// The key must match this mixed-case spelling exactly for the history list to bind.
        /// </summary>
        [DataMember(Name = "worD_OrderSegmentChangeHistoryDto", EmitDefaultValue = false)]
        public IList<WORD_OrderSegmentChangeHistoryDto> WORD_OrderSegmentChangeHistoryDto { get; set; }
    
        [DataMember(Name = "csaPartDto", EmitDefaultValue = false)]
        public IList<CsaPartDto> CsaPartDto { get; set; }
    }
}
