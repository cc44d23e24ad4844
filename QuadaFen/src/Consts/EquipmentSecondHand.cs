namespace QuadaFen.Consts
{
    /// <summary>
    /// EquipmentSecondHand.
    /// </summary>
    public static class EquipmentSecondHand
    {
        /// <summary>
        /// All.
        /// </summary>
        public const string All = "All";

        /// <summary>
        /// Yes.
        /// </summary>
        public const string Yes = "Y";

        /// <summary>
        /// No.
        /// </summary>
        public const string No = "N";
    }
}
