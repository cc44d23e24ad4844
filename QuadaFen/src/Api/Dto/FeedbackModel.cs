/*
 * Wraps a list of Modules with a HasModules flag. FeedbackModelResponse, internal to the assembly,
 * closes AbstractResponse over this model.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class FeedbackModel
    {
        [DataMember(Name = "model", EmitDefaultValue = false)]
        public List<Modules> Model { get; set; }

        [DataMember(Name = "hasModules", EmitDefaultValue = false)]
        public bool HasModules { get; set; }
    }

    class FeedbackModelResponse : AbstractResponse<FeedbackModel>
    {

    }
}
