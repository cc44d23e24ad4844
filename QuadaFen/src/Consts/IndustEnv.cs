namespace QuadaFen.Consts
{
    /// <summary>
    /// Ind Eng.
    /// </summary>
    public static class IndustEnv
    {
        /// <summary>
        /// Other (CN).
        /// </summary>
        public const string Other_CN = "其他";

        /// <summary>
        /// Other (EN).
        /// </summary>
        public const string Other_EN = "Other";
    }
}
