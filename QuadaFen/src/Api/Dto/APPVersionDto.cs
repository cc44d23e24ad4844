/*
 * APPVersionRequest carries the app type to send, and APPVersionDto wraps a code, a message and an
 * APPVersionResult holding the type, version number and download address. Every member has a
 * DataContract name, and EmitDefaultValue = false leaves a null member out of serialized output
 * instead of writing null.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class APPVersionDto
    {
        [DataMember(Name = "code", EmitDefaultValue = false)]
        public string Code { get; set; }

        [DataMember(Name = "message", EmitDefaultValue = false)]
        public string Message { get; set; }

        [DataMember(Name = "result", EmitDefaultValue = false)]
        public APPVersionResult Result { get; set; }
    }

    /// <summary>
    /// app版本参数
    /// </summary>
    [DataContract]
    public class APPVersionRequest
    {
        [DataMember(Name = "appType", EmitDefaultValue = false)]
        public string AppType { get; set; }
    }

    /// <summary>
    /// Binds the generic response base to this payload type and adds nothing of its own.
    /// </summary>
    class APPVersionResponse : AbstractResponse<APPVersionDto>
    {
    }


    [DataContract]
    public class APPVersionResult
    {
        /// <summary>
        /// 类型
        /// </summary>
        [DataMember(Name = "appType", EmitDefaultValue = false)]
        public string AppType { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        [DataMember(Name = "versionNo", EmitDefaultValue = false)]
        public string VersionNo { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        [DataMember(Name = "appUrl", EmitDefaultValue = false)]
        public string AppUrl { get; set; }
    }





}
