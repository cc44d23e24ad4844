/*
 * Exercises sign-in, PIN setup and checking, the first-login forms, the privacy notice and
 * sign-out, driving a fresh AppSession phone and reading results from the server store. The
 * helpers follow the app's order of steps. OpenLoginPage ticks the three consent boxes before the
 * sign-in form appears, SignInOnWeb fills that form, and EnterPin taps digits on the PIN popup.
 * Restart replaces the phone, so an account that is already signed in must unlock with its PIN.
 * AlertText reads the top alert's message, and User and SentCode copy data out of the store under
 * its lock.
 */
using System.Linq;
using System.Text.Json.Nodes;
using QuadaFen.Consts;
using QuadaFen.Stubs;
using QuadaFen.Views;
using Xamarin.Forms;
using Xunit;

namespace QuadaFen.Tests
{
    public class LoginTests
    {
        /// <summary>Consent, then the sign-in page (no PIN yet).</summary>
        static void OpenLoginPage(AppSession s)
        {
            // All three consent boxes are ticked before LoginButton, and the call then blocks
            // until the sign-in form is up.
            s.Phone.Tap("TermsCheckbox");
            s.Phone.Tap("ShareThirdPartyCheckbox");
            s.Phone.Tap("ShareOverseasCheckbox");
            s.Phone.Tap("LoginButton");
            WaitForLoginForm(s);
        }

