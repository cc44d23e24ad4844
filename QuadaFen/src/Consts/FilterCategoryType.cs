namespace QuadaFen.Consts
{
    /// <summary>
    /// The FilterCategoryType.
    /// </summary>
    public static class FilterCategoryType
    {
        /// <summary>
        /// The InitialState.
        /// </summary>
        public const string InitialState = "0";

        /// <summary>
        /// The NotificationType.
        /// </summary>
        public const string NotificationType = "1";

        /// <summary>
        /// The PublishDateType.
        /// </summary>
        public const string PublishDateType = "2";

        /// <summary>
        /// The ExpireDateType.
        /// </summary>
        public const string ExpireDateType = "3";
    }
}
