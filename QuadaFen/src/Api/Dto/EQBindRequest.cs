/*
 * One equipment bind request with its ID, dealer and applicant, request and approval details,
 * machine model and type, purchase and industry facts, previous dealer and customer. Some members
 * come as a code and a display name side by side, such as orderType with orderTypeName and
 * industry with industryName. The type keeps both, and nothing ties them, so changing one side
 * leaves the other as it was. Dates are strings here, unlike the DateTime? in BindRequestDto, so
 * they keep whatever format the sender used.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// SecondhandStatus and BoundStatus are bools with EmitDefaultValue = false, so false is never
    /// written and an absent key reads back as false.
    /// </summary>
    [DataContract]
    public class EQBindRequest
    {
        /// <summary>
        /// ID
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public long Id { get; set; }

        /// <summary>
        /// 经销商编码
        /// </summary>
        [DataMember(Name = "dealerCode", EmitDefaultValue = false)]
        public string DealerCode { get; set; }


        /// <summary>
        /// 序列号
        /// </summary>
        [DataMember(Name = "serialNumber", EmitDefaultValue = false)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// 申请人
        /// </summary>
        [DataMember(Name = "applicant", EmitDefaultValue = false)]
        public string Applicant { get; set; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        [DataMember(Name = "applicantName", EmitDefaultValue = false)]
        public string ApplicantName { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        [DataMember(Name = "requestDate", EmitDefaultValue = false)]
        public string RequestDate { get; set; }

        /// <summary>
        /// 审批状态（authorizationStatus）
        /// </summary>
        [DataMember(Name = "approvalStatus", EmitDefaultValue = false)]
        public string ApprovalStatus { get; set; }

        /// <summary>
        /// 审批人
        /// </summary>
        [DataMember(Name = "approver", EmitDefaultValue = false)]
        public string Approver { get; set; }

        /// <summary>
        /// 审批意见
        /// </summary>
        [DataMember(Name = "approvalComments", EmitDefaultValue = false)]
        public string ApprovalComments { get; set; }

        /// <summary>
        /// 审批人联系电话
        /// </summary>
        [DataMember(Name = "approverContactNo", EmitDefaultValue = false)]
        public string ApproverContactNo { get; set; }

        /// <summary>
        /// 铭牌名称
        /// </summary>
        [DataMember(Name = "nameNote", EmitDefaultValue = false)]
        public string NameNote { get; set; }

        /// <summary>
        /// 购买时间
        /// </summary>
        [DataMember(Name = "purchaseDate", EmitDefaultValue = false)]
        public string PurchaseDate { get; set; }

        /// <summary>
        /// 行业（industry）
        /// </summary>
        [DataMember(Name = "industry", EmitDefaultValue = false)]
        public string Industry { get; set; }

        /// <summary>
        /// 二手状态
        /// </summary>
        [DataMember(Name = "secondhandStatus", EmitDefaultValue = false)]
        public bool SecondhandStatus { get; set; }

        /// <summary>
        /// 产品型号
        /// </summary>
        [DataMember(Name = "equipmentModel", EmitDefaultValue = false)]
        public string EquipmentModel { get; set; }

        /// <summary>
        /// 产品类型（equipmentType）
        /// </summary>
        [DataMember(Name = "equipmentTypeName", EmitDefaultValue = false)]
        public string EquipmentTypeName { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        [DataMember(Name = "orderType", EmitDefaultValue = false)]
        public string OrderType { get; set; }


        /// <summary>
        /// Held alongside OrderType; nothing in this type keeps the two consistent.
        /// </summary>
        [DataMember(Name = "orderTypeName", EmitDefaultValue = false)]
        public string OrderTypeName { get; set; }


        /// <summary>
        /// 绑定状态
        /// </summary>
        [DataMember(Name = "boundStatus", EmitDefaultValue = false)]
        public bool BoundStatus { get; set; }

        /// <summary>
        /// Display form next to Industry; the two are set independently.
        /// </summary>
        [DataMember(Name = "industryName", EmitDefaultValue = false)]
        public string IndustryName { get; set; }

        /// <summary>
        /// The property and the key "preDealercode" both use a lowercase c, and the serialized key
        /// must match it exactly.
        /// </summary>
        [DataMember(Name = "preDealercode", EmitDefaultValue = false)]
        public string PreDealercode { get; set; }

        [DataMember(Name = "preDealerName", EmitDefaultValue = false)]
        public string PreDealerName { get; set; }

        /// <summary>
        /// Text status next to ApprovalStatus; both are strings and are filled independently.
        /// </summary>
        [DataMember(Name = "appStatusName", EmitDefaultValue = false)]
        public string AppStatusName { get; set; }

        [DataMember(Name = "dealerName", EmitDefaultValue = false)]
        public string DealerName { get; set; }

        /// <summary>
        /// Customer display name; the customer code is CustomerBelonged below.
        /// </summary>
        [DataMember(Name = "customerName", EmitDefaultValue = false)]
        public string CustomerName { get; set; }

        /// <summary>
        /// The key is "adminContactNo", while BindRequestDto uses "administratorTel", so the two
        /// types cannot read this value from each other's output.
        /// </summary>
        [DataMember(Name = "adminContactNo", EmitDefaultValue = false)]
        public string AdminContactNo { get; set; }

        /// <summary>
        /// A string, not DateTime?, so no date parsing happens on deserialization and the sender's
        /// text is stored as it arrives.
        /// </summary>
        [DataMember(Name = "approvalDate", EmitDefaultValue = false)]
        public string ApprovalDate { get; set; }

        /// <summary>
        /// 客户编码
        /// </summary>
        [DataMember(Name = "customerBelonged", EmitDefaultValue = false)]
        public string CustomerBelonged { get; set; }

    }
}
