/*
 * Maps the basic user info keys to properties and binds the generic base response to that payload.
 * Because EmitDefaultValue is false, IsDealerCN set to false is not written at all.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class UserInfoDto
    {
        [DataMember(Name = "isDealerCN", EmitDefaultValue = false)]
        public bool IsDealerCN { get; set; }
        [DataMember(Name = "cwsid", EmitDefaultValue = false)]
        public string CWSID { get; set; }
        [DataMember(Name = "userDisplayName", EmitDefaultValue = false)]
        public string UserDisplayName { get; set; }
    }

    internal class UserInfoResponse : AbstractResponse<UserInfoDto>
    {
        public UserInfoResponse()
        {

        }
    }
}
