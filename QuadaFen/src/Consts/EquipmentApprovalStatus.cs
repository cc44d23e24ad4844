namespace QuadaFen.Consts
{
    /// <summary>
    /// Equipment Approval Status.
    /// </summary>
    public static class EquipmentApprovalStatus
    {
        /// <summary>
        /// All.
        /// </summary>
        public const string All = "";

        /// <summary>
        /// Approved.
        /// </summary>
        public const string Approved = "10";

        /// <summary>
        /// Rejected.
        /// </summary>
        public const string Rejected = "20";

        /// <summary>
        /// Waiting approval.
        /// </summary>
        public const string WaitingApproval = "30";
    }
}
