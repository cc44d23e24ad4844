/*
 * Handles the arrival step of a work order: the page binds to a detail view model that is either
 * passed in or fetched from the factory, and manages one photo slot, Pictures.WholeMachine.
 * Tapping the image opens the existing photo or takes a new one, and the delete button resets the
 * slot. After each change the whole Pictures set is saved to preferences under the segment number.
 */
using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArrivingPage : ContentPage
    {
        private WorkOrderDetailViewModel _viewModel;

        public ArrivingPage(WorkOrderDetailViewModel myDetailViewModel)
        {
            // The same instance serves both the XAML bindings and the click handlers below.
            BindingContext = _viewModel = myDetailViewModel;
            InitializeComponent();
        }

        public ArrivingPage(string pageType, string workOrderNo, string workOrderSegmentNo = null)
        {
            BindingContext = _viewModel = ViewModelFactory.Factory.GetViewModel(
                typeof(WorkOrderDetailViewModel), pageType, workOrderNo, workOrderSegmentNo);
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // This also runs when PictureViewer is pushed on top of this page, so the factory is
            // cleared then too.
            ViewModelFactory.Factory.Clear();
            base.OnDisappearing();
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // A null slot or one with HasPicture false goes to the capture branch.
            if (_viewModel.Pictures.WholeMachine != null && _viewModel.Pictures.WholeMachine.HasPicture)
            {
                await Navigation.PushAsync(new PictureViewer(_viewModel.Pictures.WholeMachine));
            }
            else
            {
                // A null path means no photo was taken, and nothing is changed.
                string myPath = await Utility.TakePhotoAsync();

                if (myPath != null)
                {
                    string path = FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "MachinePlate.jpg";
                    string resizedPath = FaultPicture.Basepath + _viewModel.WorkOrderSegmentNo + "MachinePlateResized.jpg";

                    // Overwriting lets a retake replace this segment's earlier file; the temporary
                    // capture is removed once copied.
                    File.Copy(myPath, path, true);
                    File.Delete(myPath);

                    Utility.ResizePicture(path, resizedPath);

                    _viewModel.Pictures.WholeMachine = new PictureInfo() { Type = "MachinePlate", Path = path, ResizedPath = resizedPath, Base64Code = null, Name = AppResources.MachinePlate, HasPicture = true };
                    _viewModel.Pictures.OrderSegNo = _viewModel.WorkOrderSegmentNo;
                    Utility.SetFaultPicturesToPreference(_viewModel.WorkOrderSegmentNo, _viewModel.Pictures);
                }
            }
        }

        private void PicDeleteImageButton_Clicked(object sender, EventArgs e)
        {
            Utility.DeletePicture(_viewModel.Pictures.WholeMachine?.Path);
            Utility.DeletePicture(_viewModel.Pictures.WholeMachine?.ResizedPath);

            // The slot gets a placeholder with HasPicture false rather than null, so the next tap
            // starts a new capture.
            _viewModel.Pictures.WholeMachine = new PictureInfo() { Type = null, Path = "global_camera", ResizedPath = "global_camera", Base64Code = null, HasPicture = false };
            _viewModel.Pictures.OrderSegNo = _viewModel.WorkOrderSegmentNo;
            Utility.SetFaultPicturesToPreference(_viewModel.WorkOrderSegmentNo, _viewModel.Pictures);
        }
    }
}
