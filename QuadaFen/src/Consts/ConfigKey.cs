/*
 * Declares configuration key strings; nearly every value repeats its member name, so the constant
 * and the stored key read alike. Related keys come in groups: token and refresh-token values with
 * their expiration and last-time keys, English and Chinese name pairs for user and dealer, and
 * runs of work order, equipment and menu keys.
 */
namespace QuadaFen.Consts
{
    /// <summary>
    /// Configuration keys.
    /// </summary>
    public static class ConfigKey
    {
        public const string CookiePolicyFlag = "CookiePolicyFlag";
        public const string NewCookiePolicyFlag = "NewCookiePolicyFlag";
        public const string UserLoginName = "UserLoginName";
        public const string CWSID = "CWSID";
        public const string Token = "Token";
        /// <summary>
        /// RefreshToken has its own keys for expiration and last time, RefreshTokenExpiration and
        /// LastRefreshTokenTime, kept apart from the Token ones.
        /// </summary>
        public const string RefreshToken = "RefreshToken";
        public const string RedirectURL = "RedirectURL";
        public const string TokenExpiration = "TokenExpiration";
        public const string RefreshTokenExpiration = "RefreshTokenExpiration";
        public const string WorkOrderCreate = "WorkOrderCreate";
        public const string WorkOrderAssign = "WorkOrderAssign";
        public const string WorkOrderExecute = "WorkOrderExecute";
        public const string WorkOrderView = "WorkOrderView";
        public const string WarrantyCardManagement = "WarrantyCardManagement";
        public const string EquipmentBind = "EquipmentBind";
        public const string EquipmentBindRequestList = "EquipmentBindRequestList";
        public const string EquipmentEdit = "EquipmentEdit";
        public const string EquipmentManage = "EquipmentManage";
        public const string EquipmentUnBindList = "EquipmentUnBindList";
        public const string EquipmentUnbind = "EquipmentUnbind";
        /// <summary>
        /// EquipmentbindApproval and EquipmentlMenu keep their unusual casing and spelling in the
        /// value too, so a key typed from memory will likely not match.
        /// </summary>
        public const string EquipmentbindApproval = "EquipmentbindApproval";
        public const string EquipmentlMenu = "EquipmentlMenu";
        public const string MenuEBook = "MenuEBook";
        public const string MenuMachineEBook = "MenuMachineEBook";
        public const string MenuPartsEBook = "MenuPartsEBook";
        public const string MenuPeriodParts = "MenuPeriodParts";
        public const string EbookPDFDownLoad = "EbookPDFDownLoad";
        public const string MenuServiceManual = "MenuServiceManual";
        public const string MenuServiceManualSearch = "MenuServiceManualSearch";
        public const string MenuServiceLetter = "MenuServiceLetter";
        public const string H5Login = "H5Login";
        public const string LastTokenTime = "LastTokenTime";
        public const string LastRefreshTokenTime = "LastRefreshTokenTime";
        public const string UserName_EN = "UserName_EN";
        public const string UserName_CN = "UserName_CN";
        public const string DealerName_CN = "DealerName_CN";
        public const string DealerName_EN = "DealerName_EN";
        public const string Mobile = "Mobile";
        public const string Email = "Email";
        public const string UserType = "UserType";
        public const string IsCNDealer = "IsCNDealer";
        public const string PIN = "PIN";
        /// <summary>
        /// This is the one key whose value differs from its member name: LastNoticeReminder holds
        /// NoticeReminder, so code that uses the raw string must use that shorter form.
        /// </summary>
        public const string LastNoticeReminder = "NoticeReminder";
        public const string PushReminder = "PushReminder";
        public const string ThemeMode = "ThemeMode";
        public const string Language = "Language";
        public const string HaveLoggedApp = "HaveLoggedApp";
    }
}
