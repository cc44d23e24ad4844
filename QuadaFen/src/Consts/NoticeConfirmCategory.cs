namespace QuadaFen.Consts
{
    /// <summary>
    /// The type of confirmation.
    /// </summary>
    public static class NoticeConfirmCategory
    {
        /// <summary>
        /// The NotificationTypeConfirm.
        /// </summary>
        public const string NotificationTypeConfirm = "NotificationTypeConfirm";

        /// <summary>
        /// The PublishDateConfirm.
        /// </summary>
        public const string PublishDateConfirm = "PublishDateConfirm";

        /// <summary>
        /// The ExpireDateConfirm.
        /// </summary>
        public const string ExpireDateConfirm = "ExpireDateConfirm";
    }
}
