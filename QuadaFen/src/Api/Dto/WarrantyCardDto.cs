/*
 * Models a machine's warranty card registration: sales and maintenance units, the registration
 * number, warranty and free-service date ranges, usage details, comments and approval state.
 * WarrantyCardFullDto bundles that card with audit, machine and customer objects into one payload,
 * and an internal response class binds the generic base to it. Members use EmitDefaultValue false,
 * so nulls, zero ids and false flags are dropped on output, and a missing key deserializes to the
 * member's default.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class WarrantyCardDto
    {
        /// <summary>
        /// An Id of 0 is the int default and is therefore never written, so a card with no id yet
        /// goes out without the key.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public int Id { get; set; }

        [DataMember(Name = "salesUnitCode", EmitDefaultValue = false)]
        public string SalesUnitCode { get; set; }

        [DataMember(Name = "salesUnit", EmitDefaultValue = false)]
        public string SalesUnit { get; set; }

        [DataMember(Name = "maintenanceCode", EmitDefaultValue = false)]
        public string MaintenanceCode { get; set; }

        [DataMember(Name = "maintenanceUnit", EmitDefaultValue = false)]
        public string MaintenanceUnit { get; set; }

        [DataMember(Name = "maintenanceUnitEmail", EmitDefaultValue = false)]
        public string MaintenanceUnitEmail { get; set; }

        /// <summary>
        /// Nullable long: null is omitted, but a department id of 0 is not the default of long? and
        /// is written.
        /// </summary>
        [DataMember(Name = "maintenanceDeptId", EmitDefaultValue = false)]
        public long? MaintenanceDeptId { get; set; }

        [DataMember(Name = "maintenanceDeptName", EmitDefaultValue = false)]
        public string MaintenanceDeptName { get; set; }

        [DataMember(Name = "warrantyRegNo", EmitDefaultValue = false)]
        public string WarrantyRegNo { get; set; }

        /// <summary>
        /// All dates are DateTime?, so an unset date stays null and is left out rather than being
        /// sent as DateTime.MinValue.
        /// </summary>
        [DataMember(Name = "pickUpDate", EmitDefaultValue = false)]
        public DateTime? PickUpDate { get; set; }

        [DataMember(Name = "warrantyStartDate", EmitDefaultValue = false)]
        public DateTime? WarrantyStartDate { get; set; }

        [DataMember(Name = "warrantyEndDate", EmitDefaultValue = false)]
        public DateTime? WarrantyEndDate { get; set; }

        [DataMember(Name = "freeServiceStartDate", EmitDefaultValue = false)]
        public DateTime? FreeServiceStartDate { get; set; }

        [DataMember(Name = "freeServiceEndDate", EmitDefaultValue = false)]
        public DateTime? FreeServiceEndDate { get; set; }

        [DataMember(Name = "userType", EmitDefaultValue = false)]
        public string UserType { get; set; }

        [DataMember(Name = "eppServiceType", EmitDefaultValue = false)]
        public string EppServiceType { get; set; }

        [DataMember(Name = "buyOutType", EmitDefaultValue = false)]
        public string BuyOutType { get; set; }

        /// <summary>
        /// The contract key keeps this exact casing. Renaming the property does not affect the key,
        /// but changing the Name stops the value from binding.
        /// </summary>
        [DataMember(Name = "csA_CVA", EmitDefaultValue = false)]
        public string CSA_CVA { get; set; }

        /// <summary>
        /// Key and property share this spelling, and the incoming key must match it character for
        /// character.
        /// </summary>
        [DataMember(Name = "warrantyHoursWhileDeliervy", EmitDefaultValue = false)]
        public string WarrantyHoursWhileDeliervy { get; set; }

        [DataMember(Name = "jobTarget", EmitDefaultValue = false)]
        public string JobTarget { get; set; }

        [DataMember(Name = "industEnv", EmitDefaultValue = false)]
        public string IndustEnv { get; set; }

        /// <summary>
        /// A plain bool, so false is never written and an absent key reads as false.
        /// </summary>
        [DataMember(Name = "remoteInfoProcessing", EmitDefaultValue = false)]
        public bool RemoteInfoProcessing { get; set; }

        [DataMember(Name = "dealerComments", EmitDefaultValue = false)]
        public string DealerComments { get; set; }

        [DataMember(Name = "cqlComments", EmitDefaultValue = false)]
        public string CQLComments { get; set; }

        /// <summary>
        /// Status is a string code here, with its display text in ApprovalStatusName, while the
        /// list request filters on status as Int32 values.
        /// </summary>
        [DataMember(Name = "approvalStatus", EmitDefaultValue = false)]
        public string ApprovalStatus { get; set; }

        [DataMember(Name = "approvalStatusName", EmitDefaultValue = false)]
        public string ApprovalStatusName { get; set; }

        [DataMember(Name = "approvalDate", EmitDefaultValue = false)]
        public DateTime? ApprovalDate { get; set; }

        [DataMember(Name = "approvalRemark", EmitDefaultValue = false)]
        public string ApprovalRemark { get; set; }

        [DataMember(Name = "registrationDate", EmitDefaultValue = false)]
        public DateTime? RegistrationDate { get; set; }

        [DataMember(Name = "applicationRemark", EmitDefaultValue = false)]
        public string ApplicationRemark { get; set; }

        [DataMember(Name = "salesUnitDisplayName", EmitDefaultValue = false)]
        public string SalesUnitDisplayName { get; set; }

        [DataMember(Name = "maintenanceUnitDisplayName", EmitDefaultValue = false)]
        public string MaintenanceUnitDisplayName { get; set; }

        [DataMember(Name = "batchChangeDate", EmitDefaultValue = false)]
        public DateTime? BatchChangeDate { get; set; }
    }

    /// <summary>
    /// Groups the card with its audit, machine and customer data; each part is null if the payload
    /// lacks it.
    /// </summary>
    [DataContract]
    public class WarrantyCardFullDto
    {
        [DataMember(Name = "audit", EmitDefaultValue = false)]
        public AuditingDto Audit { get; set; }

        [DataMember(Name = "machine", EmitDefaultValue = false)]
        public MachineDto Machine { get; set; }

        [DataMember(Name = "customer", EmitDefaultValue = false)]
        public CustomerDto Customer { get; set; }

        [DataMember(Name = "warrantyCard", EmitDefaultValue = false)]
        public WarrantyCardDto WarrantyCard { get; set; }

        /// <summary>
        /// False is omitted on output and assumed when the key is missing.
        /// </summary>
        [DataMember(Name = "showAuditingArea", EmitDefaultValue = false)]
        public bool ShowAuditingArea { get; set; }

    }

    /// <summary>
    /// Internal response type for the combined card payload.
    /// </summary>
    internal class WarrantyCardFullDtoResponse : AbstractResponse<WarrantyCardFullDto>
    {
        public WarrantyCardFullDtoResponse()
        {

        }
    }

    



}
