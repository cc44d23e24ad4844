namespace QuadaFen.Consts
{
    /// <summary>
    /// The leading digit seems to group the codes: order errors are 1 and 1001 to 1003, CC is 3001,
    /// e-book is 1000x and service manual is 2000x.
    /// </summary>
    public static class DcpErrorCode
    {
        /// <summary>
        /// The OrderCompletedError is 1.
        /// </summary>
        public const int OrderCompletedError = 1;

        /// <summary>
        /// The OrderStatusChangedError is 1001.
        /// </summary>
        public const int OrderStatusChangedError = 1001;

        /// <summary>
        /// The DepartmentPermissionError is 1002.
        /// </summary>
        public const int DepartmentPermissionError = 1002;

        /// <summary>
        /// The ServiceMemberRemovedError is 1003.
        /// </summary>
        public const int ServiceMemberRemovedError = 1003;

        /// <summary>
        /// The CC work order failed.
        /// </summary>
        public const int CCWorkOrderError = 3001;


        /// <summary>
        /// The get EBOOK file information failed.
        /// </summary>
        public const int EBOOKFileCheckError = 10001;

        /// <summary>
        /// The EBOOK file does not exist.
        /// </summary>
        public const int EBOOKFileNotExist = 10002;

        /// <summary>
        /// The EBOOK file is creating now, pls try again later.
        /// </summary>
        public const int EBOOKFileIsCreatingNow = 10003;

        /// <summary>
        /// The EBOOK file download failed.
        /// </summary>
        public const int EBOOKFileDownloadFailed = 10004;

        /// <summary>
        /// The get service manual file information failed.
        /// </summary>
        public const int ServiceManualCheckError = 20001;

        /// <summary>
        /// The service manual file does not exist.
        /// </summary>
        public const int ServiceManualFileNotExist = 20002;

        /// <summary>
        /// The service manual file download failed.
        /// </summary>
        public const int ServiceManualDownloadFailed = 20004;
    }
}
