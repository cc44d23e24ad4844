/*
 * One row of a notice list: its id, type, subject, creation and expiry dates, read flag and a
 * summary.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class NoticesBoardListResultDto
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public long ID { get; set; }

        [DataMember(Name = "noticeType", EmitDefaultValue = false)]
        public string NoticeType { get; set; }

        [DataMember(Name = "subject", EmitDefaultValue = false)]
        public string Subject { get; set; }

        /// <summary>
        /// CreateDate and ValidTo are strings here, not DateTime as in NoticeBoard, so any parsing
        /// falls to the caller.
        /// </summary>
        [DataMember(Name = "createDate", EmitDefaultValue = false)]
        public string CreateDate { get; set; }

        [DataMember(Name = "validTo", EmitDefaultValue = false)]
        public string ValidTo { get; set; }

        /// <summary>
        /// IsRead is nullable, so false is written and only null is dropped.
        /// </summary>
        [DataMember(Name = "isRead", EmitDefaultValue = false)]
        public bool? IsRead { get; set; }

        [DataMember(Name = "summary", EmitDefaultValue = false)]
        public string Summary { get; set; }

    }
}
