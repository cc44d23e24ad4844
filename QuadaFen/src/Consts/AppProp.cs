/*
 * Declares string keys whose values each match their member name, so every place that uses these
 * constants shares one spelling.
 */
namespace QuadaFen.Consts
{
    public static class AppProp
    {
        public const string UserDealer = "UserDealer";
        public const string CallBackInfo = "CallBackInfo";
        public const string IsOffLineOperationMode = "IsOffLineOperationMode";
        public const string ExecutingCounter = "ExecutingCounter";
        public const string OriginalSegNo = "OriginalSegNo";
        public const string FaultPictures = "FaultPictures";
        public const string ViewPictures = "ViewPictures";
        public const string CurrentSegments = "CurrentSegments";
        public const string CurrentWorkOrder = "CurrentWorkOrder";
        public const string ExecutingWorkOrderList = "ExecutingWorkOrderList";
        /// <summary>
        /// Five keys end in DataStore; ServiceDepartmentDataStore and ServiceDepartments are
        /// separate keys, so choose between them with care.
        /// </summary>
        public const string WorkOrderDataStore = "WorkOrderDataStore";
        public const string WarrantyCardDataStore = "WarrantyCardDataStore";
        public const string ServiceDepartmentDataStore = "ServiceDepartmentDataStore";
        public const string ServiceMemberDataStore = "ServiceMemberDataStore";
        public const string NotificationDataStore = "NotificationDataStore";
        public const string ServiceDepartments = "ServiceDepartments";
        public const string OperationQueue = "OperationQueue";
        /// <summary>
        /// IsOffline and IsOffLineOperationMode have different values, so they name different
        /// entries.
        /// </summary>
        public const string IsOffline = "IsOffline";
    }
}
