/*
 * Holds one notice with its type, subject, content, creation date and expiry.
 * NoticeBoardDtoResponse closes AbstractResponse over it.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class NoticeBoard
    {
        [DataMember(Name = "noticeType", EmitDefaultValue = false)]
        public string NoticeType { get; set; }

        [DataMember(Name = "subject", EmitDefaultValue = false)]
        public string Subject { get; set; }

        [DataMember(Name = "content", EmitDefaultValue = false)]
        public string Content { get; set; }

        /// <summary>
        /// CreateDate and ValidTo are non-nullable, so only DateTime.MinValue, their default, is
        /// left out of the output.
        /// </summary>
        [DataMember(Name = "createDate", EmitDefaultValue = false)]
        public DateTime CreateDate { get; set; }

        [DataMember(Name = "validTo", EmitDefaultValue = false)]
        public DateTime ValidTo { get; set; }
    }

    class NoticeBoardDtoResponse : AbstractResponse<NoticeBoard>
    {

    }
}
