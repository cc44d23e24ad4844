/*
 * Describes a part used on an order segment: segment number, material number and description, and
 * quantity. PartResponse wraps it in AbstractResponse.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    class PartResponse : AbstractResponse<PartResultDto>
    { }

    [DataContract]
    public class PartResultDto
    {
        [DataMember(Name = "orderSegNo", EmitDefaultValue = false)]
        public string OrderSegNo { get; set; }

        [DataMember(Name = "materialNumber", EmitDefaultValue = false)]
        public string MaterialNumber { get; set; }

        [DataMember(Name = "materialDesc", EmitDefaultValue = false)]
        public string MaterialDesc { get; set; }

        /// <summary>
        /// A Quantity of 0 is omitted on write and reads back as 0 when missing.
        /// </summary>
        [DataMember(Name = "quantity", EmitDefaultValue = false)]
        public int Quantity { get; set; }
    }
}
