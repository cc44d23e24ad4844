namespace QuadaFen.Consts
{
    /// <summary>
    /// H5 Page URL.
    /// </summary>
    public static class H5Page
    {
        /// <summary>
        /// The default media.
        /// </summary>
        public const string DefaultMedia = "https://sec.ch9.ms/ch9/5d93/a1eab4bf-3288-4faf-81c4-294402a85d93/XamarinShow_mid.mp4";

        /// <summary>
        /// E-book query page full url.
        /// </summary>
        public const string EBookQuery = "?machineModel={machineModel}&serialNumber={serialNumber}";

        /// <summary>
        /// ServiceManualQuery.
        /// </summary>
        public const string ServiceManualQuery = "?SelectMachine={machineModel}&SelectSerialnumber={serialNumber}";

        /// <summary>
        /// Parts E-Book query page.
        /// </summary>
        public const string PeriodMaintenancePartsQuery = "/period/parts/list";

        /// <summary>
        /// MachineEBookQueryPage.
        /// </summary>
        public const string MachineEBookQueryPage = "/machine/ebook/filter";

        /// <summary>
        /// MachineEBookQueryPage.
        /// </summary>
        public const string MachineEBookQueryResultPage = "/machine/ebook/list";

        /// <summary>
        /// MachineEBookListPage.
        /// </summary>
        public const string MachineEBookListPage = "machine/ebook/list";

        /// <summary>
        /// MachineEBookInfoPage.
        /// </summary>
        public const string MachineEBookInfoPage = "machine/ebook/info";

        /// <summary>
        /// PartsEBookQueryPage.
        /// </summary>
        public const string PartsEBookQueryPage = "/parts/ebook/filter";

        /// <summary>
        /// PartsEBookAuxiliaryQueryPage.
        /// </summary>
        public const string PartsEBookMaterialAuxiliaryListPage = "/parts/material/list?modelType=";

        /// <summary>
        /// PartsDetail.
        /// </summary>
        public const string PartsDetail = "period/parts/info";

        /// <summary>
        /// ServiceManualQueryPage.
        /// </summary>
        public const string ServiceManualQueryPage = "/main/ServiceManual";

        /// <summary>
        /// ServiceManualDetailPage.
        /// </summary>
        public const string ServiceManualDetailPage = "ServiceManual/ServiceManualDetail";

        /// <summary>
        /// The main page.
        /// </summary>
        public const string MainPage = "/main/home";

        /// <summary>
        /// The chart page URL suffix.
        /// </summary>
        public const string ChartPageQuery = "?serialNumber={serialNumber}";

        /// <summary>
        /// ChartPage url.
        /// </summary>
        public const string ChartPage = "charts";

        /// <summary>
        /// ServiceLetterQueryPage page.
        /// </summary>
        public const string ServiceLetterQueryPage = "/ServiceLetter/filter";

        /// <summary>
        /// ServiceLetterQueryResultPage page.
        /// </summary>
        public const string ServiceLetterQueryResultPage = "/ServiceLetter/letterDetail";

        /// <summary>
        /// ServiceLetterInfoPage.
        /// </summary>
        public const string ServiceLetterInfoPage = "/ServiceLetter/letterDetail";

        /// <summary>
        /// ServiceLetterPDFPage.
        /// </summary>
        public const string ServiceLetterPDFPage = "/ServiceLetter/letterPDF";

        /// <summary>
        /// ServiceLetterQuery.
        /// </summary>
        public const string ServiceLetterQuery = "?publicationNo={publicationNo}";
    }
}
