// Stands in for Plugin.Media (Xam.Plugin.Media: CrossMedia.Current.TakePhotoAsync, Abstractions.StoreCameraMediaOptions,
// MediaFile). The camera is the device's: a photo is a copy of the next JPEG in the folder the host names
// (CrossMedia.CameraFolder), saved under the device's Pictures folder; no JPEG there means the user cancelled (null).
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full,
        Custom,
        MaxWidthHeight,
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;

        public int? MaxWidthHeight { get; set; }

        public int CompressionQuality { get; set; } = 100;
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        static readonly IMedia current = new MediaImplementation();

        /// <summary>
        /// Where the camera's pictures come from: the JPEG files of this folder, taken in name order, round and round.
        /// Defaults to the environment variable QUADAFEN_CAMERA.
        /// </summary>
        public static string CameraFolder { get; set; } = Environment.GetEnvironmentVariable("QUADAFEN_CAMERA");

        public static IMedia Current => current;
    }

    class MediaImplementation : IMedia
    {
        int shots;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var folder = CrossMedia.CameraFolder;
            var frames = string.IsNullOrEmpty(folder) || !Directory.Exists(folder)
                ? new string[0]
                : Directory.GetFiles(folder)
                    .Where(f => f.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || f.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.Ordinal)
                    .ToArray();
            if (frames.Length == 0)
            {
                return Task.FromResult<MediaFile>(null);
            }
            var frame = frames[shots++ % frames.Length];
            var pictures = Path.Combine(Xamarin.Essentials.Platform.DataDirectory, "Pictures");
            Directory.CreateDirectory(pictures);
            var path = Path.Combine(pictures, "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".jpg");
            File.Copy(frame, path, true);
            return Task.FromResult(new MediaFile(path));
        }
    }
}
