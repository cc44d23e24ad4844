namespace QuadaFen.Consts
{
    /// <summary>
    /// The text values are Chinese and English display labels, while Online and Offline are Y/N
    /// flags; code should compare against the matching kind.
    /// </summary>
    public static class EquipmentStatus
    {
        /// <summary>
        /// NA.
        /// </summary>
        public const string NA = "---";

        /// <summary>
        /// All.
        /// </summary>
        public const string All = "全部";

        /// <summary>
        /// Connected.
        /// </summary>
        public const string Connected = "已连接";

        /// <summary>
        /// Not Connected.
        /// </summary>
        public const string NotConnected = "未连接";

        /// <summary>
        /// All.
        /// </summary>
        public const string All_EN = "All";

        /// <summary>
        /// Connected.
        /// </summary>
        public const string Connected_EN = "Connected";

        /// <summary>
        /// Not Connected.
        /// </summary>
        public const string NotConnected_EN = "Not Connected";

        /// <summary>
        /// For Online.
        /// </summary>
        public const string Online = "Y";

        /// <summary>
        /// For Offline.
        /// </summary>
        public const string Offline = "N";
    }
}
