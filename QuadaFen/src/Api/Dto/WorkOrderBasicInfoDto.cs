/*
 * Holds the header data of a work order: order, machine and warranty registration numbers, status
 * as id and name, dealer and maintenance department, reporter and end customer. It also holds
 * appointment and contact details, purchase date, service car, work hours, site location and
 * description. Nullable members let an unset date, hour count or department stay null and be left
 * out of output.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class WorkOrderBasicInfoDto
    {
        [DataMember(Name = "workOrderNo", EmitDefaultValue = false)]
        public String WorkOrderNo { get; set; }

        [DataMember(Name = "machineNo", EmitDefaultValue = false)]
        public String MachineNo { get; set; }

        /// <summary>
        /// A status of 0 equals the Int32 default, so it is not written, and a missing key reads
        /// back as 0.
        /// </summary>
        [DataMember(Name = "workOrderStatus", EmitDefaultValue = false)]
        public Int32 WorkOrderStatus { get; set; }

        [DataMember(Name = "workOrderStatusName", EmitDefaultValue = false)]
        public String WorkOrderStatusName { get; set; }

        [DataMember(Name = "machineModel", EmitDefaultValue = false)]
        public string MachineModel { get; set; }

        [DataMember(Name = "warrantyRegistrationNo", EmitDefaultValue = false)]
        public String WarrantyRegistrationNo { get; set; }

        [DataMember(Name = "dealer", EmitDefaultValue = false)]
        public String Dealer { get; set; }

        /// <summary>
        /// Int64? holds the department as a number, while WarrantyCardListItem carries
        /// MaintenanceDept as a string.
        /// </summary>
        [DataMember(Name = "maintenanceDept", EmitDefaultValue = false)]
        public Int64? MaintenanceDept { get; set; }

        [DataMember(Name = "reportedBy", EmitDefaultValue = false)]
        public String ReportedBy { get; set; }

        [DataMember(Name = "reporterTel", EmitDefaultValue = false)]
        public String ReporterTel { get; set; }

        [DataMember(Name = "reportTime", EmitDefaultValue = false)]
        public DateTime? ReportTime { get; set; }

        [DataMember(Name = "endCustomerCode", EmitDefaultValue = false)]
        public String EndCustomerCode { get; set; }

        [DataMember(Name = "endCustomerName", EmitDefaultValue = false)]
        public String EndCustomerName { get; set; }

        [DataMember(Name = "appointmentTime", EmitDefaultValue = false)]
        public DateTime? AppointmentTime { get; set; }

        [DataMember(Name = "contactPerson", EmitDefaultValue = false)]
        public String ContactPerson { get; set; }

        [DataMember(Name = "contactTel", EmitDefaultValue = false)]
        public String ContactTel { get; set; }

        [DataMember(Name = "purchasingDate", EmitDefaultValue = false)]
        public DateTime? PurchasingDate { get; set; }

        [DataMember(Name = "serviceCarNumber", EmitDefaultValue = false)]
        public String ServiceCarNumber { get; set; }

        /// <summary>
        /// decimal?, so null is omitted while 0 hours is written, since 0 is not the default of a
        /// nullable.
        /// </summary>
        [DataMember(Name = "workHour", EmitDefaultValue = false)]
        public decimal? WorkHour { get; set; }

        [DataMember(Name = "constructionLocation", EmitDefaultValue = false)]
        public String ConstructionLocation { get; set; }

        [DataMember(Name = "workOrderDescription", EmitDefaultValue = false)]
        public String WorkOrderDescription { get; set; }
    }
}
