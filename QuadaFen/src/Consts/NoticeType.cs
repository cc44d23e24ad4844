namespace QuadaFen.Consts
{
    /// <summary>
    /// The NoticeType can be used to filter notices.
    /// </summary>
    public static class NoticeType
    {
        /// <summary>
        /// "All" is text while the others are two-digit codes, so All is not part of the numeric
        /// code set. "02" does not appear here.
        /// </summary>
        public const string All = "All";

        public const string SystemNotice = "01";

        public const string ProductSupport = "03";
    }
}
