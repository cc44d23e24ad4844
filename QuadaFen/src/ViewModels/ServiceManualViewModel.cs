/*
 * Downloads a service manual PDF, then either opens the platform share sheet for the saved file or
 * shows a completion popup. Both commands pass the current Download to
 * Utility.ServiceManualDownload, replace it with the returned object, and branch on its Result. A
 * result of 1 takes the success path, 20002 and 20004 pick specific failure toasts, and any other
 * value shows the generic check-failed toast. The constructor sets the platform flags and copies
 * the auth token from the signed-in user profile.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Drawing;
using Xamarin.Forms;
using QuadaFen.Util;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Resources;
using QuadaFen.Views;
using Xamarin.Essentials;

namespace QuadaFen.ViewModels
{
    public class ServiceManualViewModel : BaseViewModel
    {
        bool canDownloadPdf;
        public bool CanDownloadPdf
        {
            get { return canDownloadPdf; }
            set { SetProperty(ref canDownloadPdf, value); }
        }

        PdfDownload download;
        public PdfDownload Download
        {
            get { return download; }
            set { SetProperty(ref download, value); }
        }

        /// <summary>
        /// Set once in the constructor from Device.RuntimePlatform: true on iOS, false on every
        /// other platform.
        /// </summary>
        bool? isIOS;
        public bool? IsIOS
        {
            get { return isIOS; }
            set { SetProperty(ref isIOS, value); }
        }

        bool? isAndroid;
        public bool? IsAndroid
        {
            get { return isAndroid; }
            set { SetProperty(ref isAndroid, value); }
        }

        string contentID;
        public string ContentID
        {
            get { return contentID; }
            set { SetProperty(ref contentID, value); } 
        }

        string language;
        public string Language
        {
            get {return language;}
            set {SetProperty(ref language, value);}
        }

        string machineModel;
        public string MachineModel
        {
            get { return machineModel; }
            set { SetProperty(ref machineModel, value); }
        }

        string serialNumber;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { SetProperty(ref serialNumber, value); }
        }
        string authToken;
        public string AuthToken
        {
            get { return authToken; }
            set {SetProperty(ref authToken, value);}
        }
        public Command DownloadCommand { get; }
        public Command InternalStorageCommand { get; }

        public ServiceManualViewModel()
        {
            Logger.o.Info("ServiceManualViewModel()");
            // Starts with an empty PdfDownload, which the commands hand to the download helper.
            Download = new PdfDownload();

            DownloadCommand = new Command(async () => await OnDownloadCommand());
            InternalStorageCommand = new Command(async () => await OnInternalStorageCommand());

            IsAndroid = Device.RuntimePlatform == Device.Android;
            IsIOS = Device.RuntimePlatform == Device.iOS;
            // Read once here; nothing in this class refreshes it afterwards.
            AuthToken = AuthService.I.UserProfile.Token;
        }
        public async Task OnDownloadCommand()
        {
            Logger.o.Info($"OnDownloadCommand");

            // The returned object replaces Download, so the next call starts from what this
            // download returned.
            Download = await Utility.ServiceManualDownload(download);

            if (Download.Result == 1)
            {
                try
                {
                    // A success result with an empty path is only logged, and the user sees
                    // nothing.
                    if (!string.IsNullOrEmpty(Download.Path))
                    {
                        // On an iOS tablet the share sheet is given a zero-size source rectangle
                        // at (0, 20); every other device passes Rectangle.Empty.
                        await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                        {
                            Title = AppResources.DownloadServiceManual,
                            File = new ShareFile(Download.Path),
                            PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS
                                                            && DeviceInfo.Idiom == DeviceIdiom.Tablet ? new System.Drawing.Rectangle(0, 20, 0, 0) : System.Drawing.Rectangle.Empty
                        });
                    }
                    else
                    {
                        Logger.o.Info($"OnDownloadCommand path is empty.");
                    }

                }
                catch (System.Exception exc)
                {
                    // Share failures are logged at info level and reported with the share-failed
                    // toast.
                    Logger.o.Info($"OnDownloadCommand" + exc.Message);
                    await PopupToast.Display(AppResources.ServiceManualShareFileFailed, null);
                }
            }
            else
            {
                // Any result other than 1 lands here; each code maps to one toast, and nothing is
                // retried.
                if (Download.Result == 20002)
                {
                    await PopupToast.Display(AppResources.NoServiceManual, null);
                }
                else if (Download.Result == 20004)
                {
                    await PopupToast.Display(AppResources.ServiceManualDownloadFailed, null);
                }
                else
                {
                    await PopupToast.Display(AppResources.ServiceManualCheckFailed, null);
                }
            }
        }

        public async Task OnInternalStorageCommand()
        {
            Logger.o.Info($"OnInternalStorageCommand");
            Download = await Utility.ServiceManualDownload(Download);

            if (Download.Result == 1)
            {
                try
                {
                    // The progress popup is closed before the completion popup opens, so the
                    // success path ends on a popup that carries the success message.
                    await PopupProgress.Close();// 6.0.4
                    await PopupProgress.DisplayAsync(AppResources.DownloadServiceManual,
                                                               AppResources.Downloading,
                                                               AppResources.ServiceManualDownloadSuccess);//6.0.4
                }
                catch (System.Exception exc)
                {
                    await PopupProgress.Close();//6.0.4
                    Logger.o.Info($"OnInternalStorageCommand" + exc.Message);
                    await PopupToast.Display(AppResources.ServiceManualShareFileFailed, null);
                }
                
            }
            else
            {
                // The progress popup is closed on the failure path too, before the toast is shown.
                await PopupProgress.Close();// 6.0.4

                if (Download.Result == 20002)
                {
                    await PopupToast.Display(AppResources.NoServiceManual, null);
                }
                else if (Download.Result == 20004)
                {
                    await PopupToast.Display(AppResources.ServiceManualDownloadFailed, null);
                }
                else
                {
                    await PopupToast.Display(AppResources.ServiceManualCheckFailed, null);
                }
            }

        }

    }

    /// <summary>
    /// Holds a content ID and a language as plain settable strings.
    /// </summary>
    public class ServiceManual
    {
        public string contentID { get; set; }
        public string language { get; set; }
    }
}
