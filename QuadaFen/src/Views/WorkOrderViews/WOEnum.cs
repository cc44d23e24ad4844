namespace QuadaFen.Views.WorkOrderViews
{
    /// <summary>
    /// The work order states after which OfflineNotice offers the offline retry instead of entering
    /// offline mode. Completed is the server's status 9; the server's statuses run 1 to 9 and have
    /// no upload state, so the two upload states take the next free numbers.
    /// </summary>
    public static class WOEnum
    {
        public enum WorkOrderStatusCode
        {
            STATUS_Complted = 9,
            STATUS_Uploading = 10,
            STATUS_Uploading_Failed = 11
        }
    }
}
