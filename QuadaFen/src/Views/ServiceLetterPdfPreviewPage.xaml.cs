/*
 * Shows a service letter PDF in a web view and lets the user save it. The toolbar handler asks the
 * loaded page's script for the letter's details as JSON and copies them into the view model's
 * Download record. It then runs either the view model's internal-storage command or its download
 * command, chosen by platform and by the user's pick. InProgress keeps taps from starting
 * overlapping downloads. When the page disappears, a path recorded with the OtherApps type is
 * passed to Utility.RemovePDF and then cleared.
 */
using Newtonsoft.Json;
using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceLetterPdfPreviewPage : ContentPage
    {

        /// <summary>
        /// Also the BindingContext; its Download record is shared by the click handler and
        /// OnDisappearing.
        /// </summary>
        ServiceLetterDetailViewModel _viewModel;
        public int CurrentPageLevel { get; set; }
        /// <summary>
        /// Set just before a download command runs and reset afterwards or in the catch block; a
        /// tap while it is set only shows a toast.
        /// </summary>
        public bool InProgress { get; set; }

        public ServiceLetterPdfPreviewPage(String url)
        {
            Logger.o.Info($"ServiceLetterPdfPreviewPage()");

            InitializeComponent();

            BindingContext = _viewModel = new ServiceLetterDetailViewModel();

            // The loaded page must answer jsGetQueryParam, which the download handler calls later.
            PdfPreviewWebView.Source = url;

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Recorded on every appearance; for example, a root page with this page on top gives
            // 2.
            CurrentPageLevel = Shell.Current.Navigation.NavigationStack.Count;

        }

        protected override void OnDisappearing()
        {
            // Only OtherApps downloads are deleted here; files saved to internal storage stay.
            if (!String.IsNullOrEmpty(_viewModel.Download.Path) && _viewModel.Download.Type == DownloadOptions.OtherApps)
            {
                Utility.RemovePDF(_viewModel.Download.Path);
                _viewModel.Download.Path = string.Empty;
            }
            base.OnDisappearing();
        }

        async void DownloadPdfToolbar_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                if (!InProgress)
                {
                    string localInternalStorage = AppResources.InternalStorage;
                    string localExternalStorage = AppResources.ExternalStorage;

                    string[] downloadArr = new string[] { localInternalStorage, localExternalStorage };

                    Logger.o.Info("ServiceLetterPdfPage DownloadManualToobar_Clicked");

                    // A null or empty result means the page gave no details, which leads to the
                    // failure toast.
                    string json = await PdfPreviewWebView.EvaluateJavaScriptAsync("jsGetQueryParam()");

                    Logger.o.Info(json);
                    if (!String.IsNullOrEmpty(json))
                    {
                        
                        // Checked again because another tap may have set the flag while the script
                        // call was awaited.
                        if (!InProgress)
                        {
                            this.InProgress = true;
                            
                            ServiceLetterDetail downloadObj = JsonConvert.DeserializeObject<ServiceLetterDetail>(json);

                            _viewModel.Download.PublicationNo = downloadObj.PublicationNo;
                            _viewModel.Download.FileID = downloadObj.FileID;
                            _viewModel.Download.FileName = downloadObj.FileName;

                            // iOS shows no action sheet and always takes the OtherApps download
                            // path.
                            if (Device.RuntimePlatform == "iOS")
                            {
                                _viewModel.Download.Type = DownloadOptions.OtherApps;
                                await _viewModel.OnDownloadCommand();
                            }
                            else
                            {
                                string downloadAction = await DisplayActionSheet(AppResources.DownloadOptions, AppResources.Cancel, null, downloadArr);

                                // Both choices are matched by their resource strings; Cancel or a
                                // dismissed sheet starts no download.
                                if (downloadAction == AppResources.InternalStorage)
                                {
                                    _viewModel.Download.Type = DownloadOptions.InternalStorage;
                                    await _viewModel.OnInternalStorageCommand();
                                }
                                else if (downloadAction == AppResources.ExternalStorage)
                                {
                                    _viewModel.Download.Type = DownloadOptions.OtherApps;
                                    await _viewModel.OnDownloadCommand();
                                }
                            }

                            // Skipped if a command throws; the catch block clears the flag in that
                            // case.
                            this.InProgress = false;
                        }
                    }
                    else
                    {
                        await PopupToast.Display("Download Failed", null);
                        this.InProgress = false;
                    }

                }
                else
                {
                    await PopupToast.Display(AppResources.DownloadInProgress, null);
                }

            }
            catch (Exception ex)
            {

                // With the type set to OtherApps, OnDisappearing removes any path that was
                // recorded before the failure.
                _viewModel.Download.Type = DownloadOptions.OtherApps;
                
                this.InProgress = false;

                Logger.o.Info("DownloadPdfToobar_Clicked:" + ex.Message);
            }

        }


    }

}
