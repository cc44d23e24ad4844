/*
 * Declares approval status strings in long and short English forms and in Chinese; the Chinese set
 * has no Saved or All value.
 */
namespace QuadaFen.Consts
{
    public static class ApprovalStatus
    {
        public const string All = "All";
        public const string Saved = "Saved";
        public const string Rejected = "Rejected";
        public const string Approved = "Approved";
        /// <summary>
        /// The long form contains spaces and the short form is a different word, so one never
        /// equals the other.
        /// </summary>
        public const string WaitForApproval = "Wait For Approval";
        public const string WaitForApproval_Short = "Pending";
        public const string Rejected_CN = "审核未通过";
        public const string Approved_CN = "审核已通过";
        public const string Rejected_CN_Short = "未通过";
        public const string Approved_CN_Short = "已通过";
        public const string WaitForApproval_CN = "未审核";
    }
}
