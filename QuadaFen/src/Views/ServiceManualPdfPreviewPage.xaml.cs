/*
 * Previews a service-manual PDF in a web view and downloads it through a ServiceManualViewModel
 * that also serves as the binding context. The constructor puts the content ID and language on the
 * view model's Download object. The toolbar handler picks a download type and runs the matching
 * view-model command: OtherApps on iOS, or whichever storage option the user chooses from an
 * action sheet elsewhere. InProgress blocks overlapping downloads. On leaving the page, a file
 * saved for other apps is removed.
 */
using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceManualPdfPreviewPage : ContentPage
    {
        #region Global Variable
        public int CurrentPageLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Set and cleared only by the toolbar handler. While it is true, further taps show a toast
        /// instead of starting a second download.
        /// </summary>
        public bool InProgress
        {
            get;
            set;
        }

        private ServiceManualViewModel _viewModel;
        #endregion

        #region Main
        public ServiceManualPdfPreviewPage(string url, long contentID, string language)
        {
            Logger.o.Info("ServiceManualPdfPreviewPage()");
            InitializeComponent();
            this.BindingContext = _viewModel = new ServiceManualViewModel();
            _viewModel.Download.ContentID = contentID;
            _viewModel.Download.Language = language;
            PdfPreviewWebView.Source = url;
        }
        #endregion

        #region Internal Functions
        protected override void OnAppearing()
        {
            base.OnAppearing();
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;
        }

        protected override void OnDisappearing()
        {
            // Only OtherApps files are removed, so an InternalStorage file stays. Clearing Path
            // prevents a second removal attempt the next time the page disappears.
            if (!string.IsNullOrEmpty(_viewModel.Download.Path) && _viewModel.Download.Type == DownloadOptions.OtherApps)
            {
                Utility.RemovePDF(_viewModel.Download.Path);
                _viewModel.Download.Path = string.Empty;
            }
            base.OnDisappearing();
        }
        #endregion

        #region Events
        private async void DownloadManualToobar_Clicked(object sender, EventArgs e)
        {
            try
            {
                Logger.o.Info("ServiceManualPdfPreviewPage DownloadManualToobar_Clicked");
                if (!InProgress)
                {
                    InProgress = true;
                    // On iOS the action sheet is skipped and the download always goes to other
                    // apps.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        _viewModel.Download.Type = DownloadOptions.OtherApps;
                        await _viewModel.OnDownloadCommand();
                    }
                    else
                    {
                        string[] arr = { AppResources.InternalStorage, AppResources.ExternalStorage };
                        // A Cancel tap, or a null or empty result from dismissing the sheet,
                        // matches neither branch, so nothing is downloaded and Type is left
                        // unchanged.
                        string selected = await DisplayActionSheet(AppResources.DownloadOptions, AppResources.Cancel, null, arr);
                        if (selected == AppResources.InternalStorage)
                        {
                            _viewModel.Download.Type = DownloadOptions.InternalStorage;
                            await _viewModel.OnInternalStorageCommand();
                        }
                        else if (!string.IsNullOrEmpty(selected) && selected != AppResources.Cancel)
                        {
                            _viewModel.Download.Type = DownloadOptions.OtherApps;
                            await _viewModel.OnDownloadCommand();
                        }
                    }
                    // Skipped if a command throws; the catch block then resets InProgress so the
                    // next tap can start a new download.
                    InProgress = false;
                }
                else
                {
                    await PopupToast.Display(AppResources.DownloadInProgress);
                }
            }
            catch (Exception ex)
            {
                // Resets Type to the iOS default after a failure, so a leftover InternalStorage
                // value does not carry into the next attempt.
                _viewModel.Download.Type = DownloadOptions.OtherApps;
                InProgress = false;
                Logger.o.Info("DownloadPdfToobar_Clicked:" + ex.Message);
            }
        }
        #endregion
    }
}
