// Stands in for the platform head's services (the Android project's DependencyService implementations of
// QuadaFen.PlatformServices and the JPush platform code behind MeldaVo.IJiguangServicePlatformPrototype).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MeldaVo;
using Plugin.Media;
using Plugin.Media.Abstractions;
using QuadaFen.Consts;
using QuadaFen.PlatformServices;
using QuadaFen.Services;
using SkiaSharp;
using Xamarin.Forms;
using ZXing;

namespace QuadaFen.Host
{
    public sealed class VersionService : IVersionService
    {
        public string Version { get; set; } = "3.0.0.0";

        public string GetVersion() => Version;
    }

    public sealed class OSThemeService : IOSThemeService
    {
        /// <summary>The app's own theme setting, as the head passes it on to the system bars.</summary>
        public ThemeService.Mode AppTheme { get; private set; } = ThemeService.Mode.System;

        public Color StatusBarColor { get; private set; }

        public ThemeService.Mode GetSystemTheme() =>
            HeadlessForms.Services.RequestedTheme == OSAppTheme.Dark ? ThemeService.Mode.DarkMode : ThemeService.Mode.LightMode;

        public bool IsDarkModeSupported() => true;

        public void SetAppTheme(ThemeService.Mode mode) => AppTheme = mode;

        public void SetStatusBarBackgroundColor(Color color) => StatusBarColor = color;
    }

    public sealed class CompressImage : ICompressImage
    {
        public byte[] ResizeImage(byte[] data, int maxSize, int quality, int angle)
        {
            using var original = SKBitmap.Decode(data) ?? throw new ArgumentException("not an image");
            // Rotated by angle degrees (clockwise) into a canvas that holds the whole turned picture.
            double radians = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            int width = (int)Math.Round(original.Width * cos + original.Height * sin);
            int height = (int)Math.Round(original.Width * sin + original.Height * cos);
            double scale = Math.Min(1.0, (double)maxSize / Math.Max(width, height));
            int outWidth = Math.Max(1, (int)Math.Round(width * scale)), outHeight = Math.Max(1, (int)Math.Round(height * scale));
            using var result = new SKBitmap(outWidth, outHeight);
            using (var canvas = new SKCanvas(result))
            using (var paint = new SKPaint { FilterQuality = SKFilterQuality.Medium, IsAntialias = true })
            {
                canvas.Clear(SKColors.White);
                canvas.Translate(outWidth / 2f, outHeight / 2f);
                canvas.Scale((float)scale);
                canvas.RotateDegrees(angle);
                canvas.DrawBitmap(original, -original.Width / 2f, -original.Height / 2f, paint);
            }
            using var image = SKImage.FromBitmap(result);
            using var jpeg = image.Encode(SKEncodedImageFormat.Jpeg, quality);
            return jpeg.ToArray();
        }
    }

    public sealed class CookieSaver : ICookieSaver
    {
        readonly CookieJar jar;

        public CookieSaver(CookieJar jar) => this.jar = jar;

        public void LoadHttpCookies() => jar.Load();

        public void SaveHttpCookies() => jar.Save();
    }

    public sealed class HybridCookieSaver : IHybridCookieSaver
    {
        readonly CookieJar jar;

        public HybridCookieSaver(CookieJar jar) => this.jar = jar;

        public string SaveHttpCookies()
        {
            jar.Save();
            return jar.Container.GetCookieHeader(new Uri(Config.BaseH5Url));
        }

        public void ClearHttpCookies() => jar.Clear();
    }

    public sealed class VersionUpdate : IVersionUpdate
    {
        readonly Action<string> print;

        public VersionUpdate(Action<string> print) => this.print = print;

        public List<string> Requests { get; } = new();

        public void VersionUpdated(string appUrl)
        {
            Requests.Add(appUrl);
            print("device: update app from " + appUrl);
        }
    }

    /// <summary>The camera scanner: each scan takes the camera's next frame and decodes it with ZXing.Net.</summary>
    public sealed class QrScanningService : IQrScanningService
    {
        public async Task<string> ScanAsync()
        {
            var frame = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
            if (frame == null)
            {
                return null;   // no frame: the user closed the scanner
            }
            try
            {
                using var decoded = SKBitmap.Decode(frame.Path);
                using var pixels = decoded?.Copy(SKColorType.Bgra8888);
                if (pixels == null)
                {
                    return null;
                }
                var source = new RGBLuminanceSource(pixels.Bytes, pixels.Width, pixels.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
                var reader = new BarcodeReaderGeneric { AutoRotate = true };
                reader.Options.TryHarder = true;
                return reader.Decode(source)?.Text;
            }
            finally
            {
                File.Delete(frame.Path);   // a scanner keeps no picture
            }
        }
    }

