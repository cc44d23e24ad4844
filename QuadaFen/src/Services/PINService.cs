/*
 * Stores one PIN string under the key "PIN". Each method uses SecureStorage first and falls back
 * to plain Preferences under the same key whenever the SecureStorage call throws. Reset writes an
 * empty string rather than removing the entry, and HasPIN treats both null and empty as no PIN, so
 * a reset PIN reads as absent.
 */
using System.Threading.Tasks;
using QuadaFen.Util;
using Xamarin.Essentials;

namespace QuadaFen.Services
{
    public static class PINService
    {
        public static async Task SetPIN(string pin)
        {
            Logger.o.Info("PINService.SetPIN");
            try
            {
                await SecureStorage.SetAsync("PIN", pin);
            }
            catch (System.Exception)
            {
                // Fallback write. GetPIN and HasPIN read this Preferences key only when their own
                // SecureStorage read throws, so on a given device the PIN lives in whichever store
                // worked.
                Preferences.Set("PIN", pin);
            }
        }

        // get pin from secure storage.
        public static async Task<string> GetPIN()
        {
            Logger.o.Info("PINService.GetPIN");
            try
            {
                return await SecureStorage.GetAsync("PIN");
            }
            catch (System.Exception)
            {
                // Preferences returns the null default when the key was never written.
                return Preferences.Get("PIN", null);
            }
        }

        // reset pin in secure storage
        public static async Task ResetPIN()
        {
            Logger.o.Info("PINService.ResetPIN");
            try
            {
                // SecureStorage not support remove item now. Issue reference: https://github.com/xamarin/Essentials/issues/232
                await SecureStorage.SetAsync("PIN", "");
            }
            catch (System.Exception)
            {
                // 部分手机上此API不支持，改用SharedPreferences
                Preferences.Set("PIN", "");
            }
        }

        // check pin key exist in secure storage
        public static async Task<bool> HasPIN()
        {
            Logger.o.Info("PINService.HasPIN");

            string pin;
            try
            {
                pin = await SecureStorage.GetAsync("PIN");
            }
            catch (System.Exception)
            {
                // 部分手机上此API不支持，改用SharedPreferences
                pin = Preferences.Get("PIN", null);
            }

            return !string.IsNullOrEmpty(pin);
        }
    }
}
