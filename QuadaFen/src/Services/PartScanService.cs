/*
 * Reads codes with the camera and looks up parts from a scanned code. GetCodeAsync uses the
 * platform IQrScanningService. ScanCodeAsync instead pushes a ZXing scan page and completes on the
 * first result or when the page disappears. GetPartInfo scans through GetCodeAsync, Base64-encodes
 * the text and asks the server for the part matching workOrderNo and segNo. A null result means
 * that no code was obtained or no part came back.
 */
using Plugin.Permissions;
using QuadaFen.Api;
using QuadaFen.Models;
using QuadaFen.PlatformServices;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing;

namespace QuadaFen.Services
{
    public static class PartScanService
    {
        /// <summary>
        /// Any exception from the scanning service is logged and turned into null, so callers only
        /// ever see a code or null.
        /// </summary>
        public static async Task<string> GetCodeAsync()
        {
            try
            {
                string codeResult = null;
                codeResult = await DependencyService.Get<IQrScanningService>().ScanAsync();

                return codeResult;
            }
            catch (Exception Ex)
            {
                Logger.o.Error(Ex);
                return null;
            };
        }

        /// <summary>
        /// Camera permission is checked first. Without it, no page is pushed and null is returned.
        /// </summary>
        public static async Task<string> ScanCodeAsync()
        {
            var scanCompletion = new TaskCompletionSource<string>();

            if (await CheckPerssion())
            {
                var customScanPage = new ZXingCustomScanPage(new ZXingScanOverlay(new ZXingScanOverlayOptions()
                {
                    ScanColor = Color.Green,
                    ShowFlash = true,
                }));
                // TrySetResult lets only the first non-null result complete the task. Later
                // results, and the Disappearing handler's null, are then ignored.
                customScanPage.OnScanResult = ((Result result) =>
                {
                    if (result != null)
                    {
                        scanCompletion.TrySetResult(result.Text);
                    }                    
                    return;
                });
                // Leaving the page without a scan completes the task with null, so the await below
                // ends when the page goes away.
                customScanPage.Disappearing += (sender, e) => scanCompletion.TrySetResult(null);
                await Shell.Current.Navigation.PushAsync(customScanPage);

                return await scanCompletion.Task;
            }

            return null;
        }


        public static async Task<PartInfo> GetPartInfo(string workOrderNo, string segNo)
        {
            string codeResult = await GetCodeAsync();
            if (codeResult != null)
            {
                // The raw scanned text is Base64-encoded before it is sent to the server.
                string scannedContentBase64 = Utility.Base64Encode(codeResult);

                var partResultDto = await ApiHelper.GetPartScanInfo(workOrderNo, segNo, scannedContentBase64); 
             
                if(partResultDto == null)
                {
                    return null;
                }

                return await Task.FromResult(new PartInfo
                {
                    PartCode = partResultDto.MaterialNumber,
                    PartName = partResultDto.MaterialDesc,
                    Quantity = partResultDto.Quantity
                });
            }

            return null;
        }

        #region boolの型を返すから処理を少し変えた。
        /// <summary>
        /// Requests camera permission only when it is not already granted, and returns true only
        /// when the final status is Granted.
        /// </summary>
        private static async Task<bool> CheckPerssion()
        {
            var currentPermission = Plugin.Permissions.CrossPermissions.Current;
            var status = await currentPermission.CheckPermissionStatusAsync<CameraPermission>();
            if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                status = await currentPermission.RequestPermissionAsync<CameraPermission>();
            }
            return status == Plugin.Permissions.Abstractions.PermissionStatus.Granted;
        }
        #endregion
    }
}
