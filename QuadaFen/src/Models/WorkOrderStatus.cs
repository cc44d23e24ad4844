namespace QuadaFen.Models
{
    /// <summary>
    /// Work order status ids as WorkOrder.WorkOrderStatus holds them (see
    /// Utility.GetStatusNameById for the names).
    /// </summary>
    public static class WorkOrderStatus
    {
        public const int Created = 1;
        public const int Cancelled = 2;
        public const int Assigned = 3;
        public const int Departed = 4;
        public const int Arrived = 5;
        public const int OnHold = 6;
        public const int Pending = 7;
        public const int Finishing = 8;
        public const int Completed = 9;
    }
}
