/*
 * Drives the e-book screen, where the user enters a machine model and a serial number. Either
 * command checks that both are filled, copies them into the PdfDownload and awaits
 * Utility.EBookDownload. The returned object replaces Download, and its Result picks the outcome.
 * On success, one command opens a share sheet for the file and the other shows a progress popup;
 * other codes map to toast messages. Both commands use the same validation and the same mapping of
 * error codes.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.Views;
using QuadaFen.Models;

namespace QuadaFen.ViewModels {
    public class EBookViewModel : BaseViewModel{
        #region StateProperties

        private string machineModel;
        public string MachineModel { get => machineModel; set => SetProperty(ref machineModel, value); }


        private string serialNumber;
        public string SerialNumber { get => serialNumber; set => SetProperty(ref serialNumber, value); }

        private PdfDownload download;
        /// <summary>
        /// Replaced after each request by the object the utility returns, so it holds the Path and
        /// Result of the latest request.
        /// </summary>
        public PdfDownload Download { get => download; set => SetProperty(ref download, value); }

        public Command DownloadCommand { get; }
        public Command InternalStorageCommand { get; }



        #endregion

        public EBookViewModel() {
            Logger.o.Info("EBookViewModel()");

            Download = new PdfDownload();
            // Each handler is started from an async lambda, so the command returns once the
            // handler reaches its first incomplete await.
            DownloadCommand = new Command(async () => await OnDownloadCommand());
            InternalStorageCommand = new Command(async () => await OnInternalStorageCommand());          
        }

        public async Task OnDownloadCommand() {
            Logger.o.Info("OnDownloadCommand");
            // Both fields must be non-empty; otherwise only the query tip is shown and no request
            // is made.
            if (!String.IsNullOrEmpty(MachineModel) && !String.IsNullOrEmpty(SerialNumber)) {

                Download.MachineModel = MachineModel;
                Download.SerialNumber = SerialNumber;
                Download = await Utility.EBookDownload(Download);
                Logger.o.Info("OnDownloadCommand Download.Result: " + Download.Result);
                if (Download.Result == 1) {
                    try {
                        if (!String.IsNullOrEmpty(Download.Path)) {
                            var request = new ShareFileRequest()
                            {
                                Title = AppResources.DownloadEBook,
                                File = new ShareFile(Download.Path),
                                PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                                                       ? new System.Drawing.Rectangle(0, 20, 0, 0)
                                                       : System.Drawing.Rectangle.Empty
                            };
                            await Share.RequestAsync(request);
                        } else {
                            Logger.o.Info("OnDownloadCommand path is empty.");
                        }

                    } catch (Exception e) {
                        Logger.o.Info("OnDownloadCommand"+ e.Message);
                        await PopupToast.Display(AppResources.EBookShareFileFailed);
                    }
                } else {
                    // Results 10002, 10003 and 10004 each select their own message, and any other
                    // non-success value selects the generic check-failed one.
                    if (Download.Result == 10002) {
                        await PopupToast.Display(AppResources.NoEBook);
                    } else if (Download.Result == 10003) {
                        await PopupToast.Display(AppResources.EBOOKFileIsCreating);
                    } else if (Download.Result == 10004) {
                        await PopupToast.Display(AppResources.EBookDownloadFailed);
                    } else {
                        await PopupToast.Display(AppResources.EBookCheckFailed);
                    }
                }
            } else {
                await PopupToast.Display(AppResources.MachineEBookQueryTips);
            }

        }

        public async Task OnInternalStorageCommand() {
            Logger.o.Info("OnInternalStorageCommand");
            if (!String.IsNullOrEmpty(MachineModel) && !String.IsNullOrEmpty(SerialNumber)) {
                Download.MachineModel = MachineModel;
                Download.SerialNumber = SerialNumber;
                Download = await Utility.EBookDownload(Download);
                if (Download.Result == 1) {
                    try {
                        // Any progress popup still open is closed before the success popup is
                        // shown.
                        await PopupProgress.Close();
                        await PopupProgress.DisplayAsync(AppResources.DownloadEBook, AppResources.Downloading, AppResources.EBookDownloadSuccess, false);
                    } catch (Exception e) {
                        await PopupProgress.Close();
                        Logger.o.Info("OnDownloadCommand" + e.Message);
                        await PopupToast.Display(AppResources.EBookShareFileFailed);
                    }
                } else {
                    // The progress popup is closed on each failure path before the toast appears.
                    await PopupProgress.Close();
                    if (Download.Result == 10002) {
                        await PopupToast.Display(AppResources.NoEBook);
                    } else if (Download.Result == 10003) {
                        await PopupToast.Display(AppResources.EBOOKFileIsCreating);
                    } else if (Download.Result == 10004) {
                        await PopupToast.Display(AppResources.EBookDownloadFailed);
                    } else {
                        await PopupToast.Display(AppResources.EBookCheckFailed);
                    }
                }
            } else {
                await PopupToast.Display(AppResources.MachineEBookQueryTips);
            }
        }
    }
}
