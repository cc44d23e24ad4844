namespace QuadaFen.Consts
{
    /// <summary>
    /// Manual DisplayMode.
    /// </summary>
    public static class ManualDisplayMode
    {
        /// <summary>
        /// LightMode.
        /// </summary>
        public const string LightMode = "LightMode";

        /// <summary>
        /// DarkMode.
        /// </summary>
        public const string DarkMode = "DarkMode";
    }
}
