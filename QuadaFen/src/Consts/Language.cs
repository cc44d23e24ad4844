namespace QuadaFen.Consts
{
    /// <summary>
    /// Language that app support.
    /// </summary>
    public static class Language
    {
        /// <summary>
        /// English.
        /// </summary>
        public const string English = "en";

        /// <summary>
        /// Chinese.
        /// </summary>
        public const string Chinese = "zh-Hans";

        /// <summary>
        /// CultureInfo En.
        /// </summary>
        public const string CultureInfoEn = "en-US";

        /// <summary>
        /// CultureInfo Zh.
        /// </summary>
        public const string CultureInfoZh = "zh-CN";

        /// <summary>
        /// CultureInfo ZhTW.
        /// </summary>
        public const string CultureInfoZhTW = "zh-TW";

        /// <summary>
        /// CultureInfo ZhHK.
        /// </summary>
        public const string CultureInfoZhHK = "zh-HK";

        /// <summary>
        /// ShortCultureInfoCN.
        /// </summary>
        public const string ShortCultureInfoCN = "CN";
    }
}
