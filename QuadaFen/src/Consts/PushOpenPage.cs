namespace QuadaFen.Consts
{
    /// <summary>
    /// Push open page type.
    /// </summary>
    public static class PushOpenPage
    {
        /// <summary>
        /// Work order before dispatch detail.
        /// </summary>
        public const string WorkOrderBeforeDispatchDetail = "WOBeforeDispatchDetail";

        /// <summary>
        /// Work order before execution detail.
        /// </summary>
        public const string WorkOrdeBeforeExecutionDetail = "WOBeforeExecutionDetail";
    }
}
