/*
 * Describes a picture linked to an order segment by segment number, with a name, type and path.
 * PicturesResponse carries a list of these pictures.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    public class PictureDto
    {
        [DataMember(Name = "orderSegNo", EmitDefaultValue = false)]
        public string OrderSegNo { get; set; }
        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }
        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type { get; set; }
        [DataMember(Name = "path", EmitDefaultValue = false)]
        public string Path { get; set; }
    }
    class PicturesResponse : AbstractResponse<List<PictureDto>> { }
}
