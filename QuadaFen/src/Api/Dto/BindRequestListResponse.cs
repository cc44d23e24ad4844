/*
 * Pairs the total record count with a list of BindRequest rows, and binds that pair to the generic
 * response base.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using QuadaFen.Api.Dto;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// An Amount of 0 or a null Data list is omitted on serialization.
    /// </summary>
    [DataContract]
    public class BindRequestListDto
    {
        /// <summary>
        /// 总记录数
        /// </summary>
        [DataMember(Name = "amount", EmitDefaultValue = false)]
        public int Amount { get; set; }

        /// <summary>
        /// 设备信息
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<BindRequest> Data { get; set; }
    }

    class BindRequestListResponse : AbstractResponse<BindRequestListDto>
    {
    }
}
