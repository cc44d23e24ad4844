/*
 * Describes a service department by id, code, and Chinese and English names. Two response types
 * carry either a list of these departments or a plain list of strings.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class ServiceDepartmentDto
    {

        /// <summary>
        /// An Id of 0 is not written and reads back as 0 when missing.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public long Id { get; set; }

        [DataMember(Name = "departmentCode", EmitDefaultValue = false)]
        public string DepartmentCode { get; set; }

        [DataMember(Name = "departmentName_CN", EmitDefaultValue = false)]
        public string DepartmentName_CN { get; set; }

        [DataMember(Name = "departmentName_EN", EmitDefaultValue = false)]
        public string DepartmentName_EN { get; set; }

    }

    class ServiceDepartmentResponse : AbstractResponse<List<ServiceDepartmentDto>>
    { }


    class ServiceDepartmentStringListResponse : AbstractResponse<List<string>>
    { }
}
