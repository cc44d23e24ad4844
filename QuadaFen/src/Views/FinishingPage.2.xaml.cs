/*
 * Wires the finishing page's picture controls to its binding context in code. After the XAML
 * builds the named buttons, each picture slot's image button takes its source from that slot's
 * resized path. For most slots, a paired delete button is shown only while the slot holds a
 * picture. The paths resolve against whatever BindingContext the page receives, so they take
 * effect once one is set.
 */
using System.Runtime.CompilerServices;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using QuadaFen.Constants;
using QuadaFen.Model.Standard;
using QuadaFen.Views.CameraKit;
using QuadaFen.Views.WorkOrderViews;
using static QuadaFen.Common.EnumsNConstants;
using static QuadaFen.Views.CameraKit.CameraKitCameraPageNavigationProps;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinishingPage : ContentPage
    {
        public FinishingPage()
        {
            // Must run before ApplyPictureBindings, since it creates the named controls that
            // method binds; reversing the order would leave those fields null.
            InitializeComponent();
            ApplyPictureBindings();
        }

        private void ApplyPictureBindings()
        {
            // Paths are plain strings checked only at run time, so a misspelt segment leaves the
            // button blank instead of throwing.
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
            OldPartsDeleteImageButton.SetBinding(IsVisibleProperty, "Pictures.OldPartsTag.HasPicture");

            NewPartsTagImageButton.SetBinding(ImageButton.SourceProperty, "Pictures.NewPartsTag.ResizedPath");
        }
    }
}
