/*
 * Declares filter names in groups: the three category names, then the options for notification
 * type, publish date and expire date. Each value repeats its member name.
 */
namespace QuadaFen.Consts
{
    /// <summary>
    /// NotificationFilterCategory.
    /// </summary>
    public static class NotificationFilterCategory
    {
        public const string NotificationType = "NotificationType";

        public const string PublishDate = "PublishDate";

        public const string ExpireDate = "ExpireDate";

        public const string NotificationTypeAll = "NotificationTypeAll";

        public const string SystemNotification = "SystemNotification";

        public const string ProductNotification = "ProductNotification";

        /// <summary>
        /// The PublishDate and ExpireDate options mirror each other: All, latest month and latest
        /// year.
        /// </summary>
        public const string PublishDateAll = "PublishDateAll";

        public const string PublishLatestMonth = "PublishLatestMonth";

        public const string PublishLatestYear = "PublishLatestYear";

        public const string ExpireDateAll = "ExpireDateAll";

        public const string ExpireLatestMonth = "ExpireLatestMonth";

        public const string ExpireLatestYear = "ExpireLatestYear";
    }
}
