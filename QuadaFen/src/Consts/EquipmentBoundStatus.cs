namespace QuadaFen.Consts
{
    /// <summary>
    /// Equipment Bound Status.
    /// </summary>
    public static class EquipmentBoundStatus
    {
        /// <summary>
        /// All.
        /// </summary>
        public const string All = "All";

        /// <summary>
        /// Y for Bound.
        /// </summary>
        public const string Bound = "Y";

        /// <summary>
        /// N for Unbound.
        /// </summary>
        public const string Unbound = "N";
    }
}
