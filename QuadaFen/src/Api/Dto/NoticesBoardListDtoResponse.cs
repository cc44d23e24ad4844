/*
 * Wraps one page of notice list rows together with an Amount count. NoticesBoardListDtoResponse
 * carries that page inside AbstractResponse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    class NoticesBoardListDtoResponse : AbstractResponse<NoticesBoardListDto>
    {
    }

    [DataContract]
    public class NoticesBoardListDto
    {

        [DataMember(Name = "amount", EmitDefaultValue = false)]
        public int Amount { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<NoticesBoardListResultDto> Data { get; set; }
    }
}
