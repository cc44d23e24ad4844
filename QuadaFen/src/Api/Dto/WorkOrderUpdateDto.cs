using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// Work order update dto.
    /// </summary>
    public class WorkOrderUpdateDto
    {
        /// <summary>
        /// Gets or sets work order service segment.
        /// </summary>
        [DataMember(Name = "workOrderBasicInfoDto", EmitDefaultValue = false)]
        public WorkOrderBasicInfoDto WorkOrderBasicInfoDto { get; set; }

        /// <summary>
        /// Gets or sets department list.
        /// </summary>
        [DataMember(Name = "departmentList", EmitDefaultValue = false)]
        public List<SelectListItem> DepartmentList { get; set; }

        /// <summary>
        /// Gets or sets car list.
        /// </summary>
        [DataMember(Name = "carList", EmitDefaultValue = false)]
        public List<SelectListItem> CarList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is authorize.
        /// </summary>
        [DataMember(Name = "isAuthorized", EmitDefaultValue = false)]
        public bool IsAuthorized { get; set; }

        /// <summary>
        /// Gets or sets the value of min service type.
        /// </summary>
        [DataMember(Name = "minServiceType", EmitDefaultValue = false)]
        public int? MinServiceType { get; set; }

        /// <summary>
        /// Gets or sets the value of max service type.
        /// </summary>
        [DataMember(Name = "maxServiceType", EmitDefaultValue = false)]
        public int? MaxServiceType { get; set; }
    }

    /// <summary>
    /// Wraps a single update payload rather than a list, unlike the segment response.
    /// </summary>
    internal class WorkOrderUpdateResponse : AbstractResponse<WorkOrderUpdateDto>
    {
    }
}
