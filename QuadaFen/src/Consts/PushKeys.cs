namespace QuadaFen.Consts
{
    /// <summary>
    /// Push keys.
    /// </summary>
    public static class PushKeys
    {
        /// <summary>
        /// Open page title key.
        /// </summary>
        public const string OpenPage = "OpenPage";

        /// <summary>
        /// Work order id key.
        /// </summary>
        public const string WorkOrderId = "WorkOrderID";
    }
}
