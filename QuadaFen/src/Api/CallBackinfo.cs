/*
 * Holds a user's login state in plain mutable properties: login name and IDs, access and refresh
 * tokens with their lifetimes and the times they were last obtained, a set of boolean feature
 * flags, and profile names and contact details. It has no logic of its own, so any expiry or
 * permission check is done by the code that reads it.
 */
using System;

namespace QuadaFen.Api
{
    public class CallBackinfo
    {
        /// <summary>
        /// 是否为中国经销商
        /// </summary>
        public bool IsCNDealer { get; set; }

        public string UserLoginName { get; set; }

        public string CWSID { get; set; }

        public string Token { get; set; }

        public string RefreshToken { get; set; }

        public string RedirectURL { get; set; }

        /// <summary>
        /// A bare integer; its unit and how it combines with LastTokenTime are decided by the
        /// caller, not here.
        /// </summary>
        public int TokenExpiration { get; set; }

        public int RefreshTokenExpiration { get; set; }

        public DateTime LastTokenTime { get; set; }

        public DateTime LastRefreshTokenTime { get; set; }


        /// <summary>
        /// Each flag from here down starts as false, so a new instance grants nothing until it is
        /// set.
        /// </summary>
        public bool WorkOrderCreate { get; set; }

        public bool WorkOrderAssign { get; set; }

        public bool WorkOrderExecute { get; set; }

        public bool WorkOrderView { get; set; }

        public bool WarrantyCardManagement { get; set; }

        public bool EquipmentBind { get; set; }

        public bool EquipmentBindRequestList { get; set; }

        public bool EquipmentEdit { get; set; }

        public bool EquipmentManage { get; set; }

        public bool EquipmentUnBindList { get; set; }

        public bool EquipmentUnbind { get; set; }

        public bool EquipmentbindApproval { get; set; }

        public bool EquipmentlMenu { get; set; }

        public bool MenuServiceLetter { get; set; }

        public bool MenuEBook { get; set; }

        public bool MenuServiceManual { get; set; }

        public bool MenuMachineEBook { get; set; }

        public bool MenuPartsEBook { get; set; }

        public bool MenuPeriodParts { get; set; }

        public bool EbookPDFDownLoad { get; set; }

        public bool MenuServiceManualSearch { get; set; }

        public string UserName_EN { get; set; }

        public string UserName_CN { get; set; }

        public string DealerName_CN { get; set; }

        public string DealerName_EN { get; set; }

        public string PhoneNumber { get; set; }

        public string Email { get; set; }

        public string UserType { get; set; }

        public bool HaveLoggedApp { get; set; }
    }
}
