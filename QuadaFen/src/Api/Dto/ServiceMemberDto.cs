/*
 * Holds a service member with category, level, contact, on-job flag, dates, department and remark.
 * Category and operatable department are single strings here, and the record keeps both the id and
 * the name of the last modifier.
 */
using System;

namespace QuadaFen.Api.Dto
{
    public class ServiceMemberDto
    {
        public string CWSID { get; set; }

        public string Name { get; set; }

        public string PersonnelCategory { get; set; }

        public string ServiceLevel { get; set; }

        public string Contact { get; set; }

        public string OnJob { get; set; }

        public DateTime? OnboardingDate { get; set; }

        public DateTime? CertificationReceivedTime { get; set; }

        public DateTime? LevelEffectDate { get; set; }

        /// <summary>
        /// Department is a long id, so it reads as 0, not null, when unset. The nested department
        /// record sits in MD_ServiceDepartmentDto.
        /// </summary>
        public long Department { get; set; }

        public string OperatableDepartment { get; set; }

        public DateTime? LastModifyDate { get; set; }

        public string LastModifyByUser { get; set; }

        public string LastModifyByUserName { get; set; }

        public string Remark { get; set; }
        public ServiceDepartmentDto MD_ServiceDepartmentDto { get; set; }
    }
}
