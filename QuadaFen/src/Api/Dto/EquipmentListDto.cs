/*
 * Summary of a machine list: total, online and offline counts, the Equipments rows, and two flags
 * for access to the parts book and the service manual.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// Counts of 0 and false flags are omitted when serialized, and nothing here checks that Online
    /// plus Offline equals Amount.
    /// </summary>
    [DataContract]
    public class EquipmentListDto
    {
        /// <summary>
        /// 总记录数
        /// </summary>
        [DataMember(Name = "amount", EmitDefaultValue = false)]
        public int Amount { get; set; }

        /// <summary>
        /// 在线
        /// </summary>
        [DataMember(Name = "onLine", EmitDefaultValue = false)]
        public int Online { get; set; }

        /// <summary>
        /// 离线
        /// </summary>
        [DataMember(Name = "offLine", EmitDefaultValue = false)]
        public int Offline { get; set; }

        /// <summary>
        /// 设备信息
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<Equipments> Data { get; set; }

        /// <summary>
        /// 访问备件权限
        /// </summary>
        [DataMember(Name = "partsBookAuthority", EmitDefaultValue = false)]
        public bool PartsBookAuthority { get; set; }

        /// <summary>
        /// 访问服务手册权限
        /// </summary>
        [DataMember(Name = "serviceManualAuthority", EmitDefaultValue = false)]
        public bool ServiceManualAuthority { get; set; }
    }
}
