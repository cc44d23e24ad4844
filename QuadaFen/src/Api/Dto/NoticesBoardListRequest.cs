/*
 * Filters and pages a notice list by one or more notice types, subject text, a creation date range
 * and a validity date range.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class NoticesBoardListRequest
    {
        /// <summary>
        /// A null NoticeType list is omitted, but an empty list is still written, because only null
        /// is the default.
        /// </summary>
        [DataMember(Name = "noticeType", EmitDefaultValue = false)]
        public List<string> NoticeType { get; set; }

        [DataMember(Name = "subject", EmitDefaultValue = false)]
        public string Subject { get; set; }

        [DataMember(Name = "createDateFrom", EmitDefaultValue = false)]
        public DateTime? CreateDateFrom { get; set; }

        [DataMember(Name = "createDateTo", EmitDefaultValue = false)]
        public DateTime? CreateDateTo { get; set; }


        [DataMember(Name = "validFrom", EmitDefaultValue = false)]
        public DateTime? ValidFrom { get; set; }


        [DataMember(Name = "validTo", EmitDefaultValue = false)]
        public DateTime? ValidTo { get; set; }


        /// <summary>
        /// Offset and Limit are both omitted when 0. Offset 20 with Limit 10 writes both keys.
        /// </summary>
        [DataMember(Name = "offset", EmitDefaultValue = false)]
        public int Offset { get; set; }


        [DataMember(Name = "limit", EmitDefaultValue = false)]
        public int Limit { get; set; }
    }
}
