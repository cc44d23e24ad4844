/*
 * Keeps the chosen theme mode and persists it as an int under "ThemeMode" in Preferences. A mode
 * is applied by replacing the app's merged resource dictionaries, setting UserAppTheme and asking
 * the platform service to recolor the status bar. Setting Current applies and then saves the mode.
 * In System mode, the RequestedThemeChanged handler swaps dictionaries whenever the OS theme
 * changes. CurrentDisplayMode tracks the dark or light look actually shown. A single lazily built
 * instance is used until OnDestroy clears it.
 */
using QuadaFen.PlatformServices;
using QuadaFen.Themes;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Threading;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadaFen.Services
{
    public class ThemeService
    {
        public enum Mode
        {
            None,
            DarkMode,
            LightMode,
            System
        }

        /// <summary>
        /// Starts as None, the enum default, so the first assignment in LoadDisplayMode returns
        /// early only if the stored value is None.
        /// </summary>
        private ThemeService.Mode currentMode;
        ThemeService.Mode currentDisplayMode = ThemeService.Mode.LightMode;
        private static ThemeService instance;
        private const int MillisecondsDelay = 100;
        /// <summary>
        /// ChangeThemeColor polls for SecondaryColor up to 10 times, 100 ms apart, which can block
        /// the calling thread for about one second.
        /// </summary>
        private const int NumberOfRetries = 10;

        private ThemeService()
        {
            // Subscribing here and calling LoadDisplayMode means that creating the instance
            // applies the saved theme at once.
            Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;
            LoadDisplayMode();
        }

        public static ThemeService I => instance ?? (instance = new ThemeService());


        public ThemeService.Mode Current
        {
            get => currentMode;
            set
            {
                // Assigning the mode already set does nothing, so the theme is neither re-applied
                // nor re-saved.
                if (currentMode == value) return;

                // The theme is applied before currentMode changes, so SetTheme and
                // ChangeThemeColor run while currentMode still holds the old mode.
                SetTheme(value);
                currentMode = value;

                SaveDisplayMode();
            }
        }

        void SetTheme(ThemeService.Mode mode)
        {
            Logger.o.Info("ThemeService SetTheme");
            OSThemeService.SetAppTheme(mode);

            switch (mode)
            {
                case ThemeService.Mode.DarkMode:
                    ChangeThemeColor(true);
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                    currentDisplayMode = ThemeService.Mode.DarkMode;
                    break;

                case Mode.LightMode:
                    ChangeThemeColor(false);
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                    currentDisplayMode = ThemeService.Mode.LightMode;
                    break;

                case ThemeService.Mode.System:
                    ThemeService.Mode systemThemeMode = OSThemeService.GetSystemTheme();
                    ChangeThemeColor(systemThemeMode == ThemeService.Mode.DarkMode);
                    Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                    currentDisplayMode = systemThemeMode == ThemeService.Mode.DarkMode ? ThemeService.Mode.DarkMode : ThemeService.Mode.LightMode;

                    // Removing the handler before adding it keeps exactly one subscription from
                    // this instance, however often System is chosen.
                    Application.Current.RequestedThemeChanged -= Current_RequestedThemeChanged;
                    Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;
                    break;

                default:
                    break;
            }
        }

        public static IOSThemeService OSThemeService => DependencyService.Get<IOSThemeService>();

        public ThemeService.Mode CurrentDisplayMode { get => currentDisplayMode; set => currentDisplayMode = value; }

        private void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            Logger.o.Info("ThemeService Current_RequestedThemeChanged");
            // OS theme changes are ignored unless the user chose System. Values other than Dark or
            // Light change nothing.
            if (currentMode != ThemeService.Mode.System) return;

            if (e.RequestedTheme.Equals(OSAppTheme.Dark))
            {
                CurrentDisplayMode = ThemeService.Mode.DarkMode;
                ChangeThemeColor(true);
            }
            else if (e.RequestedTheme.Equals(OSAppTheme.Light))
            {
                CurrentDisplayMode = ThemeService.Mode.LightMode;
                ChangeThemeColor(false);
            }
        }


        void ChangeThemeColor(bool isDarkTheme)
        {
            Logger.o.Info("ThemeService ChangeThemeColor");
            var mergedDictionaries = Application.Current.Resources.MergedDictionaries;
            if (mergedDictionaries != null)
            {
                // Clears every merged dictionary, not just the previous theme, before adding the
                // new one.
                mergedDictionaries.Clear();
                if (isDarkTheme)
                    mergedDictionaries.Add(new DarkTheme());
                else
                    mergedDictionaries.Add(new LightTheme());

                var i = 0;
                for (; i < NumberOfRetries; i++)
                {
                    object secondaryColor = null;
                    try
                    {
                        // Checks that SecondaryColor resolves after the swap. Lookup errors are
                        // logged, and the check is retried.
                        secondaryColor = Application.Current.Resources["SecondaryColor"];
                    }
                    catch (Exception e)
                    {
                        Logger.o.Error(e);
                    }

                    if (secondaryColor != null)
                        break;

                    Thread.Sleep(MillisecondsDelay);
                }

                // i reaches 10 only when no attempt found the color. The method logs this and
                // carries on anyway.
                if (i >= NumberOfRetries)
                {
                    Logger.o.Warn("Cannot find SecondaryColor after set theme");
                }

                // On iOS the status bar is recolored only once Shell has a current page; other
                // platforms always try.
                if (Device.RuntimePlatform != Device.iOS || Shell.Current.CurrentPage != null)
                {
                    // The settings page uses SettingTopBackgroundColor; every other page uses
                    // NavigationBarColor.
                    var color = Shell.Current.CurrentPage is SettingsPage ? "SettingTopBackgroundColor" : "NavigationBarColor";
                    OSThemeService.SetStatusBarBackgroundColor((Color)Application.Current.Resources[color]);
                }

                MessagingCenter.Send(this, "ThemeChanged");
            }
            else
            {
                Logger.o.Warn("Cannot get MergedDictionaries");
            }
        }

        void LoadDisplayMode()
        {
            // Used when nothing is stored: System if the platform supports dark mode, otherwise
            // LightMode.
            var defaultMode = OSThemeService.IsDarkModeSupported() ? ThemeService.Mode.System : ThemeService.Mode.LightMode;

            // Goes through the Current setter, so loading applies the theme and writes the same
            // value back to Preferences.
            Current = (ThemeService.Mode)Preferences.Get("ThemeMode", (int)defaultMode);

            if (Current == ThemeService.Mode.System)
            {
                CurrentDisplayMode = OSThemeService.GetSystemTheme();
            }
        }

        void SaveDisplayMode()
        {
            Preferences.Set("ThemeMode", (int)Current);
        }

        /// <summary>
        /// Makes every Image and ImageButton under layout reload its image. It sets the source to
        /// "global_cloud" and then back to the original. It recurses only into Grid and StackLayout
        /// children, so other nested layouts are not visited.
        /// </summary>
        public static void ReloadImages(Layout<View> layout)
        {
            foreach (var view in layout.Children)
            {
                if (view is Image image)
                {
                    var src = image.Source;
                    image.Source = "global_cloud";
                    image.Source = src;
                }
                else if (view is ImageButton imageButton)
                {
                    var src = imageButton.Source;
                    imageButton.Source = "global_cloud";
                    imageButton.Source = src;
                }

                if (view is Grid || view is StackLayout)
                {
                    ReloadImages((Layout<View>)view);
                }
            }
        }

        public static void OnDestroy()
        {
            instance = null;
        }
    }
}
