/*
 * Declares English and Chinese storage option labels plus two integer codes: InternalStorage is 1
 * and OtherApps is 0.
 */
namespace QuadaFen.Consts
{
    public static class DownloadOptions
    {
        public const string InternalStorage_EN = "Internal Storage";
        public const string ExternalStorage_EN = "External Storage";
        public const string InternalStorage_CN = "内部存储";
        public const string ExternalStorage_CN = "外部存储";

        public const int InternalStorage = 1;
        public const int OtherApps = 0;
    }
}
