namespace QuadaFen.Consts
{
    /// <summary>
    /// The ExpireDateType which can be used to filter notices.
    /// </summary>
    public static class ExpireDateType
    {
        /// <summary>
        /// Codes are two-digit strings and keep their leading zero.
        /// </summary>
        public const string All = "01";

        public const string LastMonth = "02";

        public const string LastYear = "03";
    }
}
