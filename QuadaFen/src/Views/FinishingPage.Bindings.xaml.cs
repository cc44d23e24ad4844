/*
 * Supplies the Xamarin.Forms bindings for the finishing page, each a path resolved against the
 * page's binding context: a resized image path and a has-picture flag for each of five pictures
 * under Pictures, plus three state flags and two commands.
 */
using Xamarin.Forms;

namespace QuadaFen.Views
{
    public partial class FinishingPage : ContentPage
    {
        /// <summary>
        /// Each getter is expression-bodied, so every access builds a new Binding instead of
        /// returning one shared instance.
        /// </summary>
        private static Binding NewPartsTagPathBinding => new Binding("Pictures.NewPartsTag.ResizedPath");

        private static Binding NewPartsTagHasPictureBinding => new Binding("Pictures.NewPartsTag.HasPicture");

        private static Binding FinalDisassemblyOverviewPathBinding => new Binding("Pictures.FinalDisassemblyOverview.ResizedPath");

        private static Binding FinalDisassemblyOverviewHasPictureBinding => new Binding("Pictures.FinalDisassemblyOverview.HasPicture");

        private static Binding ScenePhotoPathBinding => new Binding("Pictures.ScenePhoto.ResizedPath");

        private static Binding ScenePhotoHasPictureBinding => new Binding("Pictures.ScenePhoto.HasPicture");

        private static Binding ComponentPartsPlatePathBinding => new Binding("Pictures.ComponentPartsPlate.ResizedPath");

        private static Binding ComponentPartsPlateHasPictureBinding => new Binding("Pictures.ComponentPartsPlate.HasPicture");

        private static Binding WitnessInformationPathBinding => new Binding("Pictures.WitnessInformation.ResizedPath");

        private static Binding WitnessInformationHasPictureBinding => new Binding("Pictures.WitnessInformation.HasPicture");

        /// <summary>
        /// These paths sit directly on the binding context, not under Pictures.
        /// </summary>
        private static Binding IsExecutableBinding => new Binding("IsExecutable");

        private static Binding IsEditableBinding => new Binding("IsEditable");

        private static Binding IsButtonEnabledBinding => new Binding("IsButtonEnabled");

        /// <summary>
        /// Paths are matched by name at run time, so renaming a bound property without changing its
        /// string here breaks the binding with no compile error.
        /// </summary>
        private static Binding TempLeaveCommandBinding => new Binding("TempLeaveCommand");

        private static Binding FinishCommandBinding => new Binding("FinishCommand");
    }
}
