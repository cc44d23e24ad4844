/*
 * Groups the twelve photo slots of one repair order segment and opens a viewer when one of them is
 * tapped. Each slot is a PictureInfo property that raises PropertyChanged through SetProperty when
 * it is replaced. The constructor builds ImageClickCommand, which passes the tapped PictureInfo to
 * OnImageClickCommand. That handler finds the picture among the slots and pushes a PictureViewer
 * page onto the current Shell navigation stack.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace QuadaFen.Models
{
    public class FaultPictures : ObservableObject
    {
        private string orderSegNo;

        private PictureInfo wholeMachine;
        private PictureInfo workingHour;
        private PictureInfo repairingSpot;
        private PictureInfo repairingPartsOverview;
        private PictureInfo oldPartsTag;
        private PictureInfo newPartsTag;
        private PictureInfo finalDisassemblyOverview;
        private PictureInfo componentPartsPlate;
        private PictureInfo witnessInformation;
        private PictureInfo enginePlate;
        private PictureInfo customerWithWarrantyCard;
        private PictureInfo scenePhoto;

        public Command ImageClickCommand { get; }
        /// <summary>
        /// Plain auto-property: changing it raises no PropertyChanged.
        /// </summary>
        public bool IsNotDownloadComplete { get; set; }
        public string OrderSegNo
        {
            get => orderSegNo;
            set => SetProperty(ref orderSegNo, value);
        }

        public PictureInfo WholeMachine
        {
            get => wholeMachine;
            set => SetProperty(ref wholeMachine, value);
        }

        public PictureInfo WorkingHour
        {
            get => workingHour;
            set => SetProperty(ref workingHour, value);
        }

        public PictureInfo RepairingSpot
        {
            get => repairingSpot;
            set => SetProperty(ref repairingSpot, value);
        }

        public PictureInfo RepairingPartsOverview
        {
            get => repairingPartsOverview;
            set => SetProperty(ref repairingPartsOverview, value);
        }

        public PictureInfo OldPartsTag
        {
            get => oldPartsTag;
            set => SetProperty(ref oldPartsTag, value);
        }

        public PictureInfo NewPartsTag
        {
            get => newPartsTag;
            set => SetProperty(ref newPartsTag, value);
        }

        public PictureInfo FinalDisassemblyOverview
        {
            get => finalDisassemblyOverview;
            set => SetProperty(ref finalDisassemblyOverview, value);
        }

        public PictureInfo ComponentPartsPlate
        {
            get => componentPartsPlate;
            set => SetProperty(ref componentPartsPlate, value);
        }

        public PictureInfo WitnessInformation
        {
            get => witnessInformation;
            set => SetProperty(ref witnessInformation, value);
        }

        public PictureInfo EnginePlate
        {
            get => enginePlate;
            set => SetProperty(ref enginePlate, value);
        }

        public PictureInfo CustomerWithWarrantyCard
        {
            get => customerWithWarrantyCard;
            set => SetProperty(ref customerWithWarrantyCard, value);
        }

        public PictureInfo ScenePhoto
        {
            get => scenePhoto;
            set => SetProperty(ref scenePhoto, value);
        }

        public FaultPictures()
        {
            // Command<PictureInfo> casts the command parameter to PictureInfo before calling the
            // handler.
            ImageClickCommand = new Command<PictureInfo>(OnImageClickCommand);
        }

        private async void OnImageClickCommand(PictureInfo imageInfo)
        {
            // The order of this list sets the page order in the viewer and the index passed to it;
            // for example, tapping RepairingSpot gives index 2.
            var images = new List<PictureInfo>
            {
                WholeMachine,
                WorkingHour,
                RepairingSpot,
                RepairingPartsOverview,
                OldPartsTag,
                NewPartsTag,
                FinalDisassemblyOverview,
                ComponentPartsPlate,
                WitnessInformation,
                EnginePlate,
                CustomerWithWarrantyCard,
                ScenePhoto
            };
            // Neither PictureInfo nor ObservableObject overrides Equals, so this match is by
            // reference. The tapped object must be the same instance held in a slot, and that slot
            // must have HasPicture set.
            var index = images.FindIndex(p => p.Equals(imageInfo) && p.HasPicture);
            // A tap on an empty slot, or on an object not held in any slot, opens nothing.
            if (index < 0)
            {
                return;
            }

            // All twelve entries are passed, including slots without a picture, so positions in
            // the viewer match the list above.
            await Shell.Current.Navigation.PushAsync(new Views.PictureViewer(images, index));
        }
    }
}
