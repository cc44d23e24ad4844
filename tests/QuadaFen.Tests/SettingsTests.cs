/*
 * Tests the settings page and the pages it opens: profile data with a masked mobile number, the
 * update notice, changing mobile and email with server checks, dark mode, legal notice, contact,
 * about with the debug menu, and feedback. OpenSettings prepares the server's app version, signs
 * in and opens settings. User reads a stored field of D000_demouser, and Alert waits for an alert
 * popup with given text. Most tests change state on the phone and then read the server store under
 * its Lock to see what was committed.
 */
using System;
using System.IO;
using System.Linq;
using QuadaFen.Services;
using QuadaFen.Themes;
using QuadaFen.Views;
using Xamarin.Forms;
using Xunit;

namespace QuadaFen.Tests
{
    public class SettingsTests
    {
        static void OpenSettings(AppSession s, string serverAppVersion = "1.0.0.0")
        {
            s.Server.Store.Db["settings"]["appVersions"]["DealerAndroid"] = serverAppVersion;
            s.SignIn();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
            s.Phone.Tap("Settings");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is SettingsPage), s.Phone.Show());
        }

        /// <summary>
        /// Reads the field under the store's Lock and casts it to string, so a missing field yields
        /// null.
        /// </summary>
        static string User(AppSession s, string field)
        {
            lock (s.Server.Store.Lock)
            {
                return (string)s.Server.Store.User("D000_demouser")[field];
            }
        }

        /// <summary>
        /// Waits for a PopupAlert whose screen text contains the given text, passing 5000 as
        /// WaitFor's limit.
        /// </summary>
        static bool Alert(AppSession s, string text) => s.Phone.WaitFor(p => p.TopPopup is PopupAlert && p.Show().Contains(text), 5000);

        [Fact]
        public void ProfileShowsTheUserAndFollowsTheServerOnReturn()
        {
            using var s = new AppSession();
            // With feedback disabled on the server, the settings page leaves out FeedbackGrid,
            // which the assertion below checks.
            s.Server.Store.Db["settings"]["feedbackEnabled"] = false;
            OpenSettings(s);
            // The stored mobile 13800138000 shows as "138****8000": the first three and last four
            // digits are kept and the middle four masked.
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("label \"138****8000\"")), s.Phone.Show());
            var screen = s.Phone.Show();
            Assert.Contains("label \"Demo User\"", screen);
            Assert.Contains("label \"East Dealer Co., Ltd.\"", screen);
            Assert.Contains("label \"d000_demouser@mail.example\"", screen);
            Assert.Contains("label \"Follow system setting\"", screen);
            Assert.DoesNotContain("FeedbackGrid", screen);

            // The server's record is changed behind the app's back. Leaving settings and coming
            // back makes the page fetch it again, so "13711112222" shows as "137****2222".
            lock (s.Server.Store.Lock)
            {
                var me = s.Server.Store.User("D000_demouser");
                me["nameEN"] = "Dora User";
                me["mobile"] = "13711112222";
            }
            s.Phone.Tap("Homepage");
            s.Phone.Tap("Settings");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("label \"137****2222\"")), s.Phone.Show());
            Assert.Contains("label \"Dora User\"", s.Phone.Show());

            // A pull on refresh1 also refetches the profile, without leaving the page.
            lock (s.Server.Store.Lock)
            {
                s.Server.Store.User("D000_demouser")["nameEN"] = "Dana User";
            }
            s.Phone.Refresh("refresh1");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("label \"Dana User\"")), s.Phone.Show());
        }

        [Fact]
        public void DueUpdateLocksTheContactRowsAndOffersTheUpdate()
        {
            using var s = new AppSession();
            OpenSettings(s, "9.0.0.0");
            // When an update is due the contact rows are hidden, and tapping the notice sends
            // exactly one download request for the apk.
            Assert.DoesNotContain("PhoneGrid", s.Phone.Show());
            s.Phone.Tap("A new version is available. Tap to update.");
            Assert.EndsWith("/downloads/app.apk", Assert.Single(s.Phone.Updates.Requests));
        }

        [Fact]
        public void ChangeMobileSendsACodeAndCommitsTheNewNumber()
        {
            using var s = new AppSession();
            OpenSettings(s);
            s.Phone.Tap("PhoneGrid");
            Assert.IsType<PhonePage>(s.Phone.CurrentPage);
            s.Phone.Type("Enter a new phone number", "13912345678");
            s.Phone.Tap("Get verification code");
            Assert.True(Alert(s, "The verification code has been sent."), s.Phone.Show());
            s.Phone.Tap("Return");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("(Enter a new phone number) (disabled)")), s.Phone.Show());

            string code;
            lock (s.Server.Store.Lock)
            {
                // The server keys pending codes by "login|number", so the test reads the code it
                // issued for this user and number.
                code = s.Server.Store.VerifyCodes["D000_demouser|13912345678"].Code;
            }
            s.Phone.Type("Enter the verification code", code);
            s.Phone.Tap("CommitButton");
            Assert.True(Alert(s, "Your phone number has been changed."), s.Phone.Show());
            Assert.Equal("13912345678", User(s, "mobile"));
            s.Phone.Tap("Close");
            s.Phone.Back();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is SettingsPage && p.Show().Contains("label \"139****5678\"")), s.Phone.Show());
        }

        [Fact]
        public void ChangeMobileRefusesABadNumberAndAWrongCode()
        {
            using var s = new AppSession();
            OpenSettings(s);
            s.Phone.Tap("PhoneGrid");
            // A number starting "129" keeps "Get verification code" disabled, while "139…" is
            // accepted. Type finds the entry by its current text, here the rejected number.
            s.Phone.Type("Enter a new phone number", "12912345678");
            Assert.Contains("button \"Get verification code\" (disabled)", s.Phone.Show());

            s.Phone.Type("12912345678", "13912345678");
            s.Phone.Tap("Get verification code");
            s.Phone.Tap("Return");
            // "abc12" keeps Commit disabled. "000000" is accepted by the form but refused by the
            // server: the code entry is cleared, no popup remains, and the stored mobile stays
            // 13800138000.
            s.Phone.Type("Enter the verification code", "abc12");
            Assert.Contains("button CommitButton \"Commit\" (disabled)", s.Phone.Show());
            s.Phone.Type("abc12", "000000");
            s.Phone.Tap("CommitButton");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("= \"\" (Enter the verification code)")), s.Phone.Show());
            Assert.Null(s.Phone.TopPopup);
            Assert.Equal("13800138000", User(s, "mobile"));
        }

        [Fact]
        public void ChangeEmailRefusesTheSameAddressAndSendsANewOne()
        {
            using var s = new AppSession();
            OpenSettings(s);
            s.Phone.Tap("EmailGrid");
            s.Phone.Type("EmailEntry", "d000_demouser@mail.example");
            // The same address only raises a toast, found in the log. The test waits for the toast
            // to close and checks that Commit stays disabled, and the same holds for a text that
            // is not an address.
            Assert.True(s.Phone.WaitFor(p => p.Log.ToArray().Contains("popup: PopupToast The new email address is the same as the current one.")), s.Phone.Show());
            Assert.True(s.Phone.WaitFor(p => p.TopPopup == null));
            Assert.Contains("button CommitButton \"Commit\" (disabled)", s.Phone.Show());
            s.Phone.Type("EmailEntry", "not-an-address");
            Assert.Contains("button CommitButton \"Commit\" (disabled)", s.Phone.Show());

            s.Phone.Type("EmailEntry", "demo.new@mail.example");
            s.Phone.Tap("CommitButton");
            Assert.True(Alert(s, "A verification email has been sent."), s.Phone.Show());
            // The stored email already holds the new address once Commit succeeds.
            Assert.Equal("demo.new@mail.example", User(s, "email"));
        }

        [Fact]
        public void DarkModeSwapsTheThemeAndFollowsTheSystemAgain()
        {
            using var s = new AppSession();
            OpenSettings(s);
            // Turning the follow-system switch off and choosing dark mode must replace the single
            // merged resource dictionary with DarkTheme. It must also set UserAppTheme,
            // ThemeService's mode, and the "ThemeMode" preference, which is stored as the enum's
            // int.
            s.Phone.Tap("DarkModeGrid");
            s.Phone.Tap("switch");
            s.Phone.Tap("Dark mode");
            Assert.True(s.Phone.Invoke(() => Application.Current.Resources.MergedDictionaries.Single() is DarkTheme));
            Assert.Equal(OSAppTheme.Dark, s.Phone.Invoke(() => Application.Current.UserAppTheme));
            Assert.Equal(ThemeService.Mode.DarkMode, s.Phone.Theme.AppTheme);
            Assert.Equal((int)ThemeService.Mode.DarkMode, Xamarin.Essentials.Preferences.Get("ThemeMode", 0));
            s.Phone.Back();
            // Back on settings, the row shows its title line and, indented by two spaces on the
            // next line, the current choice.
            Assert.Contains("label \"Dark mode\"" + Environment.NewLine + "  label \"Dark mode\"", s.Phone.Show());

            // Tapping the switch again goes back to following the system: the merged dictionary
            // becomes LightTheme and the mode System.
            s.Phone.Tap("DarkModeGrid");
            s.Phone.Tap("switch");
            Assert.True(s.Phone.Invoke(() => Application.Current.Resources.MergedDictionaries.Single() is LightTheme));
            Assert.Equal(ThemeService.Mode.System, s.Phone.Theme.AppTheme);
            s.Phone.Back();
            Assert.Contains("label \"Dark mode\"" + Environment.NewLine + "  label \"Follow system setting\"", s.Phone.Show());
        }

        [Fact]
        public void PrivacyNoticeShowsTheLocalDocument()
        {
            using var s = new AppSession();
            OpenSettings(s);
            s.Phone.Tap("LegalNoticeGrid");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is LegalNoticePage && p.Show().Contains("page http://127.0.0.1")), s.Phone.Show());
            Assert.Equal("Privacy notice", s.Phone.CurrentPage.Title);
            Assert.Contains("/local/privacy-notice.html \"Privacy Notice\"", s.Phone.Show());
            s.Phone.Back();
            Assert.IsType<SettingsPage>(s.Phone.CurrentPage);
        }

        [Fact]
        public void ContactUsWritesToSupport()
        {
            using var s = new AppSession();
            OpenSettings(s);
            s.Phone.Tap("ContactUsGrid");
            s.Phone.Tap("EmailGrid");
            // Writing to support shows up as a device email request addressed to the support
            // mailbox.
            Assert.Contains(s.Phone.DeviceRequests, r => r.StartsWith("email: to=support@contact.example;"));
        }

        [Fact]
        public void AboutShowsTheVersionAndSixLogoTapsOpenTheDebugMenu()
        {
            using var s = new AppSession();
            OpenSettings(s);
            s.Phone.Tap("VersionGrid");
            Assert.Contains("label label_version \"3.0.0\"", s.Phone.Show());
            s.Phone.Tap("Learn more");
            Assert.Contains("launcher: " + Ui.R("LearnmoreUrl"), s.Phone.DeviceRequests);
            // Five logo taps open no dialog, the sixth enables the debug menu, and the seventh
            // opens it. "Share Logs" must yield exactly one share request, and the path after its
            // prefix must exist as a file.
            for (int i = 0; i < 5; i++)
            {
                s.Phone.Tap("global_semlogo");
            }
            Assert.Null(s.Phone.OpenDialog);
            s.Phone.Tap("global_semlogo");
            Assert.Contains("Debug Menu is enabled", s.Phone.Show());
            s.Phone.Tap("global_semlogo");
            Assert.NotNull(s.Phone.OpenDialog);
            s.Phone.Tap("Share Logs");
            var share = Assert.Single(s.Phone.DeviceRequests, r => r.StartsWith("share: Log; "));
            Assert.True(File.Exists(share.Substring("share: Log; ".Length)));
        }

        [Fact]
        public void FeedbackOpensTheFormOfTheModuleAndSendsIt()
        {
            using var s = new AppSession();
            OpenSettings(s);
            s.Phone.Tap("FeedbackGrid");
            s.Phone.Tap("Service manual");
            // The feedback form's URL carries the module's functionCode. After sending, the server
            // holds exactly one entry with that code and the typed text.
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is FeedbackDetailPage && p.Show().Contains("/h5/feedback.html?functionCode=MenuServiceManual")), s.Phone.Show());
            s.Phone.Type("content", "The manual lacks a chapter.");
            s.Phone.Tap("send");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("Thank you")), s.Phone.Show());
            lock (s.Server.Store.Lock)
            {
                var sent = Assert.Single(s.Server.Store.Feedback);
                Assert.Equal("MenuServiceManual", (string)sent["functionCode"]);
                Assert.Equal("The manual lacks a chapter.", (string)sent["content"]);
            }

            // The number of pages above the feedback list is not fixed, so Back repeats until
            // FeedbackPage is current. Another module then opens a sub-page instead of the form.
            while (!(s.Phone.CurrentPage is FeedbackPage))
            {
                s.Phone.Back();
            }
            s.Phone.Tap("After-sales service");
            Assert.IsType<FeedbackSubPage>(s.Phone.CurrentPage);
        }
    }
}
