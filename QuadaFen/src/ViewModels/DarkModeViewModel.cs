/*
 * Exposes the app theme choice as two flags, IsFollowSystem and IsDarkMode. Each setter writes the
 * matching Mode to I.Current before raising its change. The constructor copies I.Current into the
 * backing fields directly, so building the view model does not write the mode back.
 */
using Xamarin.Forms;
using static QuadaFen.Services.ThemeService;

namespace QuadaFen.ViewModels {
    public class DarkModeViewModel : BaseViewModel {
        private bool isFollowSystem;
        public bool IsFollowSystem {
            get => isFollowSystem;
            set {
                if (value == true) {
                    I.Current = Mode.System;
                } else { // Leaving follow system mode
                    // Leaving system mode picks light or dark from the current OS theme, and the
                    // IsDarkMode setter then stores that as the explicit mode.
                    IsDarkMode = (OSThemeService.GetSystemTheme() == Mode.DarkMode);
                }
                SetProperty(ref isFollowSystem, value); 
            }
        }

        public bool IsDarkModeSupported => OSThemeService.IsDarkModeSupported();

        private bool isDarkMode;
        public bool IsDarkMode {
            get=>isDarkMode; 
            // I.Current is written on every set, even when the value is the same.
            set { I.Current = value ? Mode.DarkMode : Mode.LightMode; SetProperty(ref isDarkMode, value); }
        }

        public Command LightModeTappedCommand { get; }
        public Command DarkModeTappedCommand { get; }

        public DarkModeViewModel() {
            Util.Logger.o.Info("DarkModeModel()");
            var current = I.Current;
            isFollowSystem = (current == Mode.System);
            isDarkMode = (current == Mode.DarkMode);
            LightModeTappedCommand = new Command(LightModeTapped);
            DarkModeTappedCommand = new Command(DarkModeTapped);
        }

        private void LightModeTapped() {
            Util.Logger.o.Info("DarkModeViewModel.LightModeTapped");
            IsDarkMode = false;
        }

        private void DarkModeTapped() {
            Util.Logger.o.Info("DarkModeViewModel.DarkModeTapped");
            IsDarkMode = true;
        }

        public void ToggleSystemMode(bool isSwitchOn) {
            Util.Logger.o.Info("DarkModeViewModel.ToggleSysemMode");
            IsFollowSystem = isSwitchOn;
        }
    }
}
