/*
 * One page of unbind requests with an Amount count. UnBindRequestListResponse carries it inside
 * AbstractResponse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class UnBindRequestListDto
    {
        /// <summary>
        /// An Amount of 0 is not written.
        /// </summary>
        [DataMember(Name = "amount", EmitDefaultValue = false)]
        public int Amount { get; set; }
        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<UnBindRequest> Data { get; set; }
    }

    class UnBindRequestListResponse : AbstractResponse<UnBindRequestListDto>
    { }
}
