/*
 * Shows the app's version page and a hidden debug menu for logging and error display. The
 * constructor argument chooses whether the tab bar and close icon appear, and Return_Tapped closes
 * the modal page only in that mode. Tapping the logo counts up taps, resetting on each Appearing,
 * until the static isDebugEnabled flag is set. After that, each tap opens an action sheet. Its
 * choices change the log level, share a zipped log, switch API error toasts, or shorten the PIN
 * display time.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;
using QuadaFen.ViewModels;
using QuadaFen.Util;

using NLog;
using Logger = QuadaFen.Util.Logger;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VersionPage : ContentPage
    {

        /// <summary>
        /// Taps counted since the page last appeared; reset by VersionPage_Appearing.
        /// </summary>
        int clickCount;
        /// <summary>
        /// Static, so once set it stays set for every later VersionPage instance for the life of
        /// the process.
        /// </summary>
        static bool isDebugEnabled;

        /// <summary>
        /// Each constant is both the text shown in the action sheet and the value compared against
        /// the chosen action.
        /// </summary>
        private static class DebugOptions
        {
            public const string ShareLog = "Share Logs";
            public const string SetLogOff = "Set Log Level = off";
            public const string SetLogWarn = "Set Log Level = Warn";
            public const string SetLogInfo = "Set Log Level = Info";
            public const string SetLogToast = "Show Errors in Toast";
            public const string HideError = "Hide Errors";
            public const string ShortPINWait = "1 Second Show PIN";
        }

        public VersionPage(int param)
        {
            InitializeComponent();

            // Only 1 shows the tab bar and the dismiss icon; any other value hides both, which
            // also stops Return_Tapped from popping the page.
            if (param == 1)
            {
                Shell.SetTabBarIsVisible(this, true);
                CloseIcon.IconImageSource = "global_dismiss";
            }
            else
            {
                Shell.SetTabBarIsVisible(this, false);
                CloseIcon.IconImageSource = "";
            }

            BindingContext = new VersionViewModel();
            Appearing += VersionPage_Appearing;
            Logger.o.Info("VersionPage initialized");
        }

        private void VersionPage_Appearing(object sender, EventArgs e)
        {
            clickCount = 0;
        }

        private void VersionLogo_Clicked(object sender, EventArgs e)
        {
            // Once debug is on, every logo tap opens the menu and clickCount is no longer used.
            if (isDebugEnabled)
            {
                DisplayPopupMenu();
                return;
            }

            // Taps 1 to 5 raise clickCount from 0 to 5, so the sixth tap in one appearance enables
            // debug mode and shows the current log state.
            if (clickCount == 5)
            {
                ShowStatus("Debug Menu is enabled. Log is " + (Logger.IsLogEnabled ? "ON" : "OFF"));
                isDebugEnabled = true;
            }
            else
            {
                clickCount++;
            }

        }

        private void ShowStatus(string statusText)
        {
            label_status.Text = statusText;
        }

        /// <summary>
        /// Runs as async void from a tap, so the catch below is the only place its failures are
        /// reported.
        /// </summary>
        public async void DisplayPopupMenu()
        {
            try
            {
                String[] actions = { DebugOptions.ShareLog, DebugOptions.SetLogOff, DebugOptions.SetLogWarn, DebugOptions.SetLogInfo, 
                    DebugOptions.SetLogToast, DebugOptions.HideError, DebugOptions.ShortPINWait };

                // The returned string is matched against the DebugOptions texts. "Cancel", or null
                // when the sheet is dismissed, matches none of the branches, so nothing changes.
                var action = await DisplayActionSheet("Debug", "Cancel", null, actions);

                if (action == DebugOptions.ShareLog)
                {
                    // An empty or null name means no zip was produced, and sharing is skipped.
                    string fileName = await Logger.CreateZipFile();

                    if (!string.IsNullOrEmpty(fileName))
                    {
                        await Logger.ShareLog(fileName);
                    }
                }
                else if (action == DebugOptions.SetLogOff)
                {
                    Logger.ChangeLogLevel(LogLevel.Off);
                    ShowStatus(action);
                }
                else if (action == DebugOptions.SetLogWarn)
                {
                    Logger.ChangeLogLevel(LogLevel.Warn);
                    ShowStatus(action);

                }
                else if (action == DebugOptions.SetLogInfo)
                {
                    Logger.ChangeLogLevel(LogLevel.Info);
                    ShowStatus(action);
                }
                else if (action == DebugOptions.SetLogToast)
                {
                    await PopupToast.Display("Show All Errors in Toast", "Error messages will be displayed here.\n这里将显示调试信息。");
                    // The static flag is set after the toast has been shown.
                    Api.ApiHelper.IsErrorVisible = true;
                }
                else if (action == DebugOptions.HideError)
                {
                    await PopupToast.Display("API errors will be hidden.", null);
                    Api.ApiHelper.IsErrorVisible = false;

                }
                else if (action == DebugOptions.ShortPINWait)
                {
                    // None of the other menu choices on this page set this value back.
                    Consts.Config.PINExpiredSeconds = 1; // 1 second, give PIN
                }
            }
            catch (Exception ex)
            {
                await PopupAlert.Display("Log", ex.Message, "Close", true);
            }

        }


        void LearnMore_Tapped(object sender, EventArgs e)
        {
            // Turns the tapped link dark red to mark it as opened, and the same pattern is used by
            // each hyperlink handler below.
            learnmore_lable.TextColor = Color.DarkRed;
            Launcher.OpenAsync(new Uri(QuadaFen.Resources.AppResources.LearnmoreUrl));
        }

        async void Return_Tapped(System.Object sender, System.EventArgs e)
        {
            // Tab bar visibility serves as the signal that the page was opened with param 1;
            // otherwise the tap does nothing.
            if (Shell.GetTabBarIsVisible(this))
            {
                await Shell.Current.Navigation.PopModalAsync();
            }
        }

        void ChinaHyperlink_Tapped(object sender, EventArgs e)
        {
            ChinaHyperlink.TextColor = Color.DarkRed;
            Launcher.OpenAsync(new Uri(QuadaFen.Resources.AppResources.ChinaUrl));
        }

        void CISHyperlink_Tapped(object sender, EventArgs e)
        {
            CISHyperlink.TextColor = Color.DarkRed;
            Launcher.OpenAsync(new Uri(QuadaFen.Resources.AppResources.CISUrl));
        }

        void APHyperlink_Tapped(object sender, EventArgs e)
        {
            APHyperlink.TextColor = Color.DarkRed;
            Launcher.OpenAsync(new Uri(QuadaFen.Resources.AppResources.APUrl));
        }

        void IndiaHyperlink_Tapped(object sender, EventArgs e)
        {
            IndiaHyperlink.TextColor = Color.DarkRed;
            Launcher.OpenAsync(new Uri(QuadaFen.Resources.AppResources.IndiaUrl));
        }

        void AMEHyperlink_Tapped(object sender, EventArgs e)
        {
            AMEHyperlink.TextColor = Color.DarkRed;
            Launcher.OpenAsync(new Uri(QuadaFen.Resources.AppResources.AMEUrl));

        }
    }
}
