/*
 * Lets a technician take, view and delete the finishing photos of one work-order segment, kept as
 * eleven named slots on the view model's Pictures object. Each slot has an image button whose
 * source follows the slot's ResizedPath, and a delete button shown only while the slot's
 * HasPicture is true; all of these are wired in code after the XAML is loaded. Tapping a filled
 * slot opens PictureViewer over every slot, while tapping an empty one runs the camera, stores and
 * resizes the shot in per-segment files and replaces the slot. Deleting removes both files and
 * resets the slot to a camera placeholder, and each change is saved through
 * Utility.SetFaultPicturesToPreference under WorkOrderSegmentNo.
 */
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    // ReSharper disable once RedundantExtendsListEntry
    public partial class FinishingPage : ContentPage
    {
        /// <summary>
        /// The view model that both constructors assign and that also serves as BindingContext; the
        /// click handlers read and replace slots on its Pictures object, and OnAppearing forwards
        /// to it, so it must be set before any handler or lifecycle call runs.
        /// </summary>
        private WorkOrderDetailViewModel _viewModel;
        // constructor for create new page
        public FinishingPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            // BindingContext and the field are the same instance, so the string paths bound in
            // ApplyPictureBindings resolve against the same Pictures object that the click
            // handlers change.
            BindingContext = _viewModel = myDetailViewModel;
            // InitializeComponent creates the named controls, and ApplyPictureBindings must run
            // after it, because before this call those control fields are still null and
            // SetBinding would throw.
            InitializeComponent();
            ApplyPictureBindings();
        }

        /// <summary>
        /// Builds the page from identifiers instead of a ready view model; workOrderSegmentNo may
        /// be left out and then reaches the factory as null.
        /// </summary>
        public FinishingPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            // Asks the shared factory for the detail view model that matches pageType, work order
            // and segment; the same factory is cleared in OnDisappearing.
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel(typeof(WorkOrderDetailViewModel),pageType, workOrderNo, workOrderSegmentNo);
            InitializeComponent();
            ApplyPictureBindings();
        }

        /// <summary>
        /// Wires each photo slot, then the action buttons, to the view model. For the first slots
        /// the paths follow the pattern Pictures.&lt;Slot&gt;.ResizedPath for the image and
        /// Pictures.&lt;Slot&gt;.HasPicture for the delete button, so an empty slot shows its
        /// placeholder image and hides its delete button. A new slot needs both bindings here plus
        /// a case in ImageButton_Clicked, PicDeleteImageButton_Clicked and GetPictureInfo, and an
        /// entry in the viewer list.
        /// </summary>
        private void ApplyPictureBindings()
        {
            // Paths are relative to BindingContext; a misspelt path does not throw in
            // Xamarin.Forms, the button simply shows no value, so these strings must match the
            // view model's property names exactly.
            WorkingHourImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.WorkingHour.ResizedPath");
            WorkingHourDeleteImageButton.SetBinding(IsVisibleProperty, "Pictures.WorkingHour.HasPicture");

            RepairingSpotImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.RepairingSpot.ResizedPath");
            RepairingSpotDeleteImageButton.SetBinding(IsVisibleProperty, "Pictures.RepairingSpot.HasPicture");

            RepairingPartsOverviewImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.RepairingPartsOverview.ResizedPath");
            RepairingPartsOverviewDeleteImageButton.SetBinding(IsVisibleProperty, "Pictures.RepairingPartsOverview.HasPicture");

            EnginePlateImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.EnginePlate.ResizedPath");
            EnginePlateDeleteImageButton.SetBinding(IsVisibleProperty, "Pictures.EnginePlate.HasPicture");

            CustomerWithWarrantyCardImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.CustomerWithWarrantyCard.ResizedPath");
            CustomerWithWarrantyCardDeleteImageButton.SetBinding(IsVisibleProperty, "Pictures.CustomerWithWarrantyCard.HasPicture");

            OldPartsTagImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.OldPartsTag.ResizedPath");
            // The click handlers choose their case by the sender's ClassId string, not by this
            // field name, so the field being called OldPartsDeleteImageButton does not change
            // which delete case runs.
            OldPartsDeleteImageButton.SetBinding(IsVisibleProperty, "Pictures.OldPartsTag.HasPicture");

            NewPartsTagImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.NewPartsTag.ResizedPath");

            // The slots and buttons below use the shared bindings of the other partial file.
            NewPartsTagDeleteImageButton.SetBinding(IsVisibleProperty, NewPartsTagHasPictureBinding);

            // These slots receive prepared Binding objects instead of path strings; they are
            // applied the same way, the image source on the picture button and IsVisible on the
            // delete button.
            FinalDisassemblyOverviewImageButton.SetBinding(ImageButton.SourceProperty, FinalDisassemblyOverviewPathBinding);
            FinalDisassemblyOverviewDeleteImageButton.SetBinding(IsVisibleProperty, FinalDisassemblyOverviewHasPictureBinding);

            ScenePhotoImageButton.SetBinding(ImageButton.SourceProperty, ScenePhotoPathBinding);
            ScenePhotoDeleteImageButton.SetBinding(IsVisibleProperty, ScenePhotoHasPictureBinding);

            ComponentPartsPlateImageButton.SetBinding(ImageButton.SourceProperty, ComponentPartsPlatePathBinding);
            ComponentPartsPlateDeleteImageButton.SetBinding(IsVisibleProperty, ComponentPartsPlateHasPictureBinding);

            WitnessInformationImageButton.SetBinding(ImageButton.SourceProperty, WitnessInformationPathBinding);
            WitnessInformationDeleteImageButton.SetBinding(IsVisibleProperty, WitnessInformationHasPictureBinding);

            // TempLeaveButton and FinishButton share IsExecutableBinding for visibility and
            // IsButtonEnabledBinding for enabled state, so the two always show, hide, enable and
            // disable together.
            TempLeaveButton.SetBinding(Button.CommandProperty, TempLeaveCommandBinding);
            TempLeaveButton.SetBinding(IsVisibleProperty, IsExecutableBinding);
            TempLeaveButton.SetBinding(IsEnabledProperty, IsButtonEnabledBinding);
            FinishButton.SetBinding(Button.CommandProperty, FinishCommandBinding);
            FinishButton.SetBinding(IsVisibleProperty, IsExecutableBinding);
            FinishButton.SetBinding(IsEnabledProperty, IsButtonEnabledBinding);
            // UpdateButton gets no command binding here, only its own visibility through
            // IsEditableBinding and the same enabled binding as the other two buttons.
            UpdateButton.SetBinding(IsVisibleProperty, IsEditableBinding);
            UpdateButton.SetBinding(IsEnabledProperty, IsButtonEnabledBinding);
        }

        /// <summary>
        /// Calls the base first, then lets the view model react each time the page comes into view,
        /// which includes returning from PictureViewer after it is popped.
        /// </summary>
        protected override void OnAppearing()
        {

            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // OnDisappearing also fires when PictureViewer is pushed on top of this page, so the
            // factory is cleared then as well; the page itself keeps using the instance held in
            // _viewModel.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }



        /// <summary>
        /// Handles a tap on any slot's image button; the slot is chosen from the sender's ClassId,
        /// which must equal one of the "...ImageButton" labels in the cases below. As an event
        /// handler it is async void, so nothing awaits it and the page stays usable while the
        /// camera or viewer is open.
        /// </summary>
        private async void ImageButton_Clicked(object sender, System.EventArgs e)
        {
            Logger.o.Info("ImageButton_Clicked:"+((ImageButton)sender).ClassId);
          
            // GetPictureInfo returns null for a ClassId it does not know or for a slot that is
            // still null; both fall into the camera branch below because of the null check.
            var pic = GetPictureInfo(((ImageButton)sender).ClassId);

            // A filled slot opens the viewer; an empty slot, a reset placeholder with HasPicture
            // false, or an unknown ClassId goes to the camera instead.
            if (pic != null && pic.HasPicture)
            {
                // have left and right pictures
                var myPictures = new System.Collections.Generic.List<PictureInfo>();
                // The viewer receives all eleven slots in this fixed order whether they hold a
                // picture or not; the index found below refers to this order, which differs from
                // the order of GetPictureInfo's switch.
                myPictures.Add(_viewModel.Pictures.WorkingHour);
                myPictures.Add(_viewModel.Pictures.RepairingSpot);
                myPictures.Add(_viewModel.Pictures.RepairingPartsOverview);

                myPictures.Add(_viewModel.Pictures.OldPartsTag);
                myPictures.Add(_viewModel.Pictures.NewPartsTag);
                myPictures.Add(_viewModel.Pictures.FinalDisassemblyOverview);
                myPictures.Add(_viewModel.Pictures.ComponentPartsPlate);
                myPictures.Add(_viewModel.Pictures.WitnessInformation);

                myPictures.Add(_viewModel.Pictures.EnginePlate);
                myPictures.Add(_viewModel.Pictures.CustomerWithWarrantyCard);
                myPictures.Add(_viewModel.Pictures.ScenePhoto);
                // Finds the tapped slot's position; null entries and entries without a picture are
                // skipped by the predicate. For example, tapping a filled EnginePlate yields index
                // 8, since it is the ninth entry, regardless of what the other slots hold. If no
                // entry matches, the index is -1 and the tap does nothing.
                int index = myPictures.FindIndex(p => p != null && p.Equals(pic) && p.HasPicture);

                if (index < 0)
                    return; // unknown situation

                // Pushes onto the current Shell's navigation stack, handing over the whole list
                // and the starting index; this push makes this page's OnDisappearing run.
                await Shell.Current.Navigation.PushAsync(new PictureViewer(myPictures, index));
            }
            else
            {
               
                // The camera call returns the path of a temporary file that is copied into the
                // slot's own files below and then deleted.
                var takePhotoTask = Utility.TakePhotoAsync();
                var takeFilePath = await takePhotoTask;
                // A null path is taken as no photo: the method returns with no slot changed and
                // nothing saved.
                if (takeFilePath == null)
                {
                    return;
                }

                // Each case below assigns both names before using them.
                string sFileName;
                string sFileResizedName;
                // Each case repeats one pattern for its slot: build the full and resized file
                // names, copy the temporary shot to the full name, delete the temporary file,
                // resize, then replace the slot with a new PictureInfo marked HasPicture true. A
                // ClassId with no case changes no slot, yet the save after the switch still runs.
                switch (((ImageButton)sender).ClassId )
                {

                    case "WorkingHourImageButton":
                        // File names are Basepath plus WorkOrderSegmentNo plus the slot name, so
                        // each segment has one pair of files per slot. For example, segment "S01"
                        // gives Basepath + "S01WorkingHour.jpg" and Basepath +
                        // "S01WorkingHourResized.jpg"; a null segment number is concatenated as an
                        // empty string.
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "WorkingHour.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "WorkingHourResized.jpg";
                        // Overwrite is true, so a retake replaces the earlier file of the same
                        // slot and segment; the temporary file is deleted only after the copy has
                        // returned.
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        // Writes the smaller copy that the image button shows through ResizedPath,
                        // while Path keeps the full-size file. The new slot object carries its
                        // slot name as Type and leaves Base64Code null.
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.WorkingHour = new PictureInfo()
                        {
                            Type = "WorkingHour",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.WorkingHour
                        };
                        break;
                    // Same steps as WorkingHour, with RepairingSpot used in both file names, the
                    // Type string and the AppResources display name.
                    case "RepairingSpotImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "RepairingSpot.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "RepairingSpotResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.RepairingSpot = new PictureInfo()
                        {
                            Type = "RepairingSpot",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.RepairingSpot
                        };
                        break;
                    case "RepairingPartsOverviewImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "RepairingPartsOverview.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "RepairingPartsOverviewResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.RepairingPartsOverview = new PictureInfo()
                        {
                            Type = "RepairingPartsOverview",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.RepairingPartsOverview
                        };
                        break;
                    case "OldPartsTagImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "OldPartsTag.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "OldPartsTagResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.OldPartsTag = new PictureInfo()
                        {
                            Type = "OldPartsTag",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.OldPartsTag
                        };
                        break;
                    case "NewPartsTagImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "NewPartsTag.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "NewPartsTagResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.NewPartsTag = new PictureInfo()
                        {
                            Type = "NewPartsTag",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.NewPartsTag
                        };
                        break;
                    case "FinalDisassemblyOverviewImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "FinalDisassemblyOverview.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "FinalDisassemblyOverviewResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.FinalDisassemblyOverview = new PictureInfo()
                        {
                            Type = "FinalDisassemblyOverview",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.FinalDisassemblyOverview
                        };
                        break;
                    case "ComponentPartsPlateImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "ComponentPartsPlate.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "ComponentPartsPlateResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.ComponentPartsPlate = new PictureInfo()
                        {
                            Type = "ComponentPartsPlate",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.ComponentPartsPlate
                        };
                        break;
                    // Same steps again; here the display name comes from a resource whose key
                    // differs from the slot name, while Type and the file names still use
                    // WitnessInformation.
                    case "WitnessInformationImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "WitnessInformation.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "WitnessInformationResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.WitnessInformation = new PictureInfo()
                        {
                            Type = "WitnessInformation",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.WeichaiWitnessInformationAdditionalPhoto
                        };
                        break;
                    case "EnginePlateImageButton":
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "EnginePlate.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "EnginePlateResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.EnginePlate = new PictureInfo()
                        {
                            Type = "EnginePlate",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.EnginePlate
                        };
                        break;
                    // The display name again comes from a resource key that differs from the slot
                    // name; Type and the file names stay CustomerWithWarrantyCard.
                    case "CustomerWithWarrantyCardImageButton": 
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "CustomerWithWarrantyCard.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "CustomerWithWarrantyCardResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.CustomerWithWarrantyCard = new PictureInfo()
                        {
                            Type = "CustomerWithWarrantyCard",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.EndCustomerwithFilledWarrantyCard
                        };
                        break;
                    case "ScenePhotoImageButton":
                        sFileName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "ScenePhoto.jpg";
                        sFileResizedName = Consts.FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "ScenePhotoResized.jpg";
                        System.IO.File.Copy(takeFilePath, sFileName, true);
                        System.IO.File.Delete(takeFilePath);
                        Utility.ResizePicture(sFileName, sFileResizedName);
                        // handle result object should be okay
                        _viewModel.Pictures.ScenePhoto = new PictureInfo()
                        {
                            Type = "ScenePhoto",
                            Path = sFileName,
                            ResizedPath = sFileResizedName,
                            Base64Code = null,
                            HasPicture = true,
                            Name = AppResources.ScenePhoto
                        };
                        break;
                }

                // Saves the whole Pictures object under the segment number after the switch, for
                // every non-null camera result, including one whose ClassId matched no case.
                Utility.SetFaultPicturesToPreference(_viewModel.WorkOrderSegmentNo, _viewModel.Pictures);
                Logger.o.Info("ImageButton_Clicked Finished");
            }
        }


        /// <summary>
        /// Handles a tap on any slot's delete button. Each case deletes the full and resized files
        /// of that slot, then replaces the slot with an empty placeholder, and the whole set is
        /// saved afterwards.
        /// </summary>
        private void PicDeleteImageButton_Clicked(object sender, System.EventArgs e)
        {
            Logger.o.Info("PicDeleteImageButton_Clicked:" + ((ImageButton)sender).ClassId);
            // Keys are the delete-button ClassIds ("...DeleteImageButton"), which differ from the
            // image-button keys used by ImageButton_Clicked and GetPictureInfo.
            switch (((ImageButton)sender).ClassId)
            {
                case "WorkingHourDeleteImageButton":
                    Logger.o.Info("WorkingHourDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // WorkingHour
                    Utility.DeletePicture(_viewModel.Pictures.WorkingHour?.Path);
                    // The null-conditional passes null to DeletePicture when the slot itself is
                    // null, so a slot that was never filled still reaches DeletePicture, with null
                    // paths.
                    Utility.DeletePicture(_viewModel.Pictures.WorkingHour?.ResizedPath);
                    // HasPicture false hides this delete button through its binding, and
                    // ResizedPath "global_camera" becomes the image button's source. Type is null
                    // and Name is left unset, unlike in a filled slot. Because the slot counts as
                    // empty again, the next tap on its image runs the camera.
                    _viewModel.Pictures.WorkingHour = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("WorkingHourDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "RepairingSpotDeleteImageButton":
                    Logger.o.Info("RepairingSpotDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // RepairingSpot
                    Utility.DeletePicture(_viewModel.Pictures.RepairingSpot?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.RepairingSpot?.ResizedPath);
                    _viewModel.Pictures.RepairingSpot = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("RepairingSpotDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "RepairingPartsOverviewDeleteImageButton":
                    Logger.o.Info("RepairingPartsOverviewDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // RepairingPartsOverview
                    Utility.DeletePicture(_viewModel.Pictures.RepairingPartsOverview?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.RepairingPartsOverview?.ResizedPath);
                    // In this case the end log is written before the slot is reset; the order does
                    // not change the result.
                    Logger.o.Info("RepairingPartsOverviewDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    _viewModel.Pictures.RepairingPartsOverview = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    break;
                case "OldPartsTagDeleteImageButton":
                    Logger.o.Info("OldPartsTagDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // OldPartsTag
                    Utility.DeletePicture(_viewModel.Pictures.OldPartsTag?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.OldPartsTag?.ResizedPath);
                    _viewModel.Pictures.OldPartsTag = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("OldPartsTagDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "NewPartsTagDeleteImageButton":
                    Logger.o.Info("NewPartsTagDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // NewPartsTag
                    Utility.DeletePicture(_viewModel.Pictures.NewPartsTag?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.NewPartsTag?.ResizedPath);
                    _viewModel.Pictures.NewPartsTag = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false
                    };
                    Logger.o.Info("NewPartsTagDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "FinalDisassemblyOverviewDeleteImageButton":
                    Logger.o.Info("FinalDisassemblyOverviewDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // FinalDisassemblyOverview
                    Utility.DeletePicture(_viewModel.Pictures.FinalDisassemblyOverview?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.FinalDisassemblyOverview?.ResizedPath);
                    _viewModel.Pictures.FinalDisassemblyOverview = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("FinalDisassemblyOverviewDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "ComponentPartsPlateDeleteImageButton":
                    Logger.o.Info("ComponentPartsPlateDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // ComponentPartsPlate
                    Utility.DeletePicture(_viewModel.Pictures.ComponentPartsPlate?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.ComponentPartsPlate?.ResizedPath);
                    _viewModel.Pictures.ComponentPartsPlate = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("ComponentPartsPlateDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "WitnessInformationDeleteImageButton":
                    Logger.o.Info("WitnessInformationDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // WitnessInformation
                    Utility.DeletePicture(_viewModel.Pictures.WitnessInformation?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.WitnessInformation?.ResizedPath);
                    _viewModel.Pictures.WitnessInformation = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("WitnessInformationDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "EnginePlateDeleteImageButton":
                    // EnginePlate
                    Logger.o.Info("EnginePlateDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    Utility.DeletePicture(_viewModel.Pictures.EnginePlate?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.EnginePlate?.ResizedPath);
                    _viewModel.Pictures.EnginePlate = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("EnginePlateDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "CustomerWithWarrantyCardDeleteImageButton":
                    // CustomerWithWarrantyCard
                    Logger.o.Info("CustomerWithWarrantyCardDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    Utility.DeletePicture(_viewModel.Pictures.CustomerWithWarrantyCard?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.CustomerWithWarrantyCard?.ResizedPath);
                    _viewModel.Pictures.CustomerWithWarrantyCard = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("CustomerWithWarrantyCardDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
                case "ScenePhotoDeleteImageButton":
                    Logger.o.Info("ScenePhotoDeleteImageButton-Start:" + ((ImageButton)sender).ClassId);
                    // ScenePhoto
                    Utility.DeletePicture(_viewModel.Pictures.ScenePhoto?.Path);
                    Utility.DeletePicture(_viewModel.Pictures.ScenePhoto?.ResizedPath);
                    _viewModel.Pictures.ScenePhoto = new PictureInfo()
                    {
                        Type = null,
                        Path = "global_camera",
                        ResizedPath = "global_camera",
                        Base64Code = null,
                        HasPicture = false,
                    };
                    Logger.o.Info("ScenePhotoDeleteImageButton-End:" + ((ImageButton)sender).ClassId);
                    break;
            }

            // Runs after the switch even when no case matched, and then saves the Pictures object
            // unchanged.
            Utility.SetFaultPicturesToPreference(_viewModel.WorkOrderSegmentNo, _viewModel.Pictures);
            Logger.o.Info("PicDeleteImageButton_Clicked Finished");
        }

        // try to match the selected fault picture
        private PictureInfo GetPictureInfo(string imageBtnName)
        {
            // Stays null when the name matches no case, which ImageButton_Clicked treats the same
            // as an empty slot.
            PictureInfo pic = null;
            // Keys are the image-button ClassIds; each case returns the current slot object, which
            // may itself be null or a placeholder with HasPicture false.
            switch (imageBtnName)
            {
                case "WorkingHourImageButton":
                    pic = _viewModel.Pictures.WorkingHour;
                    break;
                case "RepairingSpotImageButton":
                    pic = _viewModel.Pictures.RepairingSpot;
                    break;
                case "ScenePhotoImageButton":
                    pic = _viewModel.Pictures.ScenePhoto;
                    break;
                case "RepairingPartsOverviewImageButton":
                    pic = _viewModel.Pictures.RepairingPartsOverview;
                    break;
                case "OldPartsTagImageButton":
                    pic = _viewModel.Pictures.OldPartsTag;
                    break;
                case "NewPartsTagImageButton":
                    pic = _viewModel.Pictures.NewPartsTag;
                    break;
                case "FinalDisassemblyOverviewImageButton":
                    pic = _viewModel.Pictures.FinalDisassemblyOverview;
                    break;
                case "ComponentPartsPlateImageButton":
                    pic = _viewModel.Pictures.ComponentPartsPlate;
                    break;
                case "WitnessInformationImageButton":
                    pic = _viewModel.Pictures.WitnessInformation;
                    break;
                case "EnginePlateImageButton":
                    pic = _viewModel.Pictures.EnginePlate;
                    break;
                case "CustomerWithWarrantyCardImageButton":
                    pic = _viewModel.Pictures.CustomerWithWarrantyCard;
                    break;
            }
            return pic;
        }
    }
}
