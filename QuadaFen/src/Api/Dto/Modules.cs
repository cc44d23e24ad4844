/*
 * Describes one module entry: a display name, Chinese and English names, a function code, a
 * display order and an optional image id.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class Modules
    {
        [DataMember(Name = "displayName", EmitDefaultValue = false)]
        public string DisplayName { get; set; }

        [DataMember(Name = "modelname_CN", EmitDefaultValue = false)]
        public string Modelname_CN { get; set; }

        [DataMember(Name = "modelname_EN", EmitDefaultValue = false)]
        public string Modelname_EN { get; set; }

        [DataMember(Name = "functionCode", EmitDefaultValue = false)]
        public string FunctionCode { get; set; }

        /// <summary>
        /// A DisplayIndex of 0 is not written, and a missing key reads back as 0, so index 0 and an
        /// absent index look the same.
        /// </summary>
        [DataMember(Name = "displayIndex", EmitDefaultValue = false)]
        public int DisplayIndex { get; set; }

        [DataMember(Name = "imageId", EmitDefaultValue = false)]
        public long? ImageId { get; set; }
    }
}
