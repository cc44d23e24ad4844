/*
 * Sends a notice made of a subject, content and a recipient list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class SendNoticesBoardRequest
    {

        [DataMember(Name = "subject", EmitDefaultValue = false)]
        public string Subject { get; set; }

        [DataMember(Name = "content", EmitDefaultValue = false)]
        public string Content { get; set; }

        /// <summary>
        /// A null SendToList is omitted, while an empty list is written as an empty array.
        /// </summary>
        [DataMember(Name = "sendToList", EmitDefaultValue = false)]
        public List<string> SendToList { get; set; }
    }
}
