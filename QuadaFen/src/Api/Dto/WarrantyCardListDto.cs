/*
 * Describes one row of a warranty card listing as a data contract: id, approval status,
 * registration number, machine, key dates, units, customer and owner. The response class wraps
 * PageWarrantyCardListResult rather than this item, so rows arrive through that page type.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class WarrantyCardListItem
    {
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int Id { get; set; }

        [DataMember(Name = "approvalStatus", EmitDefaultValue = false)]
        public string ApprovalStatus { get; set; }

        /// <summary>
        /// The property is WarrantyRegNo but the key is warrantyRegistrationNo, unlike
        /// WarrantyCardDto, which uses warrantyRegNo; keep the key when renaming.
        /// </summary>
        [DataMember(Name = "warrantyRegistrationNo", EmitDefaultValue = false)]
        public string WarrantyRegNo { get; set; }

        [DataMember(Name = "machineModel", EmitDefaultValue = false)]
        public string MachineModel { get; set; }

        [DataMember(Name = "machineNo", EmitDefaultValue = false)]
        public string MachineNo { get; set; }

        /// <summary>
        /// Dates are nullable, so rows without a date omit it rather than carrying
        /// DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "registrationDate", EmitDefaultValue = false)]
        public DateTime? RegistrationDate { get; set; }

        [DataMember(Name = "purchasingDate", EmitDefaultValue = false)]
        public DateTime? PurchasingDate { get; set; }

        [DataMember(Name = "warrantyStartDate", EmitDefaultValue = false)]
        public DateTime? WarrantyStartDate { get; set; }

        [DataMember(Name = "salesUnit", EmitDefaultValue = false)]
        public string SalesUnit { get; set; }

        [DataMember(Name = "maintenanceUnit", EmitDefaultValue = false)]
        public string MaintenanceUnit { get; set; }

        [DataMember(Name = "maintenanceDept", EmitDefaultValue = false)]
        public string MaintenanceDept { get; set; }

        [DataMember(Name = "customerName", EmitDefaultValue = false)]
        public string CustomerName { get; set; }

        [DataMember(Name = "owner", EmitDefaultValue = false)]
        public string Owner { get; set; }

        [DataMember(Name = "ownerPhone", EmitDefaultValue = false)]
        public string OwnerPhone { get; set; }
    }

    /// <summary>
    /// Internal; binds the base response to a page of results.
    /// </summary>
    internal class WarrantyCardListResponse : AbstractResponse<PageWarrantyCardListResult>
    {
        public WarrantyCardListResponse()
        {

        }
    }
}
