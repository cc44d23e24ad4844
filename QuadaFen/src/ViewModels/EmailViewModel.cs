/*
 * Lets the user submit a new email address. CommitCommand can run only when Email matches the
 * pattern and differs from OriginalEmail, and any property change re-evaluates that check. A
 * submit calls ApiHelper.ChangeUserEmail and shows a success or failure alert.
 */
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using System.Net.NetworkInformation;
using QuadaFen.Api;
using QuadaFen.Views;
using QuadaFen.Resources;

namespace QuadaFen.ViewModels {
    public class EmailViewModel : BaseViewModel {
        public string Email {
            get => email;
            set {
                SetProperty(ref email, value);
            }
        }
        private bool isSubmitted;

        private string originalEmail;
        public string OriginalEmail { get => originalEmail; set => SetProperty(ref originalEmail, value); }
        public Command CommitCommand { get; }

        public bool ValidateCommit() {
            // This toast is a side effect of the can-execute check, so it appears each time the
            // check runs while the entry equals a non-empty original.
            if (OriginalEmail.Equals(Email) && !string.IsNullOrEmpty(OriginalEmail)) {
                _ = PopupToast.Display(AppResources.EmailSendSameEmailFail);
            }
            return emailRegex.IsMatch(Email) && !OriginalEmail.Equals(Email);
        }

        private async void CommitCommandFunction() {
            Util.Logger.o.Info("EmailViewModel.CommitCommandFunction");
            // A second commit is refused while one runs or after one succeeded; a failed attempt
            // clears isSubmitted so it can be retried.
            if(!isSubmitted) {
                isSubmitted = true;
                if (await ApiHelper.ChangeUserEmail(Email, "en")) {
                    await PopupAlert.Display(AppResources.Submittedsuccessfully, AppResources.CheckNewEmail, AppResources.Close, true);
                    // Clearing the entry fails the pattern, so the command disables itself after a
                    // success.
                    Email = "";
                } else {
                    isSubmitted = false;
                    await PopupAlert.Display(AppResources.Warning, AppResources.EmailSendFail, AppResources.Return, true);
                }
            }            
        }

        private readonly Regex emailRegex = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");
        private string email = "";
        public EmailViewModel(string email) {
            Util.Logger.o.Info("EmailViewModel()");
            isSubmitted = false;
            // Null becomes empty, so ValidateCommit can call Equals on OriginalEmail without
            // throwing.
            OriginalEmail = email is null ? string.Empty : email;
            CommitCommand = new Command(CommitCommandFunction, ValidateCommit);
            PropertyChanged += (_, __) => { CommitCommand.ChangeCanExecute(); }; // Can only commit when the email has changed.
        }

        public void OnAppearing() {
            IsBusy = true;
        }
    }
}
