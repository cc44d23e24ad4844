/*
 * Holds a user's account, contact and address details as plain settable properties with no logic
 * of its own.
 */
using System;
namespace QuadaFen.Models
{
    /// <summary>
    /// 用户信息
    /// </summary>
    public class UserInfo
    {
        public string UserLoginName { get; set; }
        public string UserName { get; set; }
        public string CustomerBelonged { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string UserType { get; set; }
        /// <summary>
        /// LockOuttime is kept as a string, not a date, so any parsing is left to the code that
        /// reads it.
        /// </summary>
        public string LockOuttime { get; set; }
        public string UsernameSuffix { get; set; }
        public string LegalRepresentative { get; set; }
        /// <summary>
        /// These Nullable members let a missing date, flag, count or ID stay null rather than
        /// default to a zero date, false or zero, so readers must check HasValue before using them.
        /// </summary>
        public Nullable<DateTime> LastLoginDate { get; set; }
        public Nullable<bool> NeedChangPassword { get; set; }
        public Nullable<int> LoginErrorCount { get; set; }
        public Nullable<long> AddressListID { get; set; }
        public string NationID { get; set; }
        public string NationName { get; set; }
        public string PrivinceID { get; set; }
        public string PrivinceName { get; set; }
        public string CityID { get; set; }
        public string CityName { get; set; }
        public string CountryID { get; set; }
        public string CountryName { get; set; }
        public string AddressLine { get; set; }
        public Nullable<bool> IsVisitor { get; set; }
        public string FreezingOperator { get; set; }
        public Nullable<DateTime> FreezingTime { get; set; }
        public string CWSID { get; set; }
    }
}
