namespace QuadaFen.Consts
{
    /// <summary>
    /// Hyper link name enum.
    /// </summary>
    public static class Hyperlink
    {
        /// <summary>
        /// Term of use hyperlink.
        /// </summary>
        public const string TermsOfUse = "TermsOfUse";

        /// <summary>
        /// Privacy notice hyperlink.
        /// </summary>
        public const string PrivacyNotice = "PrivacyNotice";
    }
}
