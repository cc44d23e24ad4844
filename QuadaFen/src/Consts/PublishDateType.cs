namespace QuadaFen.Consts
{
    /// <summary>
    /// The PublishDateType which can be used to filter notices.
    /// </summary>
    public static class PublishDateType
    {
        /// <summary>
        /// Same codes as ExpireDateType; keep the two sets in step if the server changes them.
        /// </summary>
        public const string All = "01";

        public const string LastMonth = "02";

        public const string LastYear = "03";
    }
}
