/*
 * Shows the machine e-book H5 route through H5WebPage and downloads an e-book's PDF when the web
 * page asks for one. OnH5Action parses the request and hands it to DownloadEBook on the main
 * thread. DownloadEBook checks the user's role and any running download, then fills
 * EBookViewModel. It picks the download path by platform and, on Android, by the user's choice.
 */
using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MachineEBookQueryPage : H5WebPage
    {
        private readonly EBookViewModel _viewModel;
        public bool InProgress { get; set; }

        /// <summary>
        /// The public constructor opens the query screen; subclasses pass another route and root
        /// screen through the protected one.
        /// </summary>
        public MachineEBookQueryPage()
            : this(Config.BaseH5Url + H5Page.MachineEBookQueryPage, CurrentH5Page.MachineEBookQueryPage)
        {
        }

        /// <summary>
        /// Opens the e-book H5 at url; back leaves the page on the screen named rootPage.
        /// </summary>
        protected MachineEBookQueryPage(string url, string rootPage)
        {
            Logger.o.Info("MachineEBookQueryPage() " + url);
            InitializeComponent();
            BindingContext = _viewModel = new EBookViewModel();
            InitializeH5(MachineEBookQueryWebView, url, rootPage);
        }

        /// <summary>
        /// An e-book's info screen asks for its PDF with "machineModel=...&amp;serialNumber=...".
        /// </summary>
        protected override void OnH5Action(string data)
        {
            // Only data with both keys starts a download, and other calls are ignored; for
            // "machineModel=A&serialNumber=B" the parsed values are "A" and "B".
            if (data.Contains("machineModel=") && data.Contains("serialNumber="))
            {
                var query = Utility.GetValueCollection("?" + data);
                // Marshalled to the main thread because DownloadEBook shows toasts and an action
                // sheet.
                Device.BeginInvokeOnMainThread(async () => await DownloadEBook(query["machineModel"], query["serialNumber"]));
            }
        }

        private async Task DownloadEBook(string machineModel, string serialNumber)
        {
            Logger.o.Info("MachineEBookQueryPage DownloadEBook " + machineModel + " " + serialNumber);
            if (!Utility.HasEbookPDFDownLoadViewRole())
            {
                await PopupToast.Display(AppResources.NoAccessEBook);
                return;
            }
            // InProgress keeps a second download from starting while one is running.
            if (InProgress)
            {
                await PopupToast.Display(AppResources.DownloadInProgress);
                return;
            }
            // Set before the try so the finally always clears it, whichever way the download ends.
            InProgress = true;
            try
            {
                _viewModel.MachineModel = machineModel;
                _viewModel.SerialNumber = serialNumber;
                // iOS asks nothing and always takes the OtherApps path.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    _viewModel.Download.Type = DownloadOptions.OtherApps;
                    await _viewModel.OnDownloadCommand();
                }
                else
                {
                    // Android asks where the file goes: internal storage keeps it, otherwise it
                    // is shared.
                    string[] parts = { AppResources.InternalStorage, AppResources.ExternalStorage };
                    // Cancel or a dismissed sheet matches neither option, so nothing is
                    // downloaded.
                    var selected = await DisplayActionSheet(AppResources.DownloadOptions, AppResources.Cancel, null, parts);
                    if (selected == AppResources.InternalStorage)
                    {
                        _viewModel.Download.Type = DownloadOptions.InternalStorage;
                        await _viewModel.OnInternalStorageCommand();
                    }
                    else if (selected == AppResources.ExternalStorage)
                    {
                        _viewModel.Download.Type = DownloadOptions.OtherApps;
                        await _viewModel.OnDownloadCommand();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and not rethrown, since nothing awaits this method beyond
                // the main-thread callback.
                Logger.o.Info("MachineEBookQueryPage DownloadEBook:" + ex.Message);
            }
            finally
            {
                InProgress = false;
            }
        }
    }
}
