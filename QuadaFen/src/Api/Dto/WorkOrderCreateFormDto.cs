/*
 * Supplies the options for a new work order form: the main dealer plus the selectable departments
 * and service cars as SelectListItem lists. An internal class binds the generic base response to
 * it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    public class WorkOrderCreateFormDto
    {
        [DataMember(Name = "mainDealer", EmitDefaultValue = false)]
        public string MainDealer { get; set; }

        [DataMember(Name = "departments", EmitDefaultValue = false)]
        public List<SelectListItem> Departments{ get; set; }

        [DataMember(Name = "serviceCars", EmitDefaultValue = false)]
        public List<SelectListItem> ServiceCars { get; set; }

    }

    internal class WorkOrderCreateFormResponse : AbstractResponse<WorkOrderCreateFormDto>
    {
        public WorkOrderCreateFormResponse()
        {

        }
    }
}
