/*
 * Backs a first-login profile form. It loads the user's saved first-login details and fills pick
 * lists for job titles, service departments, nation, province, city and county. It lets the user
 * request a verification code for a mobile number and then submits everything back to the server.
 * The constructor starts InitializeAsync, which first awaits LoadFirstLoginInfo so the saved ids
 * (Department, ProvinceId, CityId, CountyId) are set before each list is filled and matching items
 * are selected. Sending a code starts a CountDown whose ticks rewrite Remain, and ValidatePhone
 * requires Remain to equal the send-code text, so the send command stays disabled until the
 * countdown completes. Commit checks the required fields for the user type, then the mobile, code
 * and email formats, then changes the mobile on the server before saving the profile.
 */
using QuadaFen.Api;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuadaFen.ViewModels
{
    public class FirstLoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Initial count 1 makes this a single-entry gate. LoadFirstLoginInfo takes it with
        /// Wait(0), so a second load that starts while one is running returns at once instead of
        /// queuing.
        /// </summary>
        private readonly SemaphoreSlim runningSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// No anchors: IsMatch is true when the text contains 11 consecutive digits anywhere.
        /// '13800138000' passes, and so does a longer string containing such a run, while a
        /// 10-digit number fails.
        /// </summary>
        private readonly Regex mobileRegex = new Regex("[0-9]{11,11}");

        private readonly Regex emailRegex = new Regex(@"^\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$");

        /// <summary>
        /// Also unanchored: any six consecutive digits in MobileCode make it match. '123456' passes
        /// and '12345' fails.
        /// </summary>
        private readonly Regex codeRegex = new Regex("[0-9]{6,6}");

        /// <summary>
        /// Obtained once in the constructor; every server read in this class and the final profile
        /// save go through it.
        /// </summary>
        private readonly FirstLoginDataStore firstLoginDataStore;

        public Command SendPhoneCodeCommand { get; }

        public Command CommitCommand { get; }

        /// <summary>
        /// Cleared while CommitCommandFunction runs and set back in its finally block, so it
        /// returns to true even after an exception.
        /// </summary>
        private bool isButtonEnabled = true;
        public bool IsButtonEnabled
        {
            get => isButtonEnabled;
            set => SetProperty(ref isButtonEnabled, value);
        }

        private FirstLoginInfo loginInfo;
        public FirstLoginInfo LoginInfo
        {
            get => loginInfo;
            set => SetProperty(ref loginInfo, value);
        }

        public FullyObservableCollection<MultPickerItem> JobTitleList { get; set; }

        public FullyObservableCollection<MultPickerItem> OperatableDepartmentList { get; set; }

        public ObservableCollection<ServiceDepartment> ServiceDepartmentList { get; set; }

        private ServiceDepartment selectedServiceDepartment;
        public ServiceDepartment SelectedServiceDepartment
        {
            get => selectedServiceDepartment;
            set => SetProperty(ref selectedServiceDepartment, value);
        }

        private string department;
        public string Department
        {
            get => department;
            set => SetProperty(ref department, value);
        }

        /// <summary>
        /// Default nation code; LoadFirstLoginInfo also falls back to "CN" when the saved code is
        /// null.
        /// </summary>
        private string nationCode = "CN";
        public string NationCode
        {
            get => nationCode;
            set => SetProperty(ref nationCode, value);
        }

        private string provinceId;

        public string ProvinceId
        {
            get => provinceId;
            set => SetProperty(ref provinceId, value);
        }

        private string cityId;

        public string CityId
        {
            get => cityId;
            set => SetProperty(ref cityId, value);
        }

        private string countyId;
        public string CountyId
        {
            get => countyId;
            set => SetProperty(ref countyId, value);
        }

        public ObservableCollection<Nation> NationList { get; set; }

        private Nation selectedNation;
        public Nation SelectedNation
        {
            get => selectedNation;
            set => SetProperty(ref selectedNation, value);
        }

        public ObservableCollection<Province> ProvinceList { get; set; }

        private Province selectedProvince;
        public Province SelectedProvince
        {
            get => selectedProvince;
            set => SetProperty(ref selectedProvince, value);
        }

        public ObservableCollection<City> CityList { get; set; }

        private City selectedCity;
        public City SelectedCity
        {
            get => selectedCity;
            set => SetProperty(ref selectedCity, value);
        }

        public ObservableCollection<County> CountyList { get; set; }

        private County selectedCounty;
        public County SelectedCounty
        {
            get => selectedCounty;
            set => SetProperty(ref selectedCounty, value);
        }

        private string mobile = "";
        public string Mobile
        {
            get => mobile;
            set => SetProperty(ref mobile, value);
        }

        private string mobilecode = "";
        public string MobileCode
        {
            get => mobilecode;
            set => SetProperty(ref mobilecode, value);
        }

        private string email = "";
        public string Email
        {
            get => email;
            set => SetProperty(ref email, value);
        }

        /// <summary>
        /// Doubles as countdown state. It holds the send-code text when idle and a seconds string
        /// such as '42s' while counting, and ValidatePhone compares against the idle text.
        /// </summary>
        private string remain = AppResources.FirstLoginSendCode;
        public string Remain
        {
            get => remain;
            set => SetProperty(ref remain, value);
        }

        /// <summary>
        /// Cleared when a send starts; set back only on a failed send or when the countdown
        /// completes.
        /// </summary>
        private bool isCodeBtnEnable = true;

        public bool IsCodeBtnEnable
        {
            get => isCodeBtnEnable;
            set => SetProperty(ref isCodeBtnEnable, value);
        }

        private DateTime? lastTapTime = null;

        /// <summary>
        /// Set to false on each countdown tick and back to true on completion.
        /// </summary>
        private bool isEnabled = true;

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        /// <summary>
        /// Null until Count creates it. LoadAsync and UnloadAsync use it without a check, so they
        /// must only run after Count.
        /// </summary>
        private CountDown countDown;

        /// <summary>
        /// Each call creates a fresh CountDown and starts it through LoadAsync; the returned task
        /// is not awaited.
        /// </summary>
        public void Count()
        {
            countDown = new CountDown();
            LoadAsync();
        }
        public override Task LoadAsync()
        {
            Logger.o.Info("FirstLoginViewModel.LoadAsync");

            countDown.Start();

            // These handlers are detached again in UnloadAsync, which OnCountdownCompleted calls,
            // so a CountDown keeps them only until it finishes.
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
            // For example, remainTime 42 gives '42s'. Because Remain now differs from the
            // send-code text, the PropertyChanged hook re-queries ValidatePhone and the send
            // command turns off.
            Remain = string.Format(countDown.remainTime.ToString() + "s");
            IsEnabled = false;
        }

        private void OnCountdownCompleted()
        {
            // Restoring the idle text makes ValidatePhone true again, provided Mobile still
            // matches.
            Remain = AppResources.FirstLoginSendCode;
            // Detaches the tick and completion handlers from this CountDown; the task is not
            // awaited.
            UnloadAsync();
            IsEnabled = true;
            IsCodeBtnEnable = true;
        }

        public FirstLoginViewModel()
        {
            Logger.o.Info("FirstLoginViewModel()");

            firstLoginDataStore = Utility.GetFirstLoginDataStore();

            LoginInfo = new FirstLoginInfo();
            JobTitleList = new FullyObservableCollection<MultPickerItem>();
            OperatableDepartmentList = new FullyObservableCollection<MultPickerItem>();

            SendPhoneCodeCommand = new Command(SendPhoneCodeCommandFunction, ValidatePhone);
            // Any property change on this view model, including each countdown tick, re-evaluates
            // the send command's canExecute. The next hook does the same for the commit command.
            PropertyChanged += (_, __) => SendPhoneCodeCommand.ChangeCanExecute();

            CommitCommand = new Command(CommitCommandFunction, ValidateCommit);
            PropertyChanged += (_, __) => CommitCommand.ChangeCanExecute();

            ServiceDepartmentList = new ObservableCollection<ServiceDepartment>();
            NationList = new ObservableCollection<Nation>();
            ProvinceList = new ObservableCollection<Province>();
            CityList = new ObservableCollection<City>();
            CountyList = new ObservableCollection<County>();

            // Started but not awaited, so the constructor returns while loading runs. Callers can
            // await Initialization to know when the lists and selections are ready.
            Initialization = InitializeAsync();
        }

        public Task Initialization { get; private set; }

        protected async Task InitializeAsync()
        {
            Logger.o.Info("FirstLoginViewModel.InitializeAsync");
            // Awaited first because the matching below compares against Department, ProvinceId,
            // CityId and CountyId, which this call sets from the saved info. If it returned early
            // because the semaphore was held, those stay null and nothing is preselected.
            await LoadFirstLoginInfo();
            var departments = await firstLoginDataStore.GetServiceDepartmentsList();
            foreach (ServiceDepartment ch in departments)
            {
                // Each item is copied into a new object, with a null name replaced by an empty
                // string. A saved Department of "3" selects the department whose Id is 3, since
                // the comparison is on the Id's string form.
                ServiceDepartment serviceDepartment = new ServiceDepartment();
                serviceDepartment.Id = ch.Id;
                serviceDepartment.DepartmentName = ch.DepartmentName == null ? string.Empty : ch.DepartmentName;
                serviceDepartment.DepartmentCode = ch.DepartmentCode;
                ServiceDepartmentList.Add(serviceDepartment);

                if (Department != null)
                {
                    if (Department == ch.Id.ToString())
                    {
                        SelectedServiceDepartment = serviceDepartment;
                    }
                }
            }

            // The selection below uses the literal "CN", not NationCode, so a saved code other
            // than "CN" does not change which nation is selected.
            var nations = await firstLoginDataStore.GetNationList(0);
            foreach (Nation arg in nations)
            {
                Nation nation = new Nation();
                nation.Id = arg.Id;
                nation.NationName = arg.NationName;
                NationList.Add(nation);

                if (arg.Id.Equals("CN"))
                {
                    SelectedNation = nation;
                }
            }

            // SelectedNation is set only when a nation with id "CN" is returned, and the next
            // lookup dereferences it. The city and county lists are loaded only when the previous
            // saved id matches a returned item.
            var provinces = await firstLoginDataStore.GetProvinceList(SelectedNation.Id, 0);
            foreach (Province provincesArg in provinces)
            {
                Province province = new Province();
                province.Id = provincesArg.Id;
                province.ProvinceName = provincesArg.ProvinceName;
                ProvinceList.Add(province);

                // Selection needs exact string equality with the saved ProvinceId; with no saved
                // id, nothing is selected.
                if (ProvinceId != null)
                {
                    if (ProvinceId == provincesArg.Id)
                    {
                        SelectedProvince = province;
                    }
                }
            }

            // Without a matched province no cities are loaded, so CityList and CountyList stay
            // empty, which ValidateGeoInfoRequired treats as satisfied for city and county.
            if (SelectedProvince == null)
            {
                return;
            }

            var cities = await firstLoginDataStore.GetCityList(SelectedProvince.Id, 0);
            foreach (City cArg in cities)
            {
                City city = new City();
                city.Id = cArg.Id;
                city.CityName = cArg.CityName;
                CityList.Add(city);

                if (CityId != null)
                {
                    if (CityId == cArg.Id)
                    {
                        SelectedCity = city;
                    }
                }
            }

            // Same rule one level down: counties load only for a matched saved city.
            if (SelectedCity == null)
            {
                return;
            }

            var counties = await firstLoginDataStore.GetCountyList(SelectedCity.Id, 0);
            foreach (County avm in counties)
            {
                County county = new County();
                county.Id = avm.Id;
                county.CountyName = avm.CountyName;
                CountyList.Add(county);

                if (CountyId != null)
                {
                    if (CountyId == avm.Id)
                    {
                        SelectedCounty = county;
                    }
                }
            }
        }

        /// <summary>
        /// Called with a newly chosen province id. It clears CityList before the await, records
        /// ProvinceId, then refills the list from the server. SelectedCity, CityId and CountyList
        /// are left as they were.
        /// </summary>
        public async Task ExecuteLoadCity(string provinceId)
        {
            CityList.Clear();
            ProvinceId = provinceId;
            var cities = await firstLoginDataStore.GetCityList(provinceId, 0);
            foreach (City cArg in cities)
            {
                City city = new City();
                city.Id = cArg.Id;
                city.CityName = cArg.CityName;
                CityList.Add(city);
            }
        }

        /// <summary>
        /// Counterpart for counties: clears CountyList, records CityId, then refills from the
        /// server; SelectedCounty and CountyId are not touched.
        /// </summary>
        public async Task ExecuteLoadcounty(string cityId)
        {
            CountyList.Clear();
            CityId = cityId;
            var counties = await firstLoginDataStore.GetCountyList(cityId, 0);
            foreach (County avm in counties)
            {
                County county = new County();
                county.Id = avm.Id;
                county.CountyName = avm.CountyName;
                CountyList.Add(county);
            }
        }

        /// <summary>
        /// Stores the id in CountyId, which raises PropertyChanged and so re-evaluates both
        /// commands, then returns it.
        /// </summary>
        public string GetCountyID(string countyId)
        {
            CountyId = countyId;
            return CountyId;
        }

        public async Task LoadFirstLoginInfo()
        {
            Logger.o.Info("FirstLoginViewModel.LoadFirstLoginInfo");

            // Wait(0) does not block: it reports false at once if another load holds the
            // semaphore.
            if (!runningSemaphore.Wait(0))
            {
                return;
            }

            // Shown before the try, so the finally block is what always closes it.
            await PopupRefreshing.DisplayAsync();

            try
            {
                IsBusy = true;

                FirstLoginInfo Item = await firstLoginDataStore.GetUserFirstLoginInfo();
                if (Item != null)
                {
                    // Job titles and operatable departments are stored as comma-separated id
                    // strings; they are split below for the multi-select lists.
                    LoginInfo.JobTitleId = Item.JobTitle;

                    LoginInfo.OperatableDepartmentId = Item.OperatableDepartment;

                    Department = Item.Department;

                    NationCode = Item.NationCode == null ? "CN" : Item.NationCode ;

                    ProvinceId = Item.ProvinceId;

                    CityId = Item.CityId;

                    CountyId = Item.CountyId;

                    Email = Item.Email;

                    Mobile = Item.Mobile;

                    // For example, '5,12' becomes ['5','12'], and null or empty gives an empty
                    // list so nothing is checked. Matching is exact string equality, so an id
                    // written as ' 12' would not match '12'.
                    List<string> jobTitleIdStr = string.IsNullOrEmpty(Item.JobTitle) ? new List<string>() : Item.JobTitle.Split(',').ToList();
                    // If this returns null, JobTitleList, JobTitleName and DepartmentRequired are
                    // left untouched.
                    var jobTitles = await firstLoginDataStore.GetJobTitleList();
                    if (jobTitles != null)
                    {
                        foreach (JobTitle ch in jobTitles)
                        {
                            MultPickerItem serviceDepartment = new MultPickerItem()
                            {
                                IsChecked = jobTitleIdStr.Contains(ch.Id),
                                IsVisible = true,
                                Id = ch.Id,
                                Text = ch.JobTitleName,
                                ReferredObject = ch
                            };
                            JobTitleList.Add(serviceDepartment);
                        }

                        // The checked items' texts are joined with commas, in the order the server
                        // returned them.
                        LoginInfo.JobTitleName = string.Join(",", JobTitleList.Where(a => a.IsChecked).Select(a => a.Text));

                        // True when any of these six ids is among the saved job title ids.
                        // ValidateDepartmentInfoRequired then also requires a selected service
                        // department with a code.
                        LoginInfo.DepartmentRequired = jobTitleIdStr.Contains("5") || jobTitleIdStr.Contains("7") || jobTitleIdStr.Contains("10") || jobTitleIdStr.Contains("26") || jobTitleIdStr.Contains("27") || jobTitleIdStr.Contains("34");
                    }
                    // Department ids are matched against each Id's string form, e.g. saved '3,8'
                    // checks the departments with Id 3 and 8.
                    List<string> departmentIdStr =  string.IsNullOrEmpty(Item.OperatableDepartment) ? new List<string>() : Item.OperatableDepartment.Split(',').ToList();
                    // Fetched here for the multi-select list; InitializeAsync fetches the same
                    // list again for the single-select picker.
                    var departments = await firstLoginDataStore.GetServiceDepartmentsList();
                    if (departments != null)
                    {
                        foreach (ServiceDepartment ch in departments)
                        {
                            MultPickerItem serviceDepartment = new MultPickerItem()
                            {
                                IsChecked = departmentIdStr.Contains(ch.Id.ToString()),
                                IsVisible = true,
                                Id = ch.Id.ToString(),
                                Text = ch.DepartmentName,
                                ReferredObject = ch
                            };
                            OperatableDepartmentList.Add(serviceDepartment);
                        }

                        LoginInfo.OperatableDepartmentName = string.Join(",", OperatableDepartmentList.Where(a => a.IsChecked).Select(a => a.Text));

                    }
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the lists may be left partly filled.
                Logger.o.Error(ex);
            }

            finally
            {
                IsBusy = false;
                
                Logger.o.Info("FIRSTLOGIN:PopupRefreshing.Close");
                await PopupRefreshing.Close();

                // Released last, so the next load can only start after the popup has closed.
                runningSemaphore.Release();
            }
        }

        public async Task<bool> UpdateFirstLoginInfo()
        {
            Logger.o.Info("EquipmentDetailViewModel.UpdateFirstLoginInfo");

            // Builds a fresh request from current state rather than sending LoginInfo. Department
            // comes from the selected service department's Id, and NationCode from SelectedNation,
            // or null if none is selected.
            FirstLoginInfo login = new FirstLoginInfo();
            login.JobTitle = LoginInfo.JobTitleId;
            login.OperatableDepartment = LoginInfo.OperatableDepartmentId;
            login.Department = SelectedServiceDepartment?.Id.ToString();
            login.NationCode = SelectedNation?.Id;
            login.ProvinceId = ProvinceId;
            login.CityId = CityId;
            // The county id is sent only when a county is selected, so a CountyId left over
            // without a selection goes out as null.
            login.CountyId = SelectedCounty == null ? null : CountyId;
            login.Email = Email;
            login.Mobile = Mobile;

            // Returns the server's success flag, which CommitCommandFunction turns into the
            // success or failure popup.
            return await firstLoginDataStore.UpdateUserFirstLoginInfo(login);
        }

        public Command<FirstLoginInfo> JobTitleTapped
        {
            get
            {
                // A new Command is built on every read of this property. A null argument does
                // nothing; otherwise the multi-select page is pushed with the item and the shared
                // JobTitleList.
                return new Command<FirstLoginInfo>(async (FirstLoginInfo item) =>
                {
                    Logger.o.Info("FirstLoginViewModel.JobTitleTapped");

                    if (item == null)
                    {
                        return;
                    }

                    await Shell.Current.Navigation.PushAsync(new MultipleSelectionPage(item, JobTitleList, AppResources.FirstLoginSelectJobTitle));
                });
            }
        }

        public Command<FirstLoginInfo> ServiceDepartmentTapped
        {
            get
            {
                return new Command<FirstLoginInfo>(async (FirstLoginInfo item) =>
                {
                    Logger.o.Info("FirstLoginViewModel.ServiceDepartmentTapped");

                    if (item == null)
                    {
                        return;
                    }

                    // Same as JobTitleTapped, but the page edits OperatableDepartmentList.
                    await Shell.Current.Navigation.PushAsync(new MultipleSelectionPage(item, OperatableDepartmentList, AppResources.FirstLoginSelectDepartment));
                });
            }
        }

        private async void SendPhoneCodeCommandFunction()
        {
            Logger.o.Info("FirstLoginViewModel.SendPhoneCodeCommandFunction");
            // Disabled before the request. It comes back on in the failure branch below, or in
            // OnCountdownCompleted after a success.
            IsCodeBtnEnable = false;
            if (await ApiHelper.GetVerifyCode(Mobile))
            {
                await PopupAlert.Display("", AppResources.SendCode, AppResources.Return, true);
                // The countdown starts only after the confirmation popup has been awaited.
                Count();
            }
            else
            {
                await PopupAlert.Display(AppResources.Warning, AppResources.CodeSendFailed, AppResources.Return, true);
                IsCodeBtnEnable = true;
            }
        }

        private async void CommitCommandFunction()
        {
            Logger.o.Info("FirstLoginViewModel.CommitCommandFunction");
            IsButtonEnabled = false;

            await PopupRefreshing.DisplayAsync();

            try
            {
                // The checks run in order: required fields, mobile and code format, email, mobile
                // change on the server, then the profile save. Each failed check shows its own
                // message.
                if (ValidateCommitRequired())
                {
                    if (mobileRegex.IsMatch(Mobile) && codeRegex.IsMatch(MobileCode))
                    {
                        // An empty email is allowed; only a non-empty one must match the pattern.
                        if (string.IsNullOrEmpty(Email) || emailRegex.IsMatch(Email))
                        {
                            // When the mobile change returns false, this method shows no popup.
                            if (await ApiHelper.ChangeUserMobile(MobileCode, Mobile))
                            {
                                if (await UpdateFirstLoginInfo())
                                {
                                    await PopupAlert.Display("", AppResources.Submittedsuccessfully, AppResources.Return, true);

                                    // Navigates to this route only after the profile save
                                    // succeeded.
                                    await Shell.Current.GoToAsync("//IndexPage");
                                }
                                else
                                {
                                    await PopupAlert.Display("", AppResources.SubmitFailed, AppResources.Return, true);
                                }
                            }
                        }
                        else
                        {
                            await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FirstLoginRightEmial, AppResources.Return, true);
                        }
                    }
                    else
                    {
                        await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FirstLoginRightPhone, AppResources.Return, true);
                    }
                }
                else
                {
                    await PopupAlert.Display(AppResources.SubmitFailed, AppResources.FillAll, AppResources.Return, true);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed; the finally block still closes the popup and re-enables
                // the button.
                Logger.o.Error(ex);
            }
            finally
            {
                Logger.o.Info("FIRSTLOGIN:PopupRefreshing.Close");
                await PopupRefreshing.Close();
                IsButtonEnabled = true;
            }
        }

        public bool ValidatePhone()
        {
            if (string.IsNullOrEmpty(Mobile))
            {
                return false;
            }

            // For example, Mobile '13800138000' passes while Remain is the idle text and fails
            // while it reads '30s'.
            return mobileRegex.IsMatch(Mobile) && Remain.Equals(AppResources.FirstLoginSendCode);
        }

        public bool ValidateCommit()
        {
            // The commit command only requires a code-shaped MobileCode. All other checks happen
            // inside CommitCommandFunction after the tap.
            return codeRegex.IsMatch(MobileCode);
        }

        public bool ValidateDepartmentInfoRequired()
        {
            // A job title is always required. When DepartmentRequired is set, the selected service
            // department must also have a non-empty code, and a null selection counts as missing.
            if (!LoginInfo.DepartmentRequired)
            {
                return !string.IsNullOrEmpty(LoginInfo.JobTitleId);
            }
            return !string.IsNullOrEmpty(LoginInfo.JobTitleId) && !string.IsNullOrEmpty(SelectedServiceDepartment?.DepartmentCode);
        }

        public bool ValidateGeoInfoRequired()
        {
            // && binds tighter than ||, so each city or county part passes when its list is empty
            // or something is selected. For example, ProvinceId '11' with three cities and no
            // SelectedCity gives false, while an empty CityList passes that part.
            return !string.IsNullOrEmpty(NationCode) && !string.IsNullOrEmpty(ProvinceId) && (SelectedCity != null && CityList.Count > 0 || CityList.Count == 0) && (SelectedCounty != null && CountyList.Count > 0 || CountyList.Count == 0);
        }

        public bool ValidateContactInfoRequired()
        {
            // Checks presence only; formats are checked later in CommitCommandFunction.
            return !string.IsNullOrEmpty(Mobile) && !string.IsNullOrEmpty(MobileCode);
        }

        public bool ValidateCommitRequired()
        {
            // For UserType "Dealer1", the department checks are added to the geo and contact
            // checks; every other user type needs only geo and contact. AuthService.I.UserProfile
            // is read without a null check.
            return "Dealer1".Equals(AuthService.I.UserProfile.UserType) ?
                ValidateDepartmentInfoRequired() && ValidateGeoInfoRequired() && ValidateContactInfoRequired() : ValidateGeoInfoRequired() && ValidateContactInfoRequired();
        }
    }
}
