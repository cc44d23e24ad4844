/*
 * Pairs a notice type code with its display name. NoticeBoardTypeDtoResponse carries a list of
 * these pairs inside AbstractResponse.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class NoticeBoardType
    {
        [DataMember(Name = "noticeType", EmitDefaultValue = false)]
        public string NoticeType { get; set; }

        [DataMember(Name = "noticeName", EmitDefaultValue = false)]
        public string NoticeName { get; set; }
    }

    class NoticeBoardTypeDtoResponse : AbstractResponse<List<NoticeBoardType>>
    {

    }
}
