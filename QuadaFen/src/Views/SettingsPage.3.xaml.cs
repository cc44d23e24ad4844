/*
 * Code-behind for a settings screen that hands its behaviour to a SettingViewModel. The
 * constructor makes the view model the binding context and gives each setting row a single-tap
 * recognizer that runs the matching view model command. It also registers the page's closing
 * handler with AppShell. Line separators are redrawn each time the page appears and whenever
 * ThemeService broadcasts "ThemeChanged", so they follow the current theme.
 */
using Newtonsoft.Json;
using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.ViewModels;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Each page instance starts with its own pending completion source, which callers can
        /// replace through the setter.
        /// </summary>
        public TaskCompletionSource<object> PopupTask { get; set; } = new TaskCompletionSource<object>();

        private string _appversion = string.Empty;

        public SettingsPage(SettingViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;

            // The page itself is the subscriber, so this callback runs for every ThemeChanged
            // message a ThemeService sends while the subscription stands.
            Xamarin.Forms.MessagingCenter.Subscribe<Services.ThemeService>(this, "ThemeChanged", (sender) =>
            {
                SetLineSeparators();
            });

            // The three personal-info rows share one command, and the CommandParameter of 1, 2 or
            // 3 tells it which row was tapped.
            PersonalInfoGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.PersonalInfoCommand, NumberOfTapsRequired = 1, CommandParameter = 1 });
            PhoneGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.PersonalInfoCommand, NumberOfTapsRequired = 1, CommandParameter = 2 });
            EmailGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.PersonalInfoCommand, NumberOfTapsRequired = 1, CommandParameter = 3 });

            DarkModeGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.BrightnessCommand, NumberOfTapsRequired = 1 });

            OtherInfoGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.OtherCommand, NumberOfTapsRequired = 1 });
            LegalNoticeGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.LegalNoticeCommand, NumberOfTapsRequired = 1 });
            ContactUsGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.ContactUsCommand, NumberOfTapsRequired = 1 });
            VersionGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.VersionCommand, NumberOfTapsRequired = 1 });

            FeedbackInfoGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.FeedbackTitleCommand, NumberOfTapsRequired = 1 });
            FeedbackGrid.GestureRecognizers.Add(new TapGestureRecognizer { Command = viewModel.FeedbackCommand, NumberOfTapsRequired = 1 });

            /* App Version */
            _appversion = string.Format(Util.Utility.I.Language("VERSION"));

            // This assignment replaces whatever closing handler AppShell held before, so the page
            // that set it most recently is the one AppShell calls.
            AppShell.PageClosing = OnPageClosing;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            SetLineSeparators();
        }
    }
}
