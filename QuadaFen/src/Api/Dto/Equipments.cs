/*
 * Describes one piece of equipment: its serial number, model, name note and type, binding and
 * new-binding flags, customer, total hours, last location with its time, status and dealer code.
 * Each member is dropped from output when it holds its type's default.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class Equipments
    {
        /// <summary>
        /// False is the bool default, so a false IsNewbound or BoundStatus is not written, and a
        /// missing key reads back as false.
        /// </summary>
        [DataMember(Name = "isNewbound", EmitDefaultValue = false)]
        public bool IsNewbound { get; set; }

        [DataMember(Name = "serialNumber", EmitDefaultValue = false)]
        public string SerialNumber { get; set; }

        [DataMember(Name = "equipmentModel", EmitDefaultValue = false)]
        public string EquipmentModel { get; set; }

        [DataMember(Name = "nameNote", EmitDefaultValue = false)]
        public string NameNote { get; set; }

        [DataMember(Name = "equipmentType", EmitDefaultValue = false)]
        public string EquipmentType { get; set; }

        [DataMember(Name = "boundStatus", EmitDefaultValue = false)]
        public bool BoundStatus { get; set; }

        [DataMember(Name = "customer", EmitDefaultValue = false)]
        public string Customer { get; set; }

        /// <summary>
        /// TotalHours and LocationTime are nullable, so only null is omitted; a TotalHours of 0 is
        /// still written.
        /// </summary>
        [DataMember(Name = "totalHours", EmitDefaultValue = false)]
        public double? TotalHours { get; set; }

        [DataMember(Name = "location", EmitDefaultValue = false)]
        public string Location { get; set; }

        [DataMember(Name = "locationTime", EmitDefaultValue = false)]
        public DateTime? LocationTime { get; set; }

        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string Status { get; set; }

        [DataMember(Name = "dealerCode", EmitDefaultValue = false)]
        public string DealerCode { get; set; }
    }
}
