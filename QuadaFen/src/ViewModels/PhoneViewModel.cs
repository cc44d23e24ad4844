/*
 * Drives a change-of-mobile-number form: the user requests a verification code for Phone, waits
 * out a countdown, then commits Phone and Code together. CodeCommand and CommitCommand are gated
 * by ValidatePhone and ValidateCommit, and both are re-checked on every property change. A
 * successful code request calls Count, which creates a CountDown and, through LoadAsync, starts it
 * and hooks the tick and completion handlers. Ticks show the remaining seconds in Remain and clear
 * IsEnabled. Completion restores Remain, unhooks the handlers and allows a new request. The
 * isSubmitted flag and the Remain text both block a second request while one is pending.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using QuadaFen.Api;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using Xamarin.Forms;
using Cmd = Xamarin.Forms.Command;

namespace QuadaFen.ViewModels
{
    public class PhoneViewModel : BaseViewModel
    {

        /// <summary>
        /// Matches exactly eleven digits: a 1, then a digit from 3 to 9, then nine more digits. For
        /// example 13912345678 passes and 12912345678 fails.
        /// </summary>
        private readonly Regex phoneRegex = new Regex(@"^1[3456789]\d{9}$");
        /// <summary>
        /// Not anchored, so any Code that contains six consecutive digits passes, e.g. 123456 or
        /// a1234567.
        /// </summary>
        private readonly Regex codeRegex = new Regex(@"[0-9]{6,6}");

        private string phone = "";
        public string Phone
        {
            get => phone;
            set => SetProperty(ref phone, value);
        }

        private string code = "";
        public string Code
        {
            get => code;
            set => SetProperty(ref code, value);
        }

        /// <summary>
        /// Starts as the request-code prompt text. ValidatePhone compares against this exact text,
        /// so while Remain shows a countdown such as 42s the code button stays disabled.
        /// </summary>
        private string remain = Resources.AppResources.GetVerificationCode;
        public string Remain
        {
            get => remain;
            set => SetProperty(ref remain, value);
        }

        private bool isEnabled = true;
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        private bool isSubmitted;

        private DateTime? lastTapTime = null;

        private CountDown countDown;

        /// <summary>
        /// Each call replaces countDown with a fresh instance before LoadAsync starts it and hooks
        /// the handlers. LoadAsync and UnloadAsync both dereference countDown, so this must have
        /// run first.
        /// </summary>
        public void Count()
        {
            countDown = new CountDown();
            this.LoadAsync();
        }

        public PhoneViewModel()
        {
            Logger.o.Info("PhoneViewModel()");

            isSubmitted = false;

            // Both handlers fire on any property change. Typing in Phone or Code, or the countdown
            // updating Remain, refreshes the enabled state of both buttons.
            CodeCommand = new Cmd(CodeCommandFunction, ValidatePhone);
            this.PropertyChanged += (_, __) => { CodeCommand.ChangeCanExecute(); };

            CommitCommand = new Cmd(CommitCommandFunction, ValidateCommit);
            this.PropertyChanged += (_, __) => { CommitCommand.ChangeCanExecute(); };
        }

        public Cmd CodeCommand { get; }
        public Cmd CommitCommand { get; }

        public bool ValidatePhone()
        {
            return phoneRegex.IsMatch(Phone) && Remain.Equals(Resources.AppResources.GetVerificationCode);
        }

        public bool ValidateCommit()
        {
            return phoneRegex.IsMatch(Phone) && codeRegex.IsMatch(Code);
        }

        private async void CodeCommandFunction()
        {
            Logger.o.Info("PhoneViewModel.CodeCommandFunction");

            // isSubmitted blocks a second code request until the countdown completes or a commit
            // succeeds; a failed send clears it so the request can be retried.
            if (!isSubmitted)
            {
                isSubmitted = true;
                if (await ApiHelper.GetVerifyCode(Phone))
                {
                    await PopupAlert.Display("", Resources.AppResources.SendCode, Resources.AppResources.Return);

                    Count();
                }
                else
                {
                    isSubmitted = false;
                    await PopupAlert.Display(Resources.AppResources.Warning, Resources.AppResources.CodeSendFailed,
                        Resources.AppResources.Return);
                }
            }
        }

        private async void CommitCommandFunction()
        {
            // Ignores taps within 500 ms of the last accepted one: a tap at t is accepted, t+300
            // ms is dropped and t+600 ms runs. lastTapTime only moves when a tap gets through.
            if (lastTapTime.HasValue)
            {
                if (lastTapTime.Value.AddMilliseconds(500) > DateTime.Now)
                {
                    return;
                }
            }

            lastTapTime = DateTime.Now;
            Logger.o.Info("PhoneViewModel.CommitCommandFunction");

            if (await ApiHelper.ChangeUserMobile(Code, Phone))
            {
                await PopupAlert.Display(Resources.AppResources.ChangedOk, Resources.AppResources.ChangedPhoneSuccess,
                    Resources.AppResources.Close);

                // On success the form is emptied and permissions are refreshed.
                // OnCountdownCompleted then resets the countdown state so a new code can be
                // requested at once.
                Phone = string.Empty;
                Code = string.Empty;
                await AuthService.UpdatePermissionsAsync();
                OnCountdownCompleted();
            }
            else
            {
                // On failure only the code is cleared, keeping Phone for a retry.
                Code = string.Empty;
            }
        }

        public override Task LoadAsync()
        {
            Logger.o.Info("PhoneViewModel.LoadAsync");

            // Starts the timer and subscribes the two handlers that UnloadAsync later removes;
            // OnCountdownCompleted calls UnloadAsync when the countdown ends.
            countDown.Start();
            countDown.Ticked += OnCountdownTicked;
            countDown.Completed += OnCountdownCompleted;
            return base.LoadAsync();
        }

        public override Task UnloadAsync()
        {
            countDown.Ticked -= OnCountdownTicked;
            countDown.Completed -= OnCountdownCompleted;
            return base.UnloadAsync();
        }

        private void OnCountdownTicked()
        {
            // Shows the remaining seconds with an s suffix, e.g. remainTime 42 gives 42s, and
            // keeps the button disabled meanwhile.
            Remain = string.Format(countDown.remainTime + "s");
            IsEnabled = false;
        }

        private void OnCountdownCompleted()
        {
            // Restoring the prompt text is what lets ValidatePhone return true again. isSubmitted
            // is cleared last so CodeCommandFunction accepts a new request.
            Remain = Resources.AppResources.GetVerificationCode;
            UnloadAsync();
            IsEnabled = true;
            isSubmitted = false;
        }

        public void OnAppearing()
        {
            IsBusy = true;
        }
    }
}
