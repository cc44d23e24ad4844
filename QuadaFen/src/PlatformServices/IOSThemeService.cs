using QuadaFen.Services;
using Xamarin.Forms;

namespace QuadaFen.PlatformServices
{
    /// <summary>
    /// The operating system's side of the app theme.
    /// </summary>
    public interface IOSThemeService
    {
        /// <summary>
        /// DarkMode or LightMode, as the system is set now.
        /// </summary>
        ThemeService.Mode GetSystemTheme();

        bool IsDarkModeSupported();

        void SetAppTheme(ThemeService.Mode mode);

        void SetStatusBarBackgroundColor(Color color);
    }
}
