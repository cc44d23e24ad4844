namespace QuadaFen.Consts
{
    /// <summary>
    /// Current H5 Page navigate list when native side back button pressed.
    /// </summary>
    public static class CurrentH5Page
    {
        /// <summary>
        /// For index page.
        /// </summary>
        public const string MachineEBookQueryPage = "filter";

        /// <summary>
        /// For machine e-book query page.
        /// </summary>
        public const string MachineEBookListPage = "list";

        /// <summary>
        /// For machine e-book info page.
        /// </summary>
        public const string MachineEBookInfoPage = "info";
        
        /// <summary>
        /// For parts e-book query page.
        /// </summary>
        public const string PartsEBookQueryPage = "filter";

        /// <summary>
        /// For parts e-book auxiliary query page.
        /// </summary>
        public const string PartsEBookAuxiliaryQueryPage = "list";

        /// <summary>
        /// For parts e-book query page.
        /// </summary>
        public const string PeriodMaintenancePartsQuery = "list";

        /// <summary>
        /// ServiceManualQueryPage url suffix.
        /// </summary>
        public const string ServiceManualQueryPage = "list";

        /// <summary>
        /// ServiceManualDetailPage url suffix.
        /// </summary>
        public const string ServiceManualDetailPage = "info";

        /// <summary>
        /// LoginPage url suffix.
        /// </summary>
        public const string LoginPage = "login";

        /// <summary>
        /// ChartPage url suffix.
        /// </summary>
        public const string ChartPage = "charts";

        /// <summary>
        /// ServiceLetterQueryPage url suffix.
        /// </summary>
        public const string ServiceLetterQueryPage = "filter";

        /// <summary>
        /// ServiceLetterDetailPage url suffix.
        /// </summary>
        public const string ServiceLetterDetailPage = "letterDetail";

        /// <summary>
        /// The PDF view page.
        /// </summary>
        public const string ServiceLetterPdfPage = "letterPDF";
    }
}
