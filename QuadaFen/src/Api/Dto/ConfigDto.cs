/*
 * One configuration item of a machine: a package number and description, plus one value number and
 * description within that package. EquipmentDto holds a list of these, and each string member is
 * omitted when null.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class ConfigDto
    {
        /// <summary>
        /// 配置包编号
        /// </summary>
        [DataMember(Name = "configuration", EmitDefaultValue = false)]
        public string Configuration { get; set; }

        /// <summary>
        /// 配置包描述
        /// </summary>
        [DataMember(Name = "configDesc", EmitDefaultValue = false)]
        public string ConfigDesc { get; set; }

        /// <summary>
        /// 配置包项编号
        /// </summary>
        [DataMember(Name = "configurationValue", EmitDefaultValue = false)]
        public string ConfigurationValue { get; set; }

        /// <summary>
        /// 配置包项描述
        /// </summary>
        [DataMember(Name = "configValueDesc", EmitDefaultValue = false)]
        public string ConfigValueDesc { get; set; }
    }
}
