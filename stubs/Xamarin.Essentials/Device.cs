// Stands in for the Xamarin.Essentials APIs that report on the device itself: Connectivity (set by the host),
// MainThread, FileSystem, FileResult, VersionTracking, DeviceInfo, DeviceDisplay, and the exception types.
// Platform and idiom are read from the Xamarin.Forms platform the host runs.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        /// <summary>
        /// Starts as Internet whatever the host's real network is, whereas Essentials reads the
        /// state from the operating system.
        /// </summary>
        static NetworkAccess networkAccess = NetworkAccess.Internet;

        /// <summary>
        /// The network the device has. The host sets it; a change raises ConnectivityChanged.
        /// </summary>
        public static NetworkAccess NetworkAccess
        {
            get => networkAccess;
            set
            {
                if (networkAccess == value)
                {
                    return;
                }
                networkAccess = value;
                ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(value));
            }
        }

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
    }

    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }
    }

    public static class FileSystem
    {
        /// <summary>
        /// Essentials returns the platform's own cache folder; here it is a subfolder of
        /// Platform.DataDirectory, created on every read.
        /// </summary>
        public static string CacheDirectory
        {
            get
            {
                var path = Path.Combine(Platform.DataDirectory, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// This is also a subfolder of Platform.DataDirectory, created on every read, rather than
        /// the platform's app data folder.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var path = Path.Combine(Platform.DataDirectory, "appdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public class FileBase
    {
        public FileBase(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; }

        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath)
            : base(fullPath)
        {
        }
    }

    /// <summary>
    /// Gives null while no Xamarin.Forms Application is running, whereas Essentials reads the build
    /// number the platform reports.
    /// </summary>
    public static class VersionTracking
    {
        /// <summary>
        /// The build of the installed app: the version of the running Application's assembly.
        /// </summary>
        public static string CurrentBuild => Xamarin.Forms.Application.Current?.GetType().Assembly.GetName().Version.ToString();
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string devicePlatform;

        DevicePlatform(string devicePlatform)
        {
            this.devicePlatform = devicePlatform;
        }

        /// <summary>
        /// Only iOS is defined here; Essentials also defines Android, UWP, Unknown and other
        /// platforms.
        /// </summary>
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform Create(string devicePlatform) => new DevicePlatform(devicePlatform);

        public bool Equals(DevicePlatform other) => string.Equals(devicePlatform, other.devicePlatform);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => devicePlatform == null ? 0 : devicePlatform.GetHashCode();

        public override string ToString() => devicePlatform ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        readonly string deviceIdiom;

        DeviceIdiom(string deviceIdiom)
        {
            this.deviceIdiom = deviceIdiom;
        }

        /// <summary>
        /// Only Tablet is defined here; Essentials also defines Phone, Desktop, TV, Watch and
        /// Unknown.
        /// </summary>
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public static DeviceIdiom Create(string deviceIdiom) => new DeviceIdiom(deviceIdiom);

        public bool Equals(DeviceIdiom other) => string.Equals(deviceIdiom, other.deviceIdiom);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => deviceIdiom == null ? 0 : deviceIdiom.GetHashCode();

        public override string ToString() => deviceIdiom ?? string.Empty;

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Create(Xamarin.Forms.Device.RuntimePlatform);

        public static DeviceIdiom Idiom => DeviceIdiom.Create(Xamarin.Forms.Device.Idiom.ToString());
    }

    public class DisplayInfoChangedEventArgs : EventArgs
    {
    }

    public static class DeviceDisplay
    {
        // A headless device never turns or changes its display, so nothing raises this.
#pragma warning disable CS0067
        public static event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
#pragma warning restore CS0067
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException()
        {
        }

        public FeatureNotSupportedException(string message)
            : base(message)
        {
        }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException()
        {
        }

        public FeatureNotEnabledException(string message)
            : base(message)
        {
        }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message)
            : base(message)
        {
        }
    }
}
