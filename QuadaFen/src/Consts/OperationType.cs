/*
 * Declares three operation name strings, each equal to its member name.
 */
namespace QuadaFen.Consts
{
    public static class OperationType
    {
        public const string UpdateWorkOrderSegment = "UpdateWorkOrderSegment";
        public const string UploadPictures = "UploadPictures";

        public const string CopyFinishedSegHistory = "CopyFinishedSegHistory";
    }
}
