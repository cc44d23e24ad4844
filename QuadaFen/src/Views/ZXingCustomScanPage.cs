using QuadaFen.PlatformServices;
using QuadaFen.Resources;
using QuadaFen.Util;
using System;
using Xamarin.Forms;
using ZXing;

namespace QuadaFen.Views
{
    /// <summary>
    /// Scans one code: the overlay shows while the platform's scanner reads a camera frame, then
    /// the page hands the result to OnScanResult and closes itself. Nothing is handed on when no
    /// code was read (cancelled or unreadable).
    /// </summary>
    public class ZXingCustomScanPage : ContentPage
    {
        private bool isScanning;

        public Action<Result> OnScanResult { get; set; }

        public ZXingCustomScanPage(ZXingScanOverlay overlay)
        {
            Logger.o.Info("ZXingCustomScanPage()");
            Title = AppResources.PartScan;
            Shell.SetTabBarIsVisible(this, false);
            Content = overlay;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // One scan per page; appearing again (after the camera closes) does not start another.
            if (isScanning)
            {
                return;
            }
            isScanning = true;

            string text = null;
            try
            {
                // The camera frame comes from the device and is decoded there with ZXing: the app
                // gets only the text of the code.
                text = await DependencyService.Get<IQrScanningService>().ScanAsync();
            }
            catch (Exception ex)
            {
                Logger.o.Error(ex);
            }
            Logger.o.Info("ZXingCustomScanPage scanned: " + text);

            if (text != null)
            {
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            }
            await Shell.Current.Navigation.PopAsync();
        }
    }
}
