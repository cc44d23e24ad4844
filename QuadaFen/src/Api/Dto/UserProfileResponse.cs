/*
 * Describes the signed-in user's profile as a data contract: identity and contact strings, session
 * token values with their expiration numbers, and a long run of boolean flags named after menus
 * and actions. An internal response type wraps it. Deserializing a payload that lacks a flag
 * leaves it false. Serializing drops every false flag and every null string because
 * EmitDefaultValue is false.
 */
using System;
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    [DataContract]
    public class UserProfile
    {
        [DataMember(Name = "cwsid", EmitDefaultValue = false)]
        public string Cwsid { get; set; }
        [DataMember(Name = "email", EmitDefaultValue = false)]
        public string Email { get; set; }
        [DataMember(Name = "phoneNumber", EmitDefaultValue = false)]
        public string PhoneNumber { get; set; }
        [DataMember(Name = "redirectURL", EmitDefaultValue = false)]
        public string RedirectURL { get; set; }
        /// <summary>
        /// With EmitDefaultValue false, an expiration of 0 is omitted on output and a missing key
        /// reads back as 0, so the two cases cannot be told apart.
        /// </summary>
        [DataMember(Name = "refreshTokenExpiration", EmitDefaultValue = false)]
        public Int32 RefreshTokenExpiration { get; set; }
        /// <summary>
        /// Token and RefreshToken are plain strings; a null value is omitted on output.
        /// </summary>
        [DataMember(Name = "token", EmitDefaultValue = false)]
        public string Token { get; set; }
        [DataMember(Name = "refreshToken", EmitDefaultValue = false)]
        public string RefreshToken { get; set; }
        [DataMember(Name = "tokenExpiration", EmitDefaultValue = false)]
        public Int32 TokenExpiration { get; set; }
        [DataMember(Name = "userLoginName", EmitDefaultValue = false)]
        public string UserLoginName { get; set; }
        [DataMember(Name = "userType", EmitDefaultValue = false)]
        public string UserType { get; set; }
        /// <summary>
        /// From here on every member is a Boolean, so only true flags appear when the object is
        /// serialized, and a reader must treat an absent flag as false.
        /// </summary>
        [DataMember(Name = "eBookExport", EmitDefaultValue = false)]
        public Boolean EBookExport { get; set; }
        [DataMember(Name = "ebookPDFDownLoad", EmitDefaultValue = false)]
        public Boolean EbookPDFDownLoad { get; set; }
        [DataMember(Name = "equipmentBind", EmitDefaultValue = false)]
        public Boolean EquipmentBind { get; set; }
        [DataMember(Name = "equipmentBindRequestList", EmitDefaultValue = false)]
        public Boolean EquipmentBindRequestList { get; set; }
        [DataMember(Name = "equipmentEdit", EmitDefaultValue = false)]
        public Boolean EquipmentEdit { get; set; }
        [DataMember(Name = "equipmentManage", EmitDefaultValue = false)]
        public Boolean EquipmentManage { get; set; }
        [DataMember(Name = "equipmentUnBindList", EmitDefaultValue = false)]
        public Boolean EquipmentUnBindList { get; set; }
        [DataMember(Name = "equipmentUnbind", EmitDefaultValue = false)]
        public Boolean EquipmentUnbind { get; set; }
        [DataMember(Name = "equipmentbindApproval", EmitDefaultValue = false)]
        public Boolean EquipmentbindApproval { get; set; }
        [DataMember(Name = "isCNDealer", EmitDefaultValue = false)]
        public Boolean IsCNDealer { get; set; }
        [DataMember(Name = "menuEBook", EmitDefaultValue = false)]
        public Boolean MenuEBook { get; set; }
        [DataMember(Name = "menuMachineEBook", EmitDefaultValue = false)]
        public Boolean MenuMachineEBook { get; set; }
        [DataMember(Name = "menuPartsEBook", EmitDefaultValue = false)]
        public Boolean MenuPartsEBook { get; set; }
        [DataMember(Name = "menuPeriodParts", EmitDefaultValue = false)]
        public Boolean MenuPeriodParts { get; set; }
        [DataMember(Name = "menuServiceManual", EmitDefaultValue = false)]
        public Boolean MenuServiceManual { get; set; }
        [DataMember(Name = "menuServiceManualSearch", EmitDefaultValue = false)]
        public Boolean MenuServiceManualSearch { get; set; }
        [DataMember(Name = "sbomWordDownLoad", EmitDefaultValue = false)]
        public Boolean SbomWordDownLoad { get; set; }
        [DataMember(Name = "warrantyCardManagement", EmitDefaultValue = false)]
        public Boolean WarrantyCardManagement { get; set; }
        [DataMember(Name = "workOrderAssign", EmitDefaultValue = false)]
        public Boolean WorkOrderAssign { get; set; }
        [DataMember(Name = "workOrderCreate", EmitDefaultValue = false)]
        public Boolean WorkOrderCreate { get; set; }
        [DataMember(Name = "workOrderExecute", EmitDefaultValue = false)]
        public Boolean WorkOrderExecute { get; set; }
        /// <summary>
        /// Data member names are matched case-sensitively, so this flag binds only to the key
        /// spelled with a capital W, unlike the camelCase keys above.
        /// </summary>
        [DataMember(Name = "WorkOrderView", EmitDefaultValue = false)]
        public Boolean WorkOrderView { get; set; }


    }

    /// <summary>
    /// Binds the generic base response to UserProfile; it is internal, so only this assembly sees
    /// it.
    /// </summary>
    internal class UserProfileResponse : AbstractResponse<UserProfile>
    {
        public UserProfileResponse()
        {

        }
    }
}
