/*
 * Builds a first-login page in code, binding province, city and county pickers and the contact
 * fields to a FirstLoginViewModel that it sets as the binding context. The region grid shows first
 * and the contact grid is hidden. The verification button checks the city picker, uploads image
 * files for the view model's credit code, then swaps the two grids. The logout button either asks
 * for confirmation, saves supplementary info and then exits, or exits at once. Pressing back
 * clears any selection whose picker title is empty.
 */
using Rg.Plugins.Popup.IOC;
using Rg.Plugins.Popup.Services;
using System;
using Configuration;
using QuadaFen.ViewModels;
using QuadaFen.Common;
using QuadaFen.Constant;
using QuadaFen.Controls;
using QuadaFen.Extensions;
using QuadaFen.Helpers;
using QuadaFen.INFrastructure;
using QuadaFen.Locale;
using QuadaFen.Models;
using QuadaFen.Native;
using QuadaFen.Views.Popups;
using QuadaFen.WebAPIService;
using System.Threading.Tasks;
using NLog;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlertView = QuadaFen.Helpers.AlertView;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DomesticMinorDealerFirstLoginPage : ContentPage
    {
        public DomesticMinorDealerFirstLoginPage()
        {
            // Must run first: it creates every control and the binding context that the following
            // lines read.
            InitializeComponent();
            var vm = BindingContext as FirstLoginViewModel;
            Title = AppResources.FirstTimeLogin;

            // When a credit code is already known, the first province is preselected.
            if (!string.IsNullOrEmpty(Global.CreditCode))
            {
                ProvincePicker.SelectedIndex = 0;
            }

            ContactInfoGrid.IsVisible = false;
            // The notice is the country name placed between two resource strings.
            CountyNotice.Text = AppResources.AuthenticationCountryAttention1 + vm.UserCountryCode.Name + AppResources.AuthenticationCountryAttention2;
            if (vm != null)
            {
                VerificationCodeButton.Clicked += async (sender, e) =>
                {
                    // The check reads the city picker's Title, not its selected item; an empty
                    // title shows a notice popup and stops here.
                    if (string.IsNullOrEmpty(CityPicker.Title))
                    {
                        AlertView alertView = new AlertView(0) { Title = AppResources.Notice, Message = AppResources.MessageProvinceCity, ConfirmText = AppResources.Ok };
                        await PopupNavigation.Instance.PushAsync(alertView);
                        return;
                    }

                    InstitutionViewModel vmins = new InstitutionViewModel();
                    await vmins.UploadImageFiles(vm.CreditCode);

                    // The grids swap only after the upload has been awaited.
                    ContactInfoGrid.IsVisible = true;
                    CountryInfoGrid.IsVisible = false;
                };
            }

            LoginOut.Clicked += async (sender, e) =>
            {
                // Both values must be set for the save-then-exit path; otherwise the else branch
                // exits without saving.
                if (!string.IsNullOrEmpty(Global.CreditCode) && !string.IsNullOrEmpty(Global.AdminSessionId))
                {
                    AlertView alertView = new AlertView(0) { Title = Language.Notice, Message = Language.LeaveApplyAlert, ConfirmText = Language.Yes, CancleText = Language.No, ConfirmCommand = new Command(async () =>
                        {
                            InstitutionViewModel vmins = new InstitutionViewModel();
                            vmins.OnGet(Global.CreditCode);
                            Institution item = SQLiteHelper.GetSelectInstitutionSQLite(Global.CreditCode);
                            // The institution loaded from SQLite has its supplementary info
                            // replaced by the view model's version before EditSupinfo sends it.
                            item.SupplementRegInfoSupInfo = vm.GetInstitution(item.SupplementRegInfoSupInfo);
                            string Result = await vmins.EditSupinfo(item).ConfigureAwait(false);
                            // Only Result_OK goes on to upload and exit; any other result string
                            // is shown as a toast and the user stays on the page.
                            switch (Result)
                            {
                                case Constants.Result_OK:
                                    {
                                        await vmins.UploadImageFiles(vm.CreditCode).ConfigureAwait(false);
                                        // After ConfigureAwait(false) the code may be off the UI
                                        // thread, so clearing the session and exiting are posted
                                        // to the main thread.
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            // The services are resolved from the popup library's
                                            // IOC container.
                                            IIOCContainer ioc = PopupNavigation.Instance.IOCContainer;
                                            IDependencyContainer dependencyContainer = ioc.DependencyContainer;
                                            dependencyContainer.Resolve<ConfigService>().ClearSession();
                                            await dependencyContainer.Resolve<LoginRegService>().ExitLogin().ConfigureAwait(false);

                                        });
                                    }
                                    break;
                                default:
                                    {
                                        ToastService.SendToastMessage(Result);
                                    }
                                    break;
                            }
                        })
                    };
                    await PopupNavigation.Instance.PushAsync(alertView).ConfigureAwait(false);
                }
                else
                {
                    // Same exit sequence as the confirmed path, without saving.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        IIOCContainer ioc = PopupNavigation.Instance.IOCContainer;
                        IDependencyContainer dependencyContainer = ioc.DependencyContainer;
                        dependencyContainer.Resolve<ConfigService>().ClearSession();
                        await dependencyContainer.Resolve<LoginRegService>().ExitLogin().ConfigureAwait(false);
                    });

                }
            };
        }

        /// <summary>
        /// Grid positions in ContactInfoGrid: email in row 0 and mobile in row 1 span both columns;
        /// the code entry and send button share row 2; the label and commit button sit in rows 3
        /// and 4.
        /// </summary>
        private void InitializeComponent()
        {
            BindingContext = new FirstLoginViewModel();

            ProvincePicker = new PickerColor();
            ProvincePicker.SetBinding(Picker.ItemsSourceProperty, nameof(FirstLoginViewModel.ProvinceList));
            ProvincePicker.SetBinding(Picker.SelectedItemProperty, nameof(FirstLoginViewModel.SelectedProvince));

            CityPicker = new PickerColor();
            CityPicker.SetBinding(Picker.ItemsSourceProperty, nameof(FirstLoginViewModel.CityList));
            CityPicker.SetBinding(Picker.SelectedItemProperty, nameof(FirstLoginViewModel.SelectedCity));

            CountyNotice = new Span();
            var countyNoticeLabel = new Label { FormattedText = new FormattedString { Spans = { CountyNotice } } };

            CountyPicker = new PickerColor();
            CountyPicker.SetBinding(Picker.ItemsSourceProperty, nameof(FirstLoginViewModel.CountyList));
            CountyPicker.SetBinding(Picker.SelectedItemProperty, nameof(FirstLoginViewModel.SelectedCounty));

            CountryInfoGrid = new Grid();
            CountryInfoGrid.Children.Add(ProvincePicker, 0, 0);
            CountryInfoGrid.Children.Add(CityPicker, 0, 1);
            CountryInfoGrid.Children.Add(countyNoticeLabel, 0, 2);
            CountryInfoGrid.Children.Add(CountyPicker, 0, 3);

            var emailEntry = new Entry { Keyboard = Keyboard.Email };
            emailEntry.SetBinding(Entry.TextProperty, nameof(FirstLoginViewModel.Email));

            var mobileEntry = new Entry { Keyboard = Keyboard.Telephone };
            mobileEntry.SetBinding(Entry.TextProperty, nameof(FirstLoginViewModel.Mobile));
            mobileEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(FirstLoginViewModel.IsEnabled));

            var mobileCodeEntry = new Entry { Keyboard = Keyboard.Numeric };
            mobileCodeEntry.SetBinding(Entry.TextProperty, nameof(FirstLoginViewModel.MobileCode));

            var sendCodeButton = new Button();
            sendCodeButton.SetBinding(Button.TextProperty, nameof(FirstLoginViewModel.Remain));
            sendCodeButton.SetBinding(Button.CommandProperty, nameof(FirstLoginViewModel.SendPhoneCodeCommand));
            sendCodeButton.SetBinding(VisualElement.IsEnabledProperty, nameof(FirstLoginViewModel.IsCodeBtnEnable));

            var commitButton = new Button();
            commitButton.SetBinding(Button.CommandProperty, nameof(FirstLoginViewModel.CommitCommand));
            commitButton.SetBinding(VisualElement.IsEnabledProperty, nameof(FirstLoginViewModel.IsButtonEnabled));

            IsReceiveCodeLabel = new Label();

            ContactInfoGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            ContactInfoGrid.Children.Add(emailEntry, 0, 2, 0, 1);
            ContactInfoGrid.Children.Add(mobileEntry, 0, 2, 1, 2);
            ContactInfoGrid.Children.Add(mobileCodeEntry, 0, 2);
            ContactInfoGrid.Children.Add(sendCodeButton, 1, 2);
            ContactInfoGrid.Children.Add(IsReceiveCodeLabel, 0, 2, 3, 4);
            ContactInfoGrid.Children.Add(commitButton, 0, 2, 4, 5);

            VerificationCodeButton = new Button();
            LoginOut = new Button();

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children = { CountryInfoGrid, ContactInfoGrid, VerificationCodeButton, LoginOut }
                }
            };
        }

        protected override bool OnBackButtonPressed()
        {
            var vm = BindingContext as FirstLoginViewModel;
            // An empty picker title resets the matching view-model selection to null.
            if (string.IsNullOrEmpty(ProvincePicker.Title))
                vm.SelectedProvince = null;
            if (string.IsNullOrEmpty(CityPicker.Title))
                vm.SelectedCity = null;
            if (string.IsNullOrEmpty(CountyPicker.Title))
                vm.SelectedCounty = null;
            // The base result is returned, so default back navigation still applies.
            return base.OnBackButtonPressed();
        }
    }
}
