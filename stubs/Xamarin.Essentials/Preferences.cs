// Stands in for Xamarin.Essentials.Preferences and SecureStorage: key/value stores kept in JSON files
// (preferences.json, securestorage.json) in Platform.DataDirectory.
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        const string StoreName = "preferences";
        static readonly object locker = new object();

        public static bool ContainsKey(string key)
        {
            lock (locker)
            {
                return Platform.LoadStore(StoreName).ContainsKey(key);
            }
        }

        public static void Remove(string key)
        {
            lock (locker)
            {
                var store = Platform.LoadStore(StoreName);
                if (store.Remove(key))
                {
                    Platform.SaveStore(StoreName, store);
                }
            }
        }

        public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);

        public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);

        // Like Essentials, a DateTime is kept as its ToBinary() value.
        public static DateTime Get(string key, DateTime defaultValue) => DateTime.FromBinary(Get<long>(key, defaultValue.ToBinary()));

        public static void Set(string key, string value) => Set<string>(key, value);

        public static void Set(string key, bool value) => Set<bool>(key, value);

        public static void Set(string key, int value) => Set<int>(key, value);

        public static void Set(string key, DateTime value) => Set<long>(key, value.ToBinary());

        static T Get<T>(string key, T defaultValue)
        {
            lock (locker)
            {
                var store = Platform.LoadStore(StoreName);
                return store.TryGetValue(key, out var value) ? value.ToObject<T>() : defaultValue;
            }
        }

        static void Set<T>(string key, T value)
        {
            lock (locker)
            {
                var store = Platform.LoadStore(StoreName);
                // As on the phone, setting null removes the key.
                if (value == null)
                {
                    store.Remove(key);
                }
                else
                {
                    store[key] = JToken.FromObject(value);
                }
                Platform.SaveStore(StoreName, store);
            }
        }
    }

    public static class SecureStorage
    {
        const string StoreName = "securestorage";
        static readonly object locker = new object();

        public static Task<string> GetAsync(string key)
        {
            lock (locker)
            {
                var store = Platform.LoadStore(StoreName);
                return Task.FromResult(store.TryGetValue(key, out var value) ? value.ToObject<string>() : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            lock (locker)
            {
                var store = Platform.LoadStore(StoreName);
                // Kept as plain text in securestorage.json, whereas Essentials encrypts values
                // through the platform's keychain or keystore.
                store[key] = value;
                Platform.SaveStore(StoreName, store);
            }
            return Task.CompletedTask;
        }
    }
}
