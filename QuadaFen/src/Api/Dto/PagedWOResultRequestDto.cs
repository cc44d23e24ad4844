/*
 * Paging request for a work order list. It filters by machine or work order number, on-site flag,
 * source, departments, creator, status ids, types and dealers. A flag can ask for ordering by last
 * update time.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// Only limit and offset always emit. Each filter is dropped when it is null, or for the flag,
    /// when it is false.
    /// </summary>
    [DataContract]
    public class PagedWOResultRequestDto
    {

        /// <summary>
        /// 后台端最大能接受1000条数据
        /// </summary>
        [DataMember(Name = "limit", EmitDefaultValue = true)]
        public int limit { get; set; }


        [DataMember(Name = "machineNo", EmitDefaultValue = false)]
        public string MachineNo { get; set; }


        [DataMember(Name = "workOrderNo", EmitDefaultValue = false)]
        public string WorkOrderNo { get; set; }



        [DataMember(Name = "onsiteOrNot", EmitDefaultValue = false)]
        public string OnSiteOrNot { get; set; }


        [DataMember(Name = "workOrderSource", EmitDefaultValue = false)]
        public string WorkOrderSource { get; set; }


        /// <summary>
        /// The array filters are omitted only when null; an empty array is still written.
        /// </summary>
        [DataMember(Name = "department", EmitDefaultValue = false)]
        public string[] Department { get; set; }

        [DataMember(Name = "createByUser", EmitDefaultValue = false)]
        public string CreateByUser { get; set; }

        /// <summary>
        /// A false OrderByLastUpdatedTime is never written, so the key appears only when it is
        /// true.
        /// </summary>
        [DataMember(Name = "orderByLastUpdatedTime", EmitDefaultValue = false)]
        public bool OrderByLastUpdatedTime { get; set; }


        [DataMember(Name = "workOrderNoOrMachineNo", EmitDefaultValue = false)]
        public string WorkOrderNoOrMachineNo { get; set; }


        [DataMember(Name = "status", EmitDefaultValue = false)]
        public int[] Status { get; set; }

        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string[] Type { get; set; }

        [DataMember(Name = "dealer", EmitDefaultValue = false)]
        public string[] Dealer { get; set; }


        [DataMember(Name = "offset", EmitDefaultValue = true)]
        public int offset { get; set; }
    }
}
