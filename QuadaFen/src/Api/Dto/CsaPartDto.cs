/*
 * One required part on a work order line: the order and line numbers say where it belongs, and the
 * material number, description and quantity say what is needed.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// A Quantity of 0 is left out when serialized, because EmitDefaultValue is false.
    /// </summary>
    [DataContract]
    public class CsaPartDto
    {
        /// <summary>
        /// 工单号
        /// </summary>
        [DataMember(Name = "orderNo", EmitDefaultValue = false)]
        public string OrderNo { get; set; }

        /// <summary>
        /// 工单项号
        /// </summary>
        [DataMember(Name = "segNo", EmitDefaultValue = false)]
        public string SegNo { get; set; }

        /// <summary>
        /// Materia编号
        /// </summary>
        [DataMember(Name = "materialNumber", EmitDefaultValue = false)]
        public string MaterialNumber { get; set; }


        /// <summary>
        /// Materia描述
        /// </summary>
        [DataMember(Name = "materialDesc", EmitDefaultValue = false)]
        public string MaterialDesc { get; set; }

        /// <summary>
        /// 需求数量
        /// </summary>
        [DataMember(Name = "quantity", EmitDefaultValue = false)]
        public int Quantity { get; set; }


    }
}
