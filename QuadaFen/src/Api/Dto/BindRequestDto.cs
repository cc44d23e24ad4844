/*
 * Full detail of one equipment bind request: the machine, its dealer and customer, purchase and
 * second-hand facts, the applicant, and the approval outcome. Every member maps to a camelCase key
 * through DataMember, and EmitDefaultValue = false omits any member still at its default when
 * serialized. For the two bool members this means false is never written: with BoundStatus = false
 * and SecondHand = false the keys "boundStatus" and "secondHand" are simply absent, and on reading
 * an absent key the property stays false.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// BindRequestResponse takes this type as its payload; BindRequest is the shorter list form of
    /// a request.
    /// </summary>
    [DataContract]
    public class BindRequestDto
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public long Id { get; set; }

        /// <summary>
        /// 经销商
        /// </summary>
        [DataMember(Name = "dealer", EmitDefaultValue = false)]
        public string Dealer { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        [DataMember(Name = "serialNumber", EmitDefaultValue = false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        [DataMember(Name = "model", EmitDefaultValue = false)]
        public string Model { get; set; }

        /// <summary>
        /// 铭牌名称
        /// </summary>
        [DataMember(Name = "nameNote", EmitDefaultValue = false)]
        public string NameNote { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        [DataMember(Name = "equipmentType", EmitDefaultValue = false)]
        public string EquipmentType { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        [DataMember(Name = "orderType", EmitDefaultValue = false)]
        public string OrderType { get; set; }

        /// <summary>
        /// 组织
        /// </summary>
        [DataMember(Name = "organization", EmitDefaultValue = false)]
        public string Organization { get; set; }

        /// <summary>
        /// 绑定状态
        /// </summary>
        [DataMember(Name = "boundStatus", EmitDefaultValue = false)]
        public bool BoundStatus { get; set; }

        /// <summary>
        /// 购买日期
        /// </summary>
        [DataMember(Name = "purchasingDate", EmitDefaultValue = false)]
        public DateTime? PurchasingDate { get; set; }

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
        /// 申请人
        /// </summary>
        [DataMember(Name = "applicant", EmitDefaultValue = false)]
        public string Applicant { get; set; }

        /// <summary>
        /// 授权类型
        /// </summary>
        [DataMember(Name = "approvalType", EmitDefaultValue = false)]
        public string ApprovalType { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        [DataMember(Name = "requestDate", EmitDefaultValue = false)]
        public DateTime? RequestDate { get; set; }

        /// <summary>
        /// 客户
        /// </summary>
        [DataMember(Name = "customer", EmitDefaultValue = false)]
        public string Customer { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        [DataMember(Name = "customerCode", EmitDefaultValue = false)]
        public string CustomerCode { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        [DataMember(Name = "approvalStatus", EmitDefaultValue = false)]
        public string ApprovalStatus { get; set; }

        /// <summary>
        /// Contact number of the approver, held as a plain string with no format check.
        /// </summary>
        [DataMember(Name = "approverTel", EmitDefaultValue = false)]
        public string ApproverTel { get; set; }

        [DataMember(Name = "administratorTel", EmitDefaultValue = false)]
        public string AdministratorTel { get; set; }

        /// <summary>
        /// Approver as free text; nothing here links it to ApproverTel.
        /// </summary>
        [DataMember(Name = "approver", EmitDefaultValue = false)]
        public string Approver { get; set; }

        /// <summary>
        /// Nullable, so a missing date stays null rather than DateTime.MinValue, and a null value
        /// is left out when serialized.
        /// </summary>
        [DataMember(Name = "approvalDate", EmitDefaultValue = false)]
        public DateTime? ApprovalDate { get; set; }

        /// <summary>
        /// Maps to "comments", while EQBindRequest uses "approvalComments", so the two types do not
        /// share a key for this text.
        /// </summary>
        [DataMember(Name = "comments", EmitDefaultValue = false)]
        public string Comments { get; set; }

    }
}
