/*
 * One page of warranty card list items with an Amount count.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class PageWarrantyCardListResult
    {
        [DataMember(Name = "amount", EmitDefaultValue = false)]
        public int Amount { get; set; }
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<WarrantyCardListItem> Data { get; set; }

        /// <summary>
        /// IsOffline has no DataMember, so data-contract serialization neither writes nor reads it.
        /// </summary>
        public bool IsOffline { get; set; }
    }
}
