/*
 * One machine's detail: the machine record under the key "data" plus its list of configuration
 * items. EquipmentResponse carries this type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class EquipmentDto
    {
        /// <summary>
        /// 设备信息
        /// </summary>
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public EquipmentMachineDto MachineDto { get; set; }

        /// <summary>
        /// 配置信息
        /// </summary>
        [DataMember(Name = "configDto", EmitDefaultValue = false)]
        public List<ConfigDto> ConfigDto { get; set; }
    }
}