        /// <summary>
        /// Requiring the cwsUID text as well as LoginPage waits for the form's content, not just
        /// for the page.
        /// </summary>
        static void WaitForLoginForm(AppSession s) =>
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is LoginPage && p.Show().Contains("cwsUID")), s.Phone.Show());

        /// <summary>
        /// The password defaults to AppSession.Password, and passing another value exercises the
        /// wrong-password path. Tapping signin only submits the form; callers wait for the outcome
        /// themselves.
        /// </summary>
        static void SignInOnWeb(AppSession s, string login, string password = AppSession.Password)
        {
            s.Phone.Type("cwsUID", login);
            s.Phone.Type("password", password);
            s.Phone.Tap("signin");
        }

        static void EnterPin(AppSession s, string pin)
        {
            foreach (var digit in pin)
            {
                s.Phone.Tap(digit.ToString());
            }
            // Settle runs once after all digits, before the caller inspects the outcome.
            s.Phone.Settle();
        }

        /// <summary>
        /// Returns null unless the top popup is a PopupAlert. The label is read through
        /// Phone.Invoke rather than directly from the test thread.
        /// </summary>
        static string AlertText(AppSession s) => s.Phone.TopPopup is PopupAlert alert ? s.Phone.Invoke(() => ((Label)alert.FindByName("MessageLabel")).Text) : null;

        /// <summary>
        /// Disposing the phone and starting it again is a cold start against the same server store.
        /// The wait for PINInputPage means callers need an account already signed in.
        /// </summary>
        static void Restart(AppSession s)
        {
            s.Phone.Dispose();
            s.StartPhone();
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
        }

        static JsonObject User(AppSession s, string login)
        {
            // Cloning inside the lock gives the caller a snapshot it can read after the lock is
            // released.
            lock (s.Server.Store.Lock)
            {
                return (JsonObject)s.Server.Store.User(login).DeepClone();
            }
        }

        static string SentCode(AppSession s, string login, string mobile)
        {
            lock (s.Server.Store.Lock)
            {
                // Codes are keyed by login and mobile joined with "|", so the mobile must match
                // the one the code was requested for.
                return s.Server.Store.VerifyCodes[login + "|" + mobile].Code;
            }
        }

        [Fact]
        public void SignInRefusesBackAndAWrongPasswordThenSignsIn()
        {
            using var s = new AppSession();
            OpenLoginPage(s);
            // Back on the sign-in page is refused, and the page stays.
            s.Phone.Back();
            Assert.IsType<LoginPage>(s.Phone.CurrentPage);
            SignInOnWeb(s, "d1_tech", "wrong");
            // A wrong password is reported in the page itself, with no popup and no push alias
            // registered yet.
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("Wrong user name or password.")), s.Phone.Show());
            Assert.Null(s.Phone.TopPopup);
            Assert.Null(s.Phone.Push.Alias);
            SignInOnWeb(s, "d1_tech");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            EnterPin(s, AppSession.Pin);
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
            // A completed sign-in writes the language "en" to the user's record on the server.
            Assert.Equal("en", J.S(User(s, "d1_tech")["language"]));
        }

        [Fact]
        public void NewPinRefusesRepeatedAndConsecutiveDigits()
        {
            using var s = new AppSession();
            OpenLoginPage(s);
            SignInOnWeb(s, "D000_demouser");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            // Each of these PINs is refused: 1123 repeats a digit, 1234 ascends and 4321 descends.
            // Confirm closes the alert before the next try.
            foreach (var pin in new[] { "1123", "1234", "4321" })
            {
                EnterPin(s, pin);
                Assert.Equal("The PIN must not use repeated or consecutive digits.", AlertText(s));
                s.Phone.Tap("Confirm");
            }
            // The restart below accepts 1358. So after 135, PinDelete and Back, only the leading 1
            // is kept, and 358 completes the PIN.
            EnterPin(s, "135");
            s.Phone.Tap("PinDelete");
            s.Phone.Back();
            EnterPin(s, "358");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
            // The restart proves the PIN was saved, not just accepted during this run.
            Restart(s);
            EnterPin(s, "1358");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
        }

        [Fact]
        public void ColdStartAsksForThePinAndAlertsAWrongOne()
        {
            using var s = new AppSession();
            s.SignIn();
            Restart(s);
            EnterPin(s, "2468");
            Assert.Equal("Wrong PIN. Please try again.", AlertText(s));
            // A wrong PIN also asks the device to vibrate.
            Assert.Contains("vibrate", s.Phone.DeviceRequests);
            s.Phone.Tap("Confirm");
            EnterPin(s, AppSession.Pin);
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
        }

        [Fact]
        public void ResumeAfterTheTimeoutAsksForThePin()
        {
            using var s = new AppSession();
            s.SignIn();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
            // With the normal limit, a quick sleep and resume asks for no PIN.
            s.Phone.Sleep();
            s.Phone.Resume();
            Assert.Null(s.Phone.TopPopup);
            // PINExpiredSeconds is static, so the old value is restored in finally. This keeps
            // later tests from running with a zero limit even if sleep or resume throws.
            var limit = Config.PINExpiredSeconds;
            try
            {
                // A zero limit makes any time asleep exceed it, so this resume must ask for the
                // PIN.
                Config.PINExpiredSeconds = 0;
                s.Phone.Sleep();
                s.Phone.Resume();
            }
            finally
            {
                Config.PINExpiredSeconds = limit;
            }
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            EnterPin(s, AppSession.Pin);
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
        }

        [Fact]
        public void FifthWrongPinAsksToSignInAgainAndSetANewPin()
        {
            using var s = new AppSession();
            s.SignIn();
            Restart(s);
            // Each of four wrong PINs raises an alert that Confirm closes. The fifth raises none
            // and goes straight back to the sign-in form.
            for (int i = 0; i < 4; i++)
            {
                EnterPin(s, "2468");
                s.Phone.Tap("Confirm");
            }
            EnterPin(s, "2468");
            WaitForLoginForm(s);
            SignInOnWeb(s, "D000_demouser");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            // Signing in again sets a new PIN instead of unlocking the old one, and the restart
            // confirms that 2580 is now the saved PIN.
            EnterPin(s, "2580");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
            Restart(s);
            EnterPin(s, "2580");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
        }

        [Fact]
        public void ForgotPinWithAnotherAccountWarnsBeforeSwitching()
        {
            using var s = new AppSession();
            s.SignIn();
            Restart(s);
            // Forgetting the PIN returns to the sign-in form. Its version link opens VersionPage,
            // and closing that page returns to the form.
            s.Phone.Tap("ForgetPinLabel");
            WaitForLoginForm(s);
            s.Phone.Tap("version");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is VersionPage), s.Phone.Show());
            s.Phone.Tap("CloseIcon");
            WaitForLoginForm(s);
            SignInOnWeb(s, "d1_tech");
            // Signing in with an account other than the saved one raises a warning. Cancel returns
            // to the form; only Continue goes on to set a PIN for the new account.
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PopupAlert), s.Phone.Show());
            Assert.StartsWith("You signed in with a different account.", AlertText(s));
            s.Phone.Tap("Cancel");
            WaitForLoginForm(s);
            SignInOnWeb(s, "d1_tech");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PopupAlert), s.Phone.Show());
            s.Phone.Tap("Continue");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            EnterPin(s, "2580");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
            // The push alias is the login with a "P_" prefix, and it follows whichever account is
            // now on the phone.
            Assert.Equal("P_d1_tech", s.Phone.Push.Alias);
        }

        [Fact]
        public void MainDealersFirstLoginChecksTheFormThenSavesIt()
        {
            using var s = new AppSession();
            s.SignIn("d1_newuser");
            // A new main dealer lands on the first-login form after SignIn, with no popup over it.
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DomesticMainDealerFirstLoginPage && p.TopPopup == null), s.Phone.Show());
            s.Phone.Tap("Didn't receive the code?");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is VerificationCodePage), s.Phone.Show());
            s.Phone.Back();
            // Log out on the first-login form leads back to the sign-in form, and the next sign-in
            // goes through the PIN popup again.
            s.Phone.Tap("Log out");
            WaitForLoginForm(s);
            SignInOnWeb(s, "d1_newuser");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            EnterPin(s, AppSession.Pin);
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DomesticMainDealerFirstLoginPage && p.TopPopup == null), s.Phone.Show());
            // A code alone fails the required-field check while the other fields are still empty.
            s.Phone.Type("entry3", "123456");
            s.Phone.Tap("LoginOut");
            Assert.Equal("Please fill in all required fields.", AlertText(s));
            s.Phone.Tap("Return");
            s.Phone.Tap("JobTitleLabel");
            s.Phone.Tap("Repair Technician");
            s.Phone.Back();
            s.Phone.Pick("picker1", "East Service 2");
            s.Phone.Pick("ProvincePicker", "Shanghai");
            s.Phone.Pick("CityPicker", "Shanghai");
            s.Phone.Pick("CountyPicker", "Pudong");
            // This seven-digit number gets past the required-field check but fails the phone
            // format check; the eleven-digit number below is accepted.
            s.Phone.Type("entry2", "1391234");
            s.Phone.Tap("LoginOut");
            Assert.Equal("Please enter a valid phone number.", AlertText(s));
            s.Phone.Tap("Return");
            s.Phone.Type("entry2", "13912345678");
            s.Phone.Tap("VerificationCodeButton");
            Assert.Equal("The verification code has been sent.", AlertText(s));
            s.Phone.Tap("Return");
            // The code is read from the server store, so it must have been requested for this same
            // login and mobile.
            s.Phone.Type("entry3", SentCode(s, "d1_newuser", "13912345678"));
            s.Phone.Tap("LoginOut");
            Assert.Equal("Submitted", AlertText(s));
            s.Phone.Tap("Return");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
            var user = User(s, "d1_newuser");
            Assert.Equal("13912345678", J.S(user["mobile"]));
            // The saved form holds ids rather than the picked display names. Key order matters
            // because the whole JSON string is compared.
            Assert.Equal("{\"jobTitle\":\"7\",\"department\":\"102\",\"nationCode\":\"CN\",\"provinceId\":\"310000\",\"cityId\":\"310100\",\"countyId\":\"310115\",\"mobile\":\"13912345678\"}",
                user["firstLogin"].ToJsonString());
        }

        [Fact]
        public void MinorDealersFirstLoginAsksForTheLocationAndAVerifiedMobile()
        {
            using var s = new AppSession();
            s.SignIn("d2_newuser");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DomesticMinorDealerFirstLoginPage && p.TopPopup == null), s.Phone.Show());
            s.Phone.Type("entry3", "123456");
            s.Phone.Tap("Confirm");
            Assert.Equal("Please fill in all required fields.", AlertText(s));
            s.Phone.Tap("Return");
            s.Phone.Pick("ProvincePicker", "Jiangsu");
            s.Phone.Pick("CityPicker", "Suzhou");
            s.Phone.Pick("CountyPicker", "Huqiu");
            s.Phone.Type("entry2", "13612345678");
            s.Phone.Tap("VerificationCodeButton");
            Assert.Equal("The verification code has been sent.", AlertText(s));
            s.Phone.Tap("Return");
            // A wrong code leaves the form open, and the page type is checked without waiting for
            // any alert.
            s.Phone.Type("entry3", "000000");
            s.Phone.Tap("Confirm");
            Assert.IsType<DomesticMinorDealerFirstLoginPage>(s.Phone.CurrentPage);
            s.Phone.Type("entry3", SentCode(s, "d2_newuser", "13612345678"));
            s.Phone.Tap("Confirm");
            Assert.Equal("Submitted", AlertText(s));
            s.Phone.Tap("Return");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
            var user = User(s, "d2_newuser");
            Assert.Equal("13612345678", J.S(user["mobile"]));
            Assert.Equal("320505", J.S(user["firstLogin"]["countyId"]));
        }

        [Fact]
        public void PrivacyNoticeShowsOnHomeUntilAccepted()
        {
            using var s = new AppSession();
            lock (s.Server.Store.Lock)
            {
                // Clearing haveLoggedApp makes the user count as not yet having accepted the
                // privacy notice.
                s.Server.Store.User("d1_tech")["haveLoggedApp"] = false;
            }
            s.SignIn("d1_tech");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup is PopupPrivacyNotice), s.Phone.Show());
            // Cancel leaves the flag false, so returning to the home page through Settings shows
            // the notice again.
            s.Phone.Tap("Cancel");
            Assert.False(J.B(User(s, "d1_tech")["haveLoggedApp"]));
            s.Phone.Tap("Settings");
            s.Phone.Tap("Homepage");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PopupPrivacyNotice), s.Phone.Show());
            s.Phone.Tap("Agree");
            // Agree writes the flag to the server, after which returning home shows no popup.
            Assert.True(J.B(User(s, "d1_tech")["haveLoggedApp"]));
            s.Phone.Tap("Settings");
            s.Phone.Tap("Homepage");
            Assert.Null(s.Phone.TopPopup);
        }

        [Fact]
        public void SignOutRemovesTheAccountFromThePhone()
        {
            using var s = new AppSession();
            s.SignIn("d1_tech");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
            s.Phone.Tap("Settings");
            s.Phone.Tap("Sign out");
            WaitForLoginForm(s);
            // Signing out clears the push alias at once.
            Assert.Null(s.Phone.Push.Alias);
            SignInOnWeb(s, "d1_dispatcher");
            // The next account is asked to set a PIN, so sign-out also dropped the saved PIN.
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage && p.Show().Contains("Set a PIN")), s.Phone.Show());
            EnterPin(s, "2580");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage && p.TopPopup == null), s.Phone.Show());
            Assert.Equal("P_d1_dispatcher", s.Phone.Push.Alias);
        }
    }
}
