/*
 * Declares picture strings: a Resized marker, twelve picture category names, the same twelve names
 * with an ImageButton suffix, the same again with a DeleteImageButton suffix, and a .jpg
 * extension. Each category thus has three strings built by a fixed suffix, so any of them can be
 * formed from the category name.
 */
namespace QuadaFen.Consts
{
    public static class Pic
    {
        public const string Resized = "Resized";
        /// <summary>
        /// The twelve categories run from MachinePlate to ScenePhoto; both button blocks below keep
        /// this order, so the nth entry of each block belongs to the same category.
        /// </summary>
        public const string MachinePlate = "MachinePlate";
        public const string WorkingHour = "WorkingHour";
        public const string RepairingSpot = "RepairingSpot";
        public const string RepairingPartsOverview = "RepairingPartsOverview";
        public const string OldPartsTag = "OldPartsTag";
        public const string NewPartsTag = "NewPartsTag";
        public const string FinalDisassemblyOverview = "FinalDisassemblyOverview";
        public const string ComponentPartsPlate = "ComponentPartsPlate";
        public const string WitnessInformation = "WitnessInformation";
        public const string EnginePlate = "EnginePlate";
        public const string CustomerWithWarrantyCard = "CustomerWithWarrantyCard";
        public const string ScenePhoto = "ScenePhoto";
        /// <summary>
        /// Each value is the category name plus ImageButton; MachinePlate gives
        /// MachinePlateImageButton.
        /// </summary>
        public const string MachinePlateImageButton = "MachinePlateImageButton";
        public const string WorkingHourImageButton = "WorkingHourImageButton";
        public const string RepairingSpotImageButton = "RepairingSpotImageButton";
        public const string RepairingPartsOverviewImageButton = "RepairingPartsOverviewImageButton";
        public const string OldPartsTagImageButton = "OldPartsTagImageButton";
        public const string NewPartsTagImageButton = "NewPartsTagImageButton";
        public const string FinalDisassemblyOverviewImageButton = "FinalDisassemblyOverviewImageButton";
        public const string ComponentPartsPlateImageButton = "ComponentPartsPlateImageButton";
        public const string WitnessInformationImageButton = "WitnessInformationImageButton";
        public const string EnginePlateImageButton = "EnginePlateImageButton";
        public const string CustomerWithWarrantyCardImageButton = "CustomerWithWarrantyCardImageButton";
        public const string ScenePhotoImageButton = "ScenePhotoImageButton";
        /// <summary>
        /// Each value is the category name plus DeleteImageButton; ScenePhoto becomes
        /// ScenePhotoDeleteImageButton. A new category needs an entry in all three blocks to keep
        /// them aligned.
        /// </summary>
        public const string MachinePlateDeleteImageButton = "MachinePlateDeleteImageButton";
        public const string WorkingHourDeleteImageButton = "WorkingHourDeleteImageButton";
        public const string RepairingSpotDeleteImageButton = "RepairingSpotDeleteImageButton";
        public const string RepairingPartsOverviewDeleteImageButton = "RepairingPartsOverviewDeleteImageButton";
        public const string OldPartsTagDeleteImageButton = "OldPartsTagDeleteImageButton";
        public const string NewPartsTagDeleteImageButton = "NewPartsTagDeleteImageButton";
        public const string FinalDisassemblyOverviewDeleteImageButton = "FinalDisassemblyOverviewDeleteImageButton";
        public const string ComponentPartsPlateDeleteImageButton = "ComponentPartsPlateDeleteImageButton";
        public const string WitnessInformationDeleteImageButton = "WitnessInformationDeleteImageButton";
        public const string EnginePlateDeleteImageButton = "EnginePlateDeleteImageButton";
        public const string CustomerWithWarrantyCardDeleteImageButton = "CustomerWithWarrantyCardDeleteImageButton";
        public const string ScenePhotoDeleteImageButton = "ScenePhotoDeleteImageButton";
        /// <summary>
        /// The extension includes its leading dot, so appending it to MachinePlate gives
        /// MachinePlate.jpg with no separator added.
        /// </summary>
        public const string Jpg = ".jpg";
    }
}
