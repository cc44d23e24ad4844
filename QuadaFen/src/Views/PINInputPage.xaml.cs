/*
 * Shows a modal popup that asks for a four-digit PIN and reports through an awaitable result
 * whether the user got past it. Display pushes the page and waits on a completion source that
 * OnDisappearing fills with popupResult, which PopAndReturn sets just before removing the page. On
 * appearing, the page asks PINService whether a PIN is stored and shows either the verify labels
 * or the set-up labels. Each digit button appends to PIN and SetFocus redraws the dots and frames.
 * The fourth digit triggers VerifyPin, which either checks the entry against the stored PIN or
 * validates it and stores it as the new one.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PINInputPage : PopupPage {
        /// <summary>
        /// Failed verification attempts in this popup instance; the fifth one closes the popup with
        /// false.
        /// </summary>
        private int WrongCounter = 0;
        /// <summary>
        /// Digits entered so far, from zero to four characters; SetFocus uses its length as the
        /// position to draw.
        /// </summary>
        private string PIN = "";
        /// <summary>
        /// Value handed to awaiting callers when the page disappears; it stays false unless
        /// PopAndReturn(true) ran.
        /// </summary>
        private bool popupResult;

        /// <summary>
        /// Completed in OnDisappearing, so the task that Display awaits finishes only after the
        /// popup has left the screen.
        /// </summary>
        private TaskCompletionSource<bool> _taskCompletionSource =
            new TaskCompletionSource<bool>();
        Task<bool> PopupClosedTask => _taskCompletionSource.Task;

        private PINInputPage() {
            Logger.o.Info("PINInputPage constructor");
            InitializeComponent();
            // Starts with no digits: frame 0 is highlighted and the first dots are hidden.
            SetFocus(0);
            Utility.InitializeCultureInfo();
            Preferences.Remove("H5Login");
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();

            // Runs whenever the page leaves, including removal by PopAndReturn, so the caller of
            // Display gets an answer.
            _taskCompletionSource.SetResult(popupResult);
        }

        public static bool IsPINInputPageDisplayed() {
            Logger.o.Info("Check if PINPage is the current page");
            if (PopupNavigation.Instance.PopupStack
                .Count == 0) {
                return false;
            }
            foreach (var popup in PopupNavigation.Instance.PopupStack) {
                // Compares the exact type, so a subclass of this page would not count.
                if (popup.GetType() == typeof(PINInputPage)) {
                    return true;
                }
            }
            return false;
        }

        public static async Task<bool> Display() {
            var popup = new PINInputPage();
            popup.popupResult = false;
            await PopupNavigation.Instance.PushAsync(popup,true);

            // True when the stored PIN matched or a new PIN was saved; false after Forget PIN or
            // five wrong tries.
            return await popup.PopupClosedTask;
        }

        private async void PopAndReturn(bool result) {
            // Set before removal because removal triggers OnDisappearing, which reads this field.
            popupResult = result;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }

        /// <summary>
        /// position is the count of digits already entered: dots before it are shown, its frame
        /// gets SecondaryColor and neighbouring frames are reset. Each case touches only its
        /// neighbours, so calling it with 3, 2, 1, 0 in turn, as VerifyPin does, hides all four
        /// dots and resets every frame, leaving frame 0 highlighted.
        /// </summary>
        private void SetFocus(int position) {
            switch (position) {
                case 0:
                    (Placeholder0 as Ellipse).IsVisible = false;
                    (Placeholder0 as Ellipse).IsVisible = false;
                    Frame0.BorderColor = (Color)Application.Current.Resources["SecondaryColor"];
                    (Placeholder1 as Ellipse).IsVisible = false;
                    Frame1.BorderColor = (Color)Application.Current.Resources["FrameBoderColor"];
                    break;
                case 1:
                    (Placeholder0 as Ellipse).IsVisible = true;
                    Frame1.BorderColor = (Color)Application.Current.Resources["SecondaryColor"];
                    (Placeholder1 as Ellipse).IsVisible = false;
                    Frame0.BorderColor = (Color)Application.Current.Resources["FrameBoderColor"];
                    Frame2.BorderColor = (Color)Application.Current.Resources["FrameBoderColor"];
                    break;
                case 2:
                    (Placeholder1 as Ellipse).IsVisible = true;
                    Frame2.BorderColor = (Color)Application.Current.Resources["SecondaryColor"];
                    (Placeholder2 as Ellipse).IsVisible = false;
                    Frame1.BorderColor = (Color)Application.Current.Resources["FrameBoderColor"];
                    Frame3.BorderColor = (Color)Application.Current.Resources["FrameBoderColor"];
                    break;
                case 3:
                    (Placeholder2 as Ellipse).IsVisible = true;
                    Frame3.BorderColor = (Color)Application.Current.Resources["SecondaryColor"];
                    (Placeholder3 as Ellipse).IsVisible = false;
                    Frame2.BorderColor = (Color)Application.Current.Resources["FrameBoderColor"];
                    break;
                // Four or more digits have no redraw here; ButtonNumber_Clicked shows the last dot
                // itself.
                default:
                break;
            }
        }

        protected override async void OnAppearing() {
            Logger.o.Info("PINInputPage OnAppearing");
            base.OnAppearing();
            // A stored PIN means verify mode, with the Forget PIN link; otherwise the set-up title
            // and tips are shown.
            if (await PINService.HasPIN()) {
                IsVerifyPinLabel.IsVisible = true;
                ForgetPinLabel.IsVisible = true;
                IsSetPinLabel.IsVisible = false;
                IsSetPinTips.IsVisible = false;
            } else {
                IsVerifyPinLabel.IsVisible = false;
                ForgetPinLabel.IsVisible = false;
                IsSetPinLabel.IsVisible = true;
                IsSetPinTips.IsVisible = true;
            }
        }

        private void ReloadImages() {
            var temp = PinDelete.ImageSource;
            PinDelete.ImageSource = "global_cloud";
            PinDelete.ImageSource = temp;
        }

        protected override bool OnBackButtonPressed() {
            Logger.o.Info("PINInputPage OnBackButtonPressed");
            ButtonBack_Clicked(this, EventArgs.Empty);
            // Returning true keeps the hardware back button from closing the popup; it deletes the
            // last digit instead.
            return true;
        }

        private async void VerifyPin() {
            Logger.o.Info("PINInputPage VerifyPin");
            string authPIN = await PINService.GetPIN();
            // A missing or empty stored PIN puts the page in set-up mode, where the entered value
            // becomes the new PIN.
            if (!string.IsNullOrEmpty(authPIN)) {
                if (authPIN.Equals(PIN)) {
                    PopAndReturn(true);
                } else {
                    try {
                        // Vibration can throw where it is unsupported; the exception is swallowed
                        // so verification goes on.
                        Vibration.Vibrate();
                    } catch (Exception) {
                    }
                    WrongCounter++;
                    // The fifth mismatch closes the popup with false, skipping the alert and the
                    // reset.
                    if (WrongCounter == 5) {
                        PopAndReturn(false);
                    }else {
                        await PopupAlert.Display(AppResources.Error, AppResources.WrongPin, AppResources.Confirm, false);
                        // Clears the four dots, as traced at SetFocus, before PIN is emptied for
                        // the next try.
                        for (int i = 3; i >= 0; i--) {
                            SetFocus(i);
                        }
                        PIN = "";
                    }
                }
            } else {
                /*11,2233,1234,4321 duplicated and continous*/
                if (Regex.IsMatch(PIN, @"([0-9])\1{1}") || Regex.IsMatch(PIN, @"(0(?=1)|1(?=2)|2(?=3)|3(?=4)|4(?=5)|5(?=6)|6(?=7)|7(?=8)|8(?=9)){3}\d") || Regex.IsMatch(PIN, @"(1(?=0)|2(?=1)|3(?=2)|4(?=3)|5(?=4)|6(?=5)|7(?=6)|8(?=7)|9(?=8)){3}\d")) {
                    // Reached when the new PIN has two equal adjacent digits (1553 fails, 1523
                    // passes) or is a run of four ascending or descending digits such as 3456 or
                    // 6543. Because PIN has exactly four digits, each chained pattern spans the
                    // whole value.
                    try {
                        Vibration.Vibrate();
                    } catch (Exception) {
                    }
                    await PopupAlert.Display(AppResources.Error, AppResources.RequirementPin, AppResources.Confirm, false);
                    for (int i = 3; i >= 0; i--) {
                        SetFocus(i);
                    }
                    PIN = "";
                    return;
                }
                // Only a PIN that passes all three checks is stored and accepted.
                await PINService.SetPIN(PIN);
                PopAndReturn(true);
            }
        }

        private bool HasDuplicated(string PIN) {
            if (!string.IsNullOrEmpty(PIN) && PIN.Length > 1) {
                char[] PINArray = PIN.ToCharArray();
                for (int i = 0; i < PINArray.Length; i++) {
                    char c = PINArray[i];
                    if (i != PINArray.Length - 1 && c == PINArray[i + 1]) {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        private bool IsContinuous(string PIN) {
            if (!string.IsNullOrEmpty(PIN) && PIN.Length > 1) {
                char[] PINArray = PIN.ToCharArray();
                int diff = PINArray[0] - PINArray[1];
                if (diff == 1 || diff == -1) {
                    for (int i = 1; i < PINArray.Length; i++) {
                        if (i != PINArray.Length - 1 && (PINArray[i] - PINArray[i + 1]) != diff) {
                            return false;
                        }
                    }
                } else {
                    return false; // 不连续
                }
                return true; // 连续
            }
            return false;
        }

        #region Event Handlers

        private void ForgetPin_Tapped(object sender, EventArgs e) {
            Logger.o.Info("PINInputPage ForgetPin_Tapped");
            PopAndReturn(false);
        }

        private void ButtonNumber_Clicked(object sender, EventArgs e) {
            try {
                HapticFeedback.Perform(HapticFeedbackType.Click);
            } catch (Exception) {
            }
            // Appends the pressed button's Text, so each keypad button's Text serves as its digit.
            PIN += ((Button)sender).Text;
            if (PIN.Length < 4) {
                // After the second digit, PIN.Length is 2, so dots 0 and 1 are visible and frame 2
                // is highlighted.
                SetFocus(PIN.Length);
            } else if (PIN.Length == 4) {
                (Placeholder3 as Ellipse).IsVisible = true;
                // SetFocus has no case for 4, so the last dot is shown directly; VerifyPin then
                // runs as async void and is not awaited.
                VerifyPin();
            }
        }

        private void ButtonBack_Clicked(object sender, EventArgs e) {
            try {
                HapticFeedback.Perform(HapticFeedbackType.Click);
            } catch (Exception) {
            }
            // An empty PIN is left alone, which also makes the hardware back button do nothing
            // there.
            if (PIN.Length == 0) return;
            PIN = PIN.Substring(0, PIN.Length - 1);
            // For example, "123" becomes "12", and SetFocus(2) hides dot 2 and moves the highlight
            // back to frame 2.
            SetFocus(PIN.Length);
        }
        #endregion
    }
}
