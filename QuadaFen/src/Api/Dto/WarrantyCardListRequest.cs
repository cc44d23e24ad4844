/*
 * Carries the query for a warranty card listing: paging by Limit and Offset, sort order and field,
 * single-value filters, multi-value filters as arrays, and a warranty date range. EmitDefaultValue
 * false drops unset members from the serialized request.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class WarrantyCardListRequest
    {
        /// <summary>
        /// Limit and Offset are Int32, so a value of 0 is omitted. For example, the first page with
        /// Offset 0 is sent with no offset key at all.
        /// </summary>
        [DataMember(Name = "limit", EmitDefaultValue = false)]
        public Int32 Limit { get; set; }

        [DataMember(Name = "offset", EmitDefaultValue = false)]
        public Int32 Offset { get; set; }

        [DataMember(Name = "machineNo", EmitDefaultValue = false)]
        public string MachineNo { get; set; }

        [DataMember(Name = "eppServiceType", EmitDefaultValue = false)]
        public string EppServiceType { get; set; }

        [DataMember(Name = "sort", EmitDefaultValue = false)]
        public string Sort { get; set; }

        [DataMember(Name = "sortField", EmitDefaultValue = false)]
        public string SortField { get; set; }

        /// <summary>
        /// Array filters are omitted only when null; an empty array is not the default and is sent
        /// as an empty list.
        /// </summary>
        [DataMember(Name = "buyOutType", EmitDefaultValue = false)]
        public string[] BuyOutType { get; set; }

        [DataMember(Name = "enginerSupplier", EmitDefaultValue = false)]
        public string[] EnginerSupplier { get; set; }

        [DataMember(Name = "approvalStatus", EmitDefaultValue = false)]
        public Int32[] ApprovalStatus { get; set; }

        [DataMember(Name = "warrantyRegNo", EmitDefaultValue = false)]
        public string WarrantyRegNo { get; set; }

        [DataMember(Name = "machineModel", EmitDefaultValue = false)]
        public string[] MachineModel { get; set; }

        [DataMember(Name = "nationCode", EmitDefaultValue = false)]
        public string NationCode { get; set; }

        [DataMember(Name = "provinceId", EmitDefaultValue = false)]
        public string ProvinceId { get; set; }

        [DataMember(Name = "cityId", EmitDefaultValue = false)]
        public string CityId { get; set; }

        [DataMember(Name = "countyId", EmitDefaultValue = false)]
        public string CountyId { get; set; }

        [DataMember(Name = "warrantyStartDate", EmitDefaultValue = false)]
        public DateTime? WarrantyStartDate { get; set; }

        /// <summary>
        /// Unlike WarrantyStartDate, which is DateTime?, the end bound is a string and goes out
        /// exactly as set, with no date formatting by this class.
        /// </summary>
        [DataMember(Name = "warrantyEndDate", EmitDefaultValue = false)]
        public string WarrantyEndDate { get; set; }

        [DataMember(Name = "salesUnit", EmitDefaultValue = false)]
        public string[] SalesUnit { get; set; }

        [DataMember(Name = "maintenanceUnit", EmitDefaultValue = false)]
        public string[] MaintenanceUnit { get; set; }
    }
}
