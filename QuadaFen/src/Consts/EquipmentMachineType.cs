namespace QuadaFen.Consts
{
    /// <summary>
    /// Equipment Machine Model Type.
    /// </summary>
    /// <remarks>
    /// Motor Grader: MG.
    /// Soil Compactor: SCOM.
    /// TrackTypeTractor: TTT.
    /// Wheel Loader: WL.
    /// </remarks>
    public static class EquipmentMachineType
    {
        /// <summary>
        /// All.
        /// </summary>
        public const string All = "";

        /// <summary>
        /// Motor Grader: MG.
        /// </summary>
        public const string MotorGrader = "MG";

        /// <summary>
        /// Soil Compactor: SCOM.
        /// </summary>
        public const string SoilCompactor = "SCOM";

        /// <summary>
        /// TrackTypeTractor: TTT.
        /// </summary>
        public const string TrackTypeTractor = "TTT";

        /// <summary>
        /// Wheel Loader: WL.
        /// </summary>
        public const string WheelLoader = "WL";
    }
}
