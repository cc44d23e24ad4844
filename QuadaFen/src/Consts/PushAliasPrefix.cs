namespace QuadaFen.Consts
{
    /// <summary>
    /// Alias Prefix.
    /// </summary>
    public static class PushAliasPrefix
    {
        /// <summary>
        /// const string Prefix = "P_".
        /// </summary>
        public const string Prefix = Prod;

        /// <summary>
        /// const string Prod = "P_".
        /// </summary>
        private const string Prod = "P_";

        /// <summary>
        /// const string QA = "Q_".
        /// </summary>
        private const string QA = "Q_";

        /// <summary>
        /// const string Dev = "D_".
        /// </summary>
        private const string Dev = "D_";
    }
}
