/*
 * Search key for live data; EmitDefaultValue = true writes serialNumber even when it is null.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class EquipmentRealTimeSearchDto
    {
        [DataMember(Name="serialNumber", EmitDefaultValue =true)]
        public string serialNumber { get; set; }
    }
}
