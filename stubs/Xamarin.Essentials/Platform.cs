// Stands in for Xamarin.Essentials' Platform (the phone side): where the device keeps its data, and the one place
// where requests to other apps of the device (browser, mail, dialer, share sheet, settings, vibration) are recorded.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        static string dataDirectory;
        static readonly List<string> deviceRequests = new List<string>();

        /// <summary>
        /// The device's storage: preferences, secure storage, cache and app data live under it.
        /// Defaults to the environment variable QUADAFEN_DATA, else a folder in the temp folder.
        /// </summary>
        public static string DataDirectory
        {
            get
            {
                if (dataDirectory == null)
                {
                    var fromEnvironment = Environment.GetEnvironmentVariable("QUADAFEN_DATA");
                    dataDirectory = string.IsNullOrEmpty(fromEnvironment) ? Path.Combine(Path.GetTempPath(), "QuadaFen") : fromEnvironment;
                }
                Directory.CreateDirectory(dataDirectory);
                return dataDirectory;
            }
            set => dataDirectory = value;
        }

        /// <summary>
        /// Raised with each request the app makes to the device, e.g. "launcher: https://...".
        /// </summary>
        public static event EventHandler<string> DeviceRequested;

        /// <summary>
        /// Every request the app made to the device, oldest first.
        /// </summary>
        public static IReadOnlyList<string> DeviceRequests
        {
            get
            {
                lock (deviceRequests)
                {
                    return deviceRequests.ToArray();
                }
            }
        }

        internal static void RecordRequest(string request)
        {
            lock (deviceRequests)
            {
                deviceRequests.Add(request);
            }
            DeviceRequested?.Invoke(null, request);
        }

        internal static JObject LoadStore(string name)
        {
            var path = Path.Combine(DataDirectory, name + ".json");
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        internal static void SaveStore(string name, JObject store)
        {
            File.WriteAllText(Path.Combine(DataDirectory, name + ".json"), store.ToString());
        }
    }
}
