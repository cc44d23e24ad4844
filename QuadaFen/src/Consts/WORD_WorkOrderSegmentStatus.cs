namespace QuadaFen.Consts
{
    /// <summary>
    /// Status of a work order segment; the values are the status ids the server sends (1 to 9, the
    /// same ids as Utility.GetStatusNameById).
    /// </summary>
    public enum WORD_WorkOrderSegmentStatus
    {
        ToBeDispatched = 1,
        Rejected = 2,
        ToBeExecuted = 3,
        ToBeArrived = 4,
        Arrived = 5,
        TemporaryLeft = 6,
        TemporaryFinished = 7,
        Finished = 8,
        Completed = 9
    }
}
