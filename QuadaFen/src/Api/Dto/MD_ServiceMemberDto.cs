/*
 * Holds a service member record with its categories, level, contact, on-job flag, dates,
 * department and last change, plus the paged query used to list members. Personnel categories are
 * a list here. Operatable departments appear both as a list and as one string. The department is
 * given as a numeric id and also as a nested ServiceDepartmentDto.
 */
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace QuadaFen.Api.Dto
{
    public class MD_ServiceMemberDto
    {
        public string CWSID { get; set; }

        public string Name { get; set; }

        public List<string> PersonnelCategory { get; set; }

        public string ServiceLevel { get; set; }

        public string Contact { get; set; }

        public string OnJob { get; set; }

        public DateTime? OnboardingDate { get; set; }

        public DateTime? CertificationReceivedTime { get; set; }

        public DateTime? LevelEffectDate { get; set; }

        /// <summary>
        /// Department is a non-nullable long, so an unset department reads as 0 rather than null.
        /// </summary>
        public long Department { get; set; }

        //操作权限 用来获取userID(CWSID)
        public List<string> OperatableDepartment { get; set; }

        //操作权限 用来获取userID(CWSID)
        public string OperatableDepartments { get; set; }

        public string DealerCode { get; set; }

        public DateTime? LastModifyDate { get; set; }

        public string LastModifyByUser { get; set; }

        public string Remark { get; set; }
        public ServiceDepartmentDto MD_ServiceDepartmentDto { get; set; }

    }

    /// <summary>
    /// Pages and filters a member list by name, on-job flag, one or more levels, type and
    /// department ids, with Offset and Limit for paging. Each member is marked EmitDefaultValue
    /// false.
    /// </summary>
    public class PagedMemberResultRequestDto
    {

        [DataMember(Name = "limit", EmitDefaultValue = false)]
        public int Limit { get; set; }

        [DataMember(Name = "name", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "onJob", EmitDefaultValue = false)]
        public string OnJob { get; set; }

        [DataMember(Name = "level", EmitDefaultValue = false)]
        public List<string> Level { get; set; }


        [DataMember(Name = "type", EmitDefaultValue = false)]
        public string Type { get; set; }

        [DataMember(Name = "department", EmitDefaultValue = false)]
        public List<long> Department { get; set; }

        [DataMember(Name = "offset", EmitDefaultValue = false)]
        public int Offset { get; set; }
    }
}
