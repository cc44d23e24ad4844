/*
 * Describes a request to unbind equipment. It holds the request id, serial number, model, end
 * customer, operator and operation date, and the dealer code and name.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class UnBindRequest
    {
        /// <summary>
        /// An Id of 0 and a null OperateDate are omitted on write; missing keys read back as 0 and
        /// null.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public long Id { get; set; }

        [DataMember(Name = "serialNumber", EmitDefaultValue = false)]
        public string SerialNumber { get; set; }

        [DataMember(Name = "equipmentModel", EmitDefaultValue = false)]
        public string EquipmentModel { get; set; }

        [DataMember(Name = "endCustomerName", EmitDefaultValue = false)]
        public string EndCustomerName { get; set; }

        [DataMember(Name = "operator", EmitDefaultValue = false)]
        public string Operator { get; set; }

        [DataMember(Name = "operateDate", EmitDefaultValue = false)]
        public DateTime? OperateDate { get; set; }


        [DataMember(Name = "dealerCode", EmitDefaultValue = false)]
        public string DealerCode { get; set; }


        [DataMember(Name = "dealerName", EmitDefaultValue = false)]
        public string DealerName { get; set; }


    }
}
