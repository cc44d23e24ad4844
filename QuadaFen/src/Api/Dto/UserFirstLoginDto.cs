/*
 * Carries the profile fields a user fills in at first login as a data contract with camelCase
 * keys: job, departments, region codes, address and contact details. An internal response type
 * wraps it. Every member is a string with EmitDefaultValue false, so a null field is left out of
 * the serialized output, while an empty string is still written.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class UserFirstLoginDto
    {
        [DataMember(Name = "jobTitle", EmitDefaultValue = false)]
        public string JobTitle { get; set; }
        [DataMember(Name = "operatableDepartment", EmitDefaultValue = false)]
        public string OperatableDepartment { get; set; }
        [DataMember(Name = "department", EmitDefaultValue = false)]
        public string Department { get; set; }
        [DataMember(Name = "nationCode", EmitDefaultValue = false)]
        public string NationCode { get; set; }
        [DataMember(Name = "provinceId", EmitDefaultValue = false)]
        public string ProvinceId { get; set; }
        [DataMember(Name = "cityId", EmitDefaultValue = false)]
        public string CityId { get; set; }
        [DataMember(Name = "countyId", EmitDefaultValue = false)]
        public string CountyId { get; set; }
        [DataMember(Name = "detailAddress", EmitDefaultValue = false)]
        public string DetailAddress { get; set; }
        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string Email { get; set; }
        [DataMember(Name = "mobile", EmitDefaultValue = false)]
        public string Mobile { get; set; }
    }

    /// <summary>
    /// Binds the generic base response to this payload type.
    /// </summary>
    internal class UserFirstLoginResponse : AbstractResponse<UserFirstLoginDto>
    {
        public UserFirstLoginResponse()
        {

        }
    }
}