    /// <summary>
    /// The push SDK's platform side: alias, tags, badge and notifications are kept here, and each alias or tag call
    /// is answered later on the UI thread through JiguangEventsHandler.I, with result code 0 (success).
    /// </summary>
    public sealed class PushPlatform : IJiguangServicePlatformPrototype
    {
        readonly Action<string> print;
        readonly HashSet<string> tags = new();
        int sequence;

        public PushPlatform(Action<string> print) => this.print = print;

        static IJiguangEvents Events => JiguangEventsHandler.I;

        /// <summary>
        /// The registration id is made up locally when the object is created, unlike JPush, whose
        /// registration id comes from its server when the device registers.
        /// </summary>
        public string RegistrationId { get; } = "host" + Guid.NewGuid().ToString("N").Substring(0, 16);

        public string Alias { get; private set; }

        public IReadOnlyCollection<string> Tags => tags;

        public int Badge { get; private set; }

        /// <summary>The system setting "allow notifications" for the app.</summary>
        public bool NotificationsAllowed { get; set; } = true;

        public void StartService()
        {
            print("push: StartService");
            Device.BeginInvokeOnMainThread(() => Events.OnRegister(RegistrationId));
        }

        int AliasCall(string call, string alias, string reported)
        {
            int seq = Interlocked.Increment(ref sequence);
            Alias = alias;
            print($"push: {call} -> {seq}");
            // Every alias call is answered with result code 0, unlike the JPush SDK, which reports
            // a non-zero code when an operation fails. Code that handles a failed alias call
            // therefore never runs against this stub.
            Device.BeginInvokeOnMainThread(() => Events.OnAliasResult(0, reported, seq));
            return seq;
        }

        int TagCall(string call, string[] reported)
        {
            int seq = Interlocked.Increment(ref sequence);
            print($"push: {call} -> {seq}");
            // Tag calls, likewise, always report code 0, even where the real SDK would report an
            // error.
            Device.BeginInvokeOnMainThread(() => Events.OnTagResult(0, reported, seq));
            return seq;
        }

        public int SetAlias(string alias) => AliasCall($"SetAlias({alias})", alias, alias);

        public int DeleteAlias() => AliasCall("DeleteAlias", null, null);

        public int GetAlias() => AliasCall("GetAlias", Alias, Alias);

        public int AddTags(string[] newTags)
        {
            tags.UnionWith(newTags);
            return TagCall($"AddTags({string.Join(",", newTags)})", newTags);
        }

        public int SetTags(string[] newTags)
        {
            tags.Clear();
            tags.UnionWith(newTags);
            return TagCall($"SetTags({string.Join(",", newTags)})", newTags);
        }

        public int DeleteTags(string[] oldTags)
        {
            tags.ExceptWith(oldTags);
            return TagCall($"DeleteTags({string.Join(",", oldTags)})", oldTags);
        }

        public int CleanTags()
        {
            tags.Clear();
            return TagCall("CleanTags", null);
        }

        public int GetAllTags() => TagCall("GetAllTags", tags.ToArray());

        public string GetRegistrationID() => RegistrationId;

        public bool SetBadge(int badgeNumber)
        {
            Badge = badgeNumber;
            print($"push: SetBadge({badgeNumber})");
            return true;
        }

        public void ClearAppIconBadge()
        {
            Badge = 0;
            print("push: ClearAppIconBadge");
        }

        /// <summary>
        /// This only prints a line and removes nothing, since the stub posts nothing to the
        /// notification tray. The JPush call clears the notifications it has shown.
        /// </summary>
        public void ClearAllNotifications() => print("push: ClearAllNotifications");

        public Task<bool> HasPermission() => Task.FromResult(NotificationsAllowed);

        /// <summary>
        /// A notification arrives (the badge counts it) and the user taps it: the SDK reports it opened, with the
        /// work order to show in its extras.
        /// </summary>
        public void OpenNotification(string title, string body, string openPage, string workOrderId)
        {
            var extras = new Dictionary<string, string> { [PushKeys.OpenPage] = openPage, [PushKeys.WorkOrderId] = workOrderId };
            Badge++;
            print($"push: notification \"{title}\" opened ({openPage}, {workOrderId})");
            Events.OnMessageOpened(title, body, Badge, extras);
        }
    }
}
