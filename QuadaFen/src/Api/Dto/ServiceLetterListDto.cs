/*
 * One page of service letters. Each item has a publication number, description, release date and
 * status held as strings, plus a read flag. Amount travels alongside the item list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class ServiceLetterItems
    {
        [DataMember(Name = "publicationNo", EmitDefaultValue = false)]
        public string PublicationNo { get; set; }
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }
        [DataMember(Name = "releaseDate", EmitDefaultValue = false)]
        public String ReleaseDate { get; set; }
        [DataMember(Name = "status", EmitDefaultValue = false)]
        public String Status { get; set; }

        /// <summary>
        /// IsRead is nullable, so false is written and only null is dropped; a missing key reads
        /// back as null, not false.
        /// </summary>
        [DataMember(Name = "isRead", EmitDefaultValue = false)]
        public bool? IsRead { get; set; }
    }

    [DataContract]
    public class ServiceLetterListDto
    {

        [DataMember(Name = "amount", EmitDefaultValue = false)]
        public int Amount { get; set; }

        [DataMember(Name = "data", EmitDefaultValue = false)]
        public List<ServiceLetterItems> Data { get; set; }


    }
}
