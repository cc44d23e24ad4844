/*
 * Carries a machine's warranty registration: registration number, model, machine number, purchase
 * and invoice dates, front frame and engine numbers with the engine supplier, and whether and when
 * the car was returned.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class MachineDto
    {
        [DataMember(Name = "warrantyRegNo", EmitDefaultValue = false)]
        public string WarrantyRegNo { get; set; }
        [DataMember(Name = "machineModel", EmitDefaultValue = false)]
        public string MachineModel { get; set; }
        [DataMember(Name = "machineNo", EmitDefaultValue = false)]
        public string MachineNo { get; set; }
        [DataMember(Name = "purchasingDate", EmitDefaultValue = false)]
        public DateTime? PurchasingDate { get; set; }
        [DataMember(Name = "invoiceDate", EmitDefaultValue = false)]
        public DateTime? InvoiceDate { get; set; }
        [DataMember(Name = "frontFrameNo", EmitDefaultValue = false)]
        public string FrontFrameNo { get; set; }
        [DataMember(Name = "engineNo", EmitDefaultValue = false)]
        public string EngineNo { get; set; }
        [DataMember(Name = "engineSupplier", EmitDefaultValue = false)]
        public string EngineSupplier { get; set; }
        /// <summary>
        /// A false CarReturned and a null ReturnedDate are both omitted, since each equals its
        /// type's default. The nullable dates drop only on null.
        /// </summary>
        [DataMember(Name = "carReturned", EmitDefaultValue = false)]
        public bool CarReturned { get; set; }
        [DataMember(Name = "returnedDate", EmitDefaultValue = false)]
        public DateTime? ReturnedDate { get; set; }
    }
}
