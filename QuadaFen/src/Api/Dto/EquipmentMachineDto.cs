/*
 * Full record of one machine: dealer, serial number, model, nameplate name, type and binding
 * state, customer and sub-account, location and contact, industry and second-hand status, last
 * edit, customer code and order type. EquipmentDto holds it as its "data" member. Every field but
 * SecondHand is a string mapped by its DataMember name, and each is left out of serialized output
 * when null.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// LastEditedTime is a string, not a date, so it keeps the sender's format and nothing here
    /// parses it.
    /// </summary>
    [DataContract]
    public class EquipmentMachineDto
    {
        /// <summary>
        /// 经销商
        /// </summary>
        [DataMember(Name = "dealer", EmitDefaultValue = false)]
        public string Dealer { get; set; }

        /// <summary>
        /// 经销商代码
        /// </summary>
        [DataMember(Name = "dealerCode", EmitDefaultValue = false)]
        public string DealerCode { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        [DataMember(Name = "serialNumber", EmitDefaultValue = false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        [DataMember(Name = "machineModel", EmitDefaultValue = false)]
        public string MachineModel { get; set; }

        /// <summary>
        /// 铭牌名称
        /// </summary>
        [DataMember(Name = "nameNote", EmitDefaultValue = false)]
        public string NameNote { get; set; }

        /// <summary>
        /// Machine type as a single string; there is no separate code and name as in EQBindRequest.
        /// </summary>
        [DataMember(Name = "machineType", EmitDefaultValue = false)]
        public string MachineType { get; set; }


        /// <summary>
        /// A string here, while BindRequestDto and EQBindRequest declare "boundStatus" as bool, so
        /// the same key has different types across these DTOs.
        /// </summary>
        [DataMember(Name = "boundStatus", EmitDefaultValue = false)]
        public string BoundStatus { get; set; }

        /// <summary>
        /// 客户名
        /// </summary>
        [DataMember(Name = "customer", EmitDefaultValue = false)]
        public string Customer { get; set; }

        /// <summary>
        /// 从属机构
        /// </summary>
        [DataMember(Name = "subAccount", EmitDefaultValue = false)]
        public string SubAccount { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        [DataMember(Name = "country", EmitDefaultValue = false)]
        public string Country { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        [DataMember(Name = "postalCode", EmitDefaultValue = false)]
        public string PostalCode { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember(Name = "address", EmitDefaultValue = false)]
        public string Address { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        [DataMember(Name = "contact", EmitDefaultValue = false)]
        public string Contact { get; set; }

        /// <summary>
        /// 行业
        /// </summary>
        [DataMember(Name = "industry", EmitDefaultValue = false)]
        public string Industry { get; set; }

        /// <summary>
        /// 二手状态
        /// </summary>
        [DataMember(Name = "secondHand", EmitDefaultValue = false)]
        public bool SecondHand { get; set; }

        /// <summary>
        /// 前经销商
        /// </summary>
        [DataMember(Name = "previousDealer", EmitDefaultValue = false)]
        public string PreviousDealer { get; set; }

        /// <summary>
        /// 上次修改人
        /// </summary>
        [DataMember(Name = "lastEditedBy", EmitDefaultValue = false)]
        public string LastEditedBy { get; set; }

        /// <summary>
        /// 上次修改时间
        /// </summary>
        [DataMember(Name = "lastEditedTime", EmitDefaultValue = false)]
        public string LastEditedTime { get; set; }

        /// <summary>
        /// Code form kept next to Country; nothing here keeps the two in step.
        /// </summary>
        [DataMember(Name = "countryCode", EmitDefaultValue = false)]
        public string CountryCode { get; set; }

        /// <summary>
        /// Code form kept next to Industry, filled independently of it.
        /// </summary>
        [DataMember(Name = "industryCode", EmitDefaultValue = false)]
        public string IndustryCode { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        [DataMember(Name = "customerBelonged", EmitDefaultValue = false)]
        public string CustomerBelonged { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        [DataMember(Name = "orderType", EmitDefaultValue = false)]
        public string OrderType { get; set; }


    }
}
