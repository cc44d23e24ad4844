/*
 * Customer record with name, nation code, location, owner and backup contacts, postcode and email,
 * each mapped by its DataMember name. The phone fields OwnerPhone, OwnerTel and
 * AlternativeContactTel are plain strings with no format check, so any text passes through
 * unchanged.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// Every member is a string, so EmitDefaultValue = false only drops nulls; an empty string is
    /// still written.
    /// </summary>
    [DataContract]
    public class CustomerDto
    {
        /// <summary>
        /// 客户名称
        /// </summary>
        [DataMember(Name = "customerName", EmitDefaultValue = false)]
        public string CustomerName { get; set; }

        /// <summary>
        /// 国家编码
        /// </summary>
        [DataMember(Name = "nationCode", EmitDefaultValue = false)]
        public string NationCode { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        [DataMember(Name = "distanceLevel", EmitDefaultValue = false)]
        public string DistanceLevel { get; set; }

        /// <summary>
        /// 地址
        /// </summary>
        [DataMember(Name = "customerAddress", EmitDefaultValue = false)]
        public string CustomerAddress { get; set; }

        /// <summary>
        /// 所有者
        /// </summary>
        [DataMember(Name = "owner", EmitDefaultValue = false)]
        public string Owner { get; set; }

        /// <summary>
        /// 所有者手机号码
        /// </summary>
        [DataMember(Name = "ownerPhone", EmitDefaultValue = false)]
        public string OwnerPhone { get; set; }

        /// <summary>
        /// 所有者电话
        /// </summary>
        [DataMember(Name = "ownerTel", EmitDefaultValue = false)]
        public string OwnerTel { get; set; }

        /// <summary>
        /// 备用联系人
        /// </summary>
        [DataMember(Name = "alternativeContact", EmitDefaultValue = false)]
        public string AlternativeContact { get; set; }

        /// <summary>
        /// 备用联系人手机号
        /// </summary>
        [DataMember(Name = "alternativeContactTel", EmitDefaultValue = false)]
        public string AlternativeContactTel { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        [DataMember(Name = "postCode", EmitDefaultValue = false)]
        public string PostCode { get; set; }

        /// <summary>
        /// 客户邮箱
        /// </summary>
        [DataMember(Name = "customerEmail", EmitDefaultValue = false)]
        public string CustomerEmail { get; set; }

        /// <summary>
        /// Province, city and county are held as string identifiers, not names; turning them into
        /// place names is left to whatever reads this type.
        /// </summary>
        [DataMember(Name = "provinceId", EmitDefaultValue = false)]
        public string ProvinceId { get; set; }

        [DataMember(Name = "cityId", EmitDefaultValue = false)]
        public string CityId { get; set; }

        /// <summary>
        /// As with ProvinceId and CityId, a null value leaves "countyId" out of the output, so a
        /// receiver cannot tell null from absent.
        /// </summary>
        [DataMember(Name = "countyId", EmitDefaultValue = false)]
        public string CountyId { get; set; }
    }
}
