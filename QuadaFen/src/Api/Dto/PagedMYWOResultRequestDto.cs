/*
 * Paging request for work order segments, filtered by segment status ids, an on-site flag and a
 * work order or machine number.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// offset and limit always emit, so 0 goes out as 0. Status is sent under the key segStatusIds
    /// and is omitted when null.
    /// </summary>
    [DataContract]
    public class PagedMYWOResultRequestDto
    {
        //分页查询参数
        [DataMember(Name = "segStatusIds", EmitDefaultValue = false)]
        public int[] Status { get; set; }

        [DataMember(Name = "onsiteOrNot", EmitDefaultValue = false)]
        public string OnsiteOrNot { get; set; }

        [DataMember(Name = "workOrderNoOrMachineNo", EmitDefaultValue = false)]
        public string WorkOrderNoOrMachineNo { get; set; }

        //分页开始项的索引
        [DataMember(Name = "offset", EmitDefaultValue = true)]
        public int offset { get; set; }

        /// <summary>
        /// 后台端最大能接受1000条数据
        /// </summary>
        [DataMember(Name = "limit", EmitDefaultValue = true)]
        public int limit { get; set; }

    }
}
