/*
 * Filters service letters by a creation date range and a validity date range, and pages them with
 * SkipCount and Limit.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class ServiceLetterListRequest
    {
        [DataMember(Name = "createDateFrom", EmitDefaultValue = false)]
        public DateTime? CreateDateFrom { get; set; }

        [DataMember(Name = "createDateTo", EmitDefaultValue = false)]
        public DateTime? CreateDateTo { get; set; }

        [DataMember(Name = "validFrom", EmitDefaultValue = false)]
        public DateTime? ValidFrom { get; set; }

        [DataMember(Name = "validTo", EmitDefaultValue = false)]
        public DateTime? ValidTo { get; set; }

        /// <summary>
        /// Paging here uses skipCount rather than offset. A SkipCount or Limit of 0 is omitted,
        /// since each is the int default.
        /// </summary>
        [DataMember(Name = "skipCount", EmitDefaultValue = false)]
        public int SkipCount { get; set; }

        [DataMember(Name = "limit", EmitDefaultValue = false)]
        public int Limit { get; set; }
    }
}
