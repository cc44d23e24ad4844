/*
 * Holds four query parameter prefixes, each ending in '=' so the value is appended directly.
 */
namespace QuadaFen.Consts
{
    public static class PdfDdownload
    {
        public const string ContentID = "contentID=";
        public const string Language = "language=";
        public const string PublicationNo = "publicationNo=";
        public const string FileID = "fileID=";
    }
}
