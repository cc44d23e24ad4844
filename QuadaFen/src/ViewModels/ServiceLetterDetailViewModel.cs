/*
 * Downloads a service letter PDF and then either opens the system share sheet or reports the
 * result in a progress popup. Both commands hand the current Download object to
 * Utility.ServiceLetterDownload and replace it with the returned one. A Result of 1 marks success
 * and Path locates the file. The PublicationNo checked before downloading is the one on Download,
 * not this view model's own PublicationNo property, so callers must fill Download first.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Cmd = Xamarin.Forms.Command;
using QuadaFen.Api;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace QuadaFen.ViewModels
{
    [SuppressMessage("Major Bug", "S3925:\"ISerializable\" should be implemented correctly", Justification = "<Pending>")]
    public class ServiceLetterDetailViewModel : BaseViewModel
    {
        string publicationNo;
        public string PublicationNo
        {
            get => publicationNo;
            set => SetProperty(ref publicationNo, value);
        }

        string fileName;
        public string FileName
        {
            get => fileName;
            set => SetProperty(ref fileName, value);
        }

        /// <summary>
        /// Replaced wholesale after each download; going through SetProperty lets bindings see the
        /// new Result and Path.
        /// </summary>
        private PdfDownload download;
        public PdfDownload Download
        {
            get => download;
            set => SetProperty(ref download, value);
        }

        public Cmd DownloadCommand { get; }

        public Cmd InternalStorageCommand { get; }

        public ServiceLetterDetailViewModel()
        {
            Logger.o.Info("ServiceLetterDetailViewModel()");
            // Download starts as a fresh PdfDownload, and both commands show only the failure
            // toast until its PublicationNo is filled in.
            this.Download = new PdfDownload();
            this.DownloadCommand = new Command(async () => await OnDownloadCommand());
            this.InternalStorageCommand = new Command(async () => await OnInternalStorageCommand());
        }

        /// <summary>
        /// Share path: download, then offer the file through Xamarin.Essentials sharing. A missing
        /// publication number, a non-success Result or an exception from sharing each ends in the
        /// EBookDownloadFailed toast, while an empty Path is only logged.
        /// </summary>
        [SuppressMessage("Major Bug", "S2931:Classes with \"IDisposable\" members should implement \"IDisposable\"", Justification = "<Pending>")]

        public async Task OnDownloadCommand()
        {
            Logger.o.Info("OnDownloadCommand");

            if (!string.IsNullOrEmpty(Download.PublicationNo))
            {

                Download = await Utility.ServiceLetterDownload(Download);

                Logger.o.Info("OnDownloadCommand Download.Result: " + Download.Result);
                if (Download.Result == 1) //Success
                {
                    try
                    {
                        if (string.IsNullOrEmpty(Download.Path) == false)
                        {
                            // On iOS tablets the share sheet appears as a popover that needs an
                            // anchor, so it gets a zero-size rectangle at (0, 20); other devices
                            // pass Rectangle.Empty.
                            var request = new ShareFileRequest
                            {
                                Title = AppResources.DownloadServiceLetter,
                                File = new ShareFile(Download.Path),
                                PresentationSourceBounds = DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet
                                    ? new System.Drawing.Rectangle(0, 20, 0, 0)
                                    : System.Drawing.Rectangle.Empty
                            };

                            await Xamarin.Essentials.Share.RequestAsync(request);
                        }
                        else
                        {
                            Logger.o.Info("OnDownloadCommand path is empty.");
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.o.Info("OnDownloadCommand" + ex.Message);

                        await PopupToast.Display(AppResources.EBookDownloadFailed);
                    }
                }
                else
                {
                    await PopupToast.Display(AppResources.EBookDownloadFailed);
                }
            }
            else
            {
                await PopupToast.Display(AppResources.EBookDownloadFailed);
            }
        }

        /// <summary>
        /// Storage path: downloads the same way but shows no share sheet. On success a progress
        /// popup reports EBookDownloadSuccess, and every failure shows a plain Download Failed
        /// toast.
        /// </summary>
        public async Task OnInternalStorageCommand()
        {
            Logger.o.Info("ServiceLetterDetail.OnInternalStorageCommand");
            if (string.IsNullOrEmpty(Download.PublicationNo) == false)
            {
                Download = await Utility.ServiceLetterDownload(Download);

                if (Download.Result == 1) //Success
                {
                    try
                    {
                        // Closes any open progress popup first so the success popup is not stacked
                        // on top of it.
                        await PopupProgress.Close();
                        await PopupProgress.DisplayAsync(AppResources.DownloadServiceLetter, AppResources.Downloading, AppResources.EBookDownloadSuccess, false);
                    }
                    catch (Exception ex)
                    {
                        await PopupProgress.Close();
                        Logger.o.Info("OnDownloadCommand" + ex.Message);
                        await PopupToast.Display("Download Failed");
                    }
                }
                else
                {
                    await PopupProgress.Close();
                    await PopupToast.Display("Download Failed");
                }
            }
            else
            {
                await PopupToast.Display("Download Failed");
            }
        }
    }
}
