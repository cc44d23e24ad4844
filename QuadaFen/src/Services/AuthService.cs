/*
 * Keeps the signed-in user's profile in one shared instance and mirrors it field by field to
 * Xamarin.Essentials Preferences. It also points ApiHelper.CurrentBaseUrl at the profile's
 * redirect host whenever one is set. LoadProfile reads the stored keys back and SaveProfile writes
 * them. Login replaces the profile and saves it, and UpdatePermissionsAsync refreshes names and
 * permission flags from the server, saving when a change is found. Logout and LogoutKeepUser clear
 * the profile, PIN, push alias, popups and cached work data, then show LoginPage modally. The
 * expiry properties compare the stored token timestamps with the clock.
 */
using QuadaFen.Api;
using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static QuadaFen.Services.PINService;

namespace QuadaFen.Services
{
    /// <summary>
    /// Only one instance exists, reached through I; the private constructor means every caller
    /// reads and writes the same profile.
    /// </summary>
    public class AuthService
    {
        /// <summary>
        /// Push alias last registered by Login in this process, stored after sanitizing; null
        /// before any registration and after LogOutPushNotification.
        /// </summary>
        private string currentAlias;

        /// <summary>
        /// The live profile behind UserProfile; LoadProfile, Login, ResetProfile and LoginForTest
        /// replace it as a whole, while UpdateUserProfile edits its fields.
        /// </summary>
        private CallBackinfo _callBackinfo;
        /// <summary>
        /// Starts with an empty profile, so IsLoggedIn and the expiry properties have an object to
        /// read even before LoadProfile runs.
        /// </summary>
        private AuthService()
        {
            _callBackinfo = new CallBackinfo();
            // The update fields stay empty and false until UpdatePermissionsAsync finds a newer
            // app version; only this constructor sets them back.
            AppUpdateVersion = "";
            AppUpdateUrl = "";
            IsAppUpdateAvailable = false;
        }

        private static AuthService instance = null;
        /// <summary>
        /// Created on first read and then reused for the life of the process.
        /// </summary>
        public static AuthService I
        {
            get
            {
                if (instance == null)
                {
                    instance = new AuthService();
                }
                return instance;
            }
        }

        /// <summary>
        /// Rebuilds the profile from Preferences, where a missing key yields its default: an empty
        /// string, false, 4200 for TokenExpiration, 1 for RefreshTokenExpiration and DateTime(0)
        /// for both token times. It returns true only when a CWSID was stored.
        /// </summary>
        public bool LoadProfile()
        {
            Logger.o.Info("AuthService LoadProfile");

            // The key names here must match those written by SaveProfile and removed by Login;
            // PhoneNumber, for one, lives under "Mobile", and a key renamed in only one place
            // stops loading.
            _callBackinfo = new CallBackinfo()
            {
                UserLoginName = Preferences.Get("UserLoginName", ""),
                CWSID = Preferences.Get("CWSID", ""),
                Token = Preferences.Get("Token", ""),
                RefreshToken = Preferences.Get("RefreshToken", ""),
                RedirectURL = Preferences.Get("RedirectURL", ""),
                TokenExpiration = Preferences.Get("TokenExpiration", 4200),
                RefreshTokenExpiration = Preferences.Get("RefreshTokenExpiration", 1),
                LastTokenTime = Preferences.Get("LastTokenTime", new DateTime(0)),
                LastRefreshTokenTime = Preferences.Get("LastRefreshTokenTime", new DateTime(0)),
                WorkOrderCreate  = Preferences.Get("WorkOrderCreate", false),
                WorkOrderAssign   =Preferences.Get("WorkOrderAssign", false),
                WorkOrderExecute  =Preferences.Get("WorkOrderExecute", false),
                WorkOrderView   = Preferences.Get("WorkOrderView", false),
                WarrantyCardManagement = Preferences.Get("WarrantyCardManagement", false),
                EquipmentlMenu = Preferences.Get("EquipmentlMenu", false),
                EquipmentBind = Preferences.Get("EquipmentBind", false),
                EquipmentBindRequestList = Preferences.Get("EquipmentBindRequestList", false),
                EquipmentEdit = Preferences.Get("EquipmentEdit", false),
                EquipmentManage = Preferences.Get("EquipmentManage", false),
                EquipmentUnBindList = Preferences.Get("EquipmentUnBindList", false),
                EquipmentUnbind = Preferences.Get("EquipmentUnbind", false),
                EquipmentbindApproval = Preferences.Get("EquipmentbindApproval", false),
                MenuEBook = Preferences.Get("MenuEBook", false),
                MenuMachineEBook = Preferences.Get("MenuMachineEBook", false),
                MenuPartsEBook = Preferences.Get("MenuPartsEBook", false),
                MenuPeriodParts = Preferences.Get("MenuPeriodParts", false),
                MenuServiceManual = Preferences.Get("MenuServiceManual", false),
                EbookPDFDownLoad = Preferences.Get("EbookPDFDownLoad", false),
                MenuServiceManualSearch = Preferences.Get("MenuServiceManualSearch", false),
                UserName_EN = Preferences.Get("UserName_EN", ""),
                UserName_CN = Preferences.Get("UserName_CN", ""),
                DealerName_CN = Preferences.Get("DealerName_CN", ""),
                DealerName_EN = Preferences.Get("DealerName_EN", ""),
                PhoneNumber = Preferences.Get("Mobile", ""),
                Email = Preferences.Get("Email", ""),
                UserType = Preferences.Get("UserType", ""),
                IsCNDealer = Preferences.Get("IsCNDealer", false),
                HaveLoggedApp = Preferences.Get("HaveLoggedApp", false),
                MenuServiceLetter = Preferences.Get("MenuServiceLetter", false),
            };

            // A stored redirect replaces the API base, for example RedirectURL "X" gives
            // CurrentBaseUrl "X/api"; with no redirect the current base URL is left unchanged.
            if (!string.IsNullOrEmpty(_callBackinfo.RedirectURL))
            {
                ApiHelper.CurrentBaseUrl = _callBackinfo.RedirectURL + "/api";
                Logger.o.Info("RediectUrl= " + ApiHelper.CurrentBaseUrl);
            }

            // A saved session is judged by CWSID alone, not by the login name or token state.
            return !string.IsNullOrEmpty(_callBackinfo.CWSID);
        }

        /// <summary>
        /// Writes every profile field under the keys LoadProfile reads, so the two methods must
        /// stay in step whenever a field is added or renamed.
        /// </summary>
        public void SaveProfile()
        {
            Logger.o.Info("AuthService SaveProfile");

            Preferences.Set("UserLoginName", _callBackinfo.UserLoginName);
            Preferences.Set("CWSID", _callBackinfo.CWSID);
            Preferences.Set("Token", _callBackinfo.Token);
            Preferences.Set("RefreshToken", _callBackinfo.RefreshToken);
            Preferences.Set("RedirectURL", _callBackinfo.RedirectURL);
            // TokenExpiration is read as minutes and RefreshTokenExpiration as days by the expiry
            // properties below.
            Preferences.Set("TokenExpiration", _callBackinfo.TokenExpiration);
            Preferences.Set("RefreshTokenExpiration", _callBackinfo.RefreshTokenExpiration);
            Preferences.Set("LastTokenTime", _callBackinfo.LastTokenTime);
            Preferences.Set("LastRefreshTokenTime", _callBackinfo.LastRefreshTokenTime);

            Preferences.Set("WorkOrderCreate", _callBackinfo.WorkOrderCreate);
            Preferences.Set("WorkOrderAssign", _callBackinfo.WorkOrderAssign);
            Preferences.Set("WorkOrderExecute", _callBackinfo.WorkOrderExecute);
            Preferences.Set("WorkOrderView", _callBackinfo.WorkOrderView);
            Preferences.Set("WarrantyCardManagement", _callBackinfo.WarrantyCardManagement);
            Preferences.Set("EquipmentlMenu", _callBackinfo.EquipmentlMenu);
            Preferences.Set("EquipmentBind", _callBackinfo.EquipmentBind);
            Preferences.Set("EquipmentBindRequestList", _callBackinfo.EquipmentBindRequestList);
            Preferences.Set("EquipmentEdit", _callBackinfo.EquipmentEdit);
            Preferences.Set("EquipmentManage", _callBackinfo.EquipmentManage);
            Preferences.Set("EquipmentUnBindList", _callBackinfo.EquipmentUnBindList);
            Preferences.Set("EquipmentUnbind", _callBackinfo.EquipmentUnbind);
            Preferences.Set("EquipmentbindApproval", _callBackinfo.EquipmentbindApproval);
            Preferences.Set("MenuEBook", _callBackinfo.MenuEBook);
            Preferences.Set("MenuServiceManual", _callBackinfo.MenuServiceManual);
            Preferences.Set("MenuMachineEBook", _callBackinfo.MenuMachineEBook);
            Preferences.Set("MenuPartsEBook", _callBackinfo.MenuPartsEBook);
            Preferences.Set("MenuPeriodParts", _callBackinfo.MenuPeriodParts);
            Preferences.Set("EbookPDFDownLoad", _callBackinfo.EbookPDFDownLoad);
            Preferences.Set("MenuServiceManualSearch", _callBackinfo.MenuServiceManualSearch);


            Preferences.Set("UserName_EN", _callBackinfo.UserName_EN);
            Preferences.Set("UserName_CN", _callBackinfo.UserName_CN);
            Preferences.Set("DealerName_CN", _callBackinfo.DealerName_CN);
            Preferences.Set("DealerName_EN", _callBackinfo.DealerName_EN);
            Preferences.Set("Mobile", _callBackinfo.PhoneNumber);
            Preferences.Set("Email", _callBackinfo.Email);
            Preferences.Set("UserType", _callBackinfo.UserType);
            Preferences.Set("IsCNDealer", _callBackinfo.IsCNDealer);
            Preferences.Set("HaveLoggedApp", _callBackinfo.HaveLoggedApp);
            Preferences.Set("MenuServiceLetter", _callBackinfo.MenuServiceLetter);
            // Re-applies the redirect so a saved profile with a redirect takes effect at once,
            // without waiting for the next LoadProfile.
            if (!string.IsNullOrEmpty(_callBackinfo.RedirectURL))
            {
                ApiHelper.CurrentBaseUrl = _callBackinfo.RedirectURL + "/api";
                Logger.o.Info("RediectUrl= " + ApiHelper.CurrentBaseUrl);
            }
        }

        /// <summary>
        /// Adopts a freshly returned profile, clears the stored keys and saves the new profile, so a
        /// restart restores it.
        /// </summary>
        public void Login(CallBackinfo callBackinfo)
        {
            Logger.o.Info("AuthService Login");
            // UserLoginName of the new profile must not be null, since its Length is read further
            // down.
            _callBackinfo = callBackinfo;
            // Clearing first means a key that SaveProfile does not rewrite, such as H5Login, does
            // not survive from the previous user.
            Preferences.Remove("UserLoginName");
            Preferences.Remove("CWSID");
            Preferences.Remove("Token");
            Preferences.Remove("RefreshToken");
            Preferences.Remove("RedirectURL");
            Preferences.Remove("TokenExpiration");
            Preferences.Remove("RefreshTokenExpiration");
            Preferences.Remove("LastTokenTime");
            Preferences.Remove("LastRefreshTokenTime");

            Preferences.Remove("WorkOrderCreate");
            Preferences.Remove("WorkOrderAssign");
            Preferences.Remove("WorkOrderExecute");
            Preferences.Remove("WorkOrderView");
            Preferences.Remove("WarrantyCardManagement");
            Preferences.Remove("EquipmentlMenu");
            Preferences.Remove("EquipmentBind");
            Preferences.Remove("EquipmentBindRequestList");
            Preferences.Remove("EquipmentEdit");
            Preferences.Remove("EquipmentManage");
            Preferences.Remove("EquipmentUnBindList");
            Preferences.Remove("EquipmentUnbind");
            Preferences.Remove("EquipmentbindApproval");
            Preferences.Remove("MenuEBook");
            Preferences.Remove("MenuServiceManual");
            Preferences.Remove("MenuMachineEBook");
            Preferences.Remove("MenuPartsEBook");
            Preferences.Remove("MenuPeriodParts");
            Preferences.Remove("EbookPDFDownLoad");
            Preferences.Remove("MenuServiceManualSearch");

            Preferences.Remove("UserName_EN");
            Preferences.Remove("UserName_CN");
            Preferences.Remove("DealerName_CN");
            Preferences.Remove("DealerName_EN");
            Preferences.Remove("Mobile");
            Preferences.Remove("Email");
            Preferences.Remove("UserType");
            Preferences.Remove("IsCNDealer");
            Preferences.Remove("HaveLoggedApp");
            Preferences.Remove("H5Login");

            // When the new profile carries a redirect, the base URL follows it; otherwise it goes
            // back to Config.BaseUrl.
            if (!string.IsNullOrEmpty(_callBackinfo.RedirectURL))
            {
                ApiHelper.CurrentBaseUrl = _callBackinfo.RedirectURL + "/api";
                Logger.o.Info("RediectUrl= " + ApiHelper.CurrentBaseUrl);
            }
            else
            {
                // Without a redirect the base URL is reset to Config.BaseUrl, so a previous user's
                // redirect does not carry over.
                ApiHelper.CurrentBaseUrl = Config.BaseUrl;
            }

            // Only a non-empty login name registers a push alias.
            if (callBackinfo.UserLoginName.Length > 0)
            {
                string alias = "P_" + callBackinfo.UserLoginName;
                Logger.o.Info("Push: SetAlias " + alias);
                // Registration and the badge reset are skipped when this alias is already the
                // current one.
                if (currentAlias == null || currentAlias != alias)
                {
                    // Example: login name "D 1-a" gives "P_D 1-a", which becomes "P_D_1_a" once
                    // spaces, hyphens and question marks turn into underscores.
                    alias = alias.Replace(" ", "_").Replace("-", "_").Replace("?", "_");
                    // Registers the alias with the push service, clears the app icon badge and
                    // logs the registration ID for tracing.
                    MeldaVo.JPush.Service.SetAlias(alias);
                    currentAlias = alias;
                    MeldaVo.JPush.Service.ClearAppIconBadge();
                    Logger.o.Info("Push: GetRegistrationID " + MeldaVo.JPush.Service.GetRegistrationID());
                }
            }
            // Saving last leaves Preferences holding the new profile and applies the redirect base
            // URL once more.
            SaveProfile();
        }

        /// <summary>
        /// Replaces the profile with a new CallBackinfo and saves it, so the stored keys take that
        /// object's default values.
        /// </summary>
        private void ResetProfile()
        {
            Logger.o.Info("AuthService ResetProfile");
            _callBackinfo = new CallBackinfo();
            SaveProfile();
        }

        /// <summary>
        /// Pulls the server profile and sends "UserChanged" when it differs, then checks for an app
        /// update and sends "AppVersionUpdated" when one is found. A call that arrives while
        /// another is running returns at once rather than queueing behind it.
        /// </summary>
        public static async Task UpdatePermissionsAsync()
        {
            Logger.o.Info("AuthService UpdatePermissionsAsync");
            // Wait(0) takes the single slot without blocking; false means another refresh holds
            // it, so this call does nothing.
            if (!semaphoreUserInfo.Wait(0))
            {
                return;
            }

            // The Release sits in finally, so an exception from the API or the version check still
            // frees the slot; otherwise every later call would return early.
            try
            {
                bool UserProfileUpdated = await UpdateUserProfile();

                if (UserProfileUpdated)
                {
                    // Sent with Application.Current as the sender, so subscribers must register
                    // with that sender type and this message name.
                    MessagingCenter.Send(Application.Current, "UserChanged", UserProfileUpdated);
                }

                var appVersion = await Utility.GetAppVersion();
                // The update fields are set before the message goes out, so listeners reading
                // AppUpdateVersion and AppUpdateUrl see the new values.
                if (Utility.CheckUpdate(appVersion))
                {
                    I.AppUpdateVersion = appVersion?.VersionNo;
                    I.AppUpdateUrl = appVersion?.AppUrl;
                    I.IsAppUpdateAvailable = true;
                    MessagingCenter.Send(Application.Current, "AppVersionUpdated");
                }
            }
            finally
            {
                semaphoreUserInfo.Release();
            }
        }
        /// <summary>
        /// Static with a count of 1, so at most one UpdatePermissionsAsync runs at a time across
        /// the app.
        /// </summary>
        static readonly SemaphoreSlim semaphoreUserInfo = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Returns the live profile object rather than a copy made here.
        /// </summary>
        public CallBackinfo UserProfile { get => _callBackinfo; }
        /// <summary>
        /// Depends only on UserLoginName, not on CWSID or token expiry.
        /// </summary>
        public bool IsLoggedIn => !string.IsNullOrEmpty(_callBackinfo.UserLoginName);
        /// <summary>
        /// Treats the token as expired five minutes early. Example: LastTokenTime 10:00 and
        /// TokenExpiration 60 give a limit of 10:55; at 10:54 this is false, and from 10:55 on it
        /// is true. An unset LastTokenTime, DateTime(0), always reads as expired.
        /// </summary>
        public bool IsTokenExpired
        {
            get
            {
                if (!_callBackinfo.LastTokenTime.Equals(new DateTime(0)))
                {
                    if (_callBackinfo.LastTokenTime.AddMinutes(_callBackinfo.TokenExpiration - 5) > DateTime.Now)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Counts RefreshTokenExpiration in days less one day of margin. Example: a value of 7
        /// gives 7 × 24 − 24 = 144 hours, so a refresh time of day 1 at 09:00 reads as expired from
        /// day 7 at 09:00. With the default of 1 the margin leaves 0 hours, so it reads as expired
        /// at once.
        /// </summary>
        public bool IsRefreshTokenExpired
        {
            get
            {
                if (!_callBackinfo.LastTokenTime.Equals(new DateTime(0)))
                {
                    if (_callBackinfo.LastRefreshTokenTime.AddHours(_callBackinfo.RefreshTokenExpiration * 24 - 24) > DateTime.Now)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Acts only when Login registered an alias in this process; it removes the alias and tags
        /// from the push service and clears currentAlias, so the next Login registers again.
        /// </summary>
        public void LogOutPushNotification()
        {
            Logger.o.Info("AuthService LogOutPushNotification");
            if (currentAlias != null)
            {
                MeldaVo.JPush.Service.DeleteAlias();
                MeldaVo.JPush.Service.CleanTags();
                currentAlias = null;
            }
        }

        /// <summary>
        /// Shows LoginPage modally and waits for it to finish, returning true only when the user
        /// signs in again with the same login name, ignoring case. A different name asks for
        /// confirmation: Continue wipes the account and returns GoNext to the page, and Cancel
        /// returns Logout. Returns false at once when CWSID is null.
        /// </summary>
        public async Task<bool> LogoutKeepUser(string sucessPage, bool shouldNotLogout)
        {
            Logger.o.Info("AuthService OnLogoutKeepUser");

            // Captured before the page opens, because ResetAccount inside the callback blanks the
            // profile.
            var oldUsername = UserProfile.UserLoginName;
            // Only a null CWSID stops here; an empty string still shows the page.
            if (UserProfile.CWSID == null)
            {
                return false;
            }
            // Written by the callback and read only after WaitForComplete, so the result reflects
            // what the user did.
            bool isSameUser = false;
            LoginPage loginPage = new LoginPage(sucessPage, shouldNotLogout, async (Username) =>
            {
                if (oldUsername.Equals(Username, StringComparison.InvariantCultureIgnoreCase))
                {
                    isSameUser = true;
                    return LoginPage.LoginAction.GoBack;
                }

                if (await PopupAlert.DisplayAsync(AppResources.Warning, AppResources.LoginIdWarning, AppResources.Continue, AppResources.Cancel))
                {
                    Logger.o.Info("user selected using new login id");
                    await ResetAccount();
                    return LoginPage.LoginAction.GoNext;
                }

                Logger.o.Info("user selected login again");
                return LoginPage.LoginAction.Logout;
            });

            // Awaiting WaitForComplete after the push keeps isSameUser from being returned before
            // the user acts.
            await Shell.Current.Navigation.PushModalAsync(loginPage);
            await loginPage.WaitForComplete();
            return isSameUser;
        }
        
        /// <summary>
        /// Clears local state in this order: profile, PIN, push alias, open popups, event handler
        /// state, service member cache, then the work-order keys in Preferences. A failure while
        /// closing popups is logged and the reset goes on, while failures in the other steps
        /// propagate to the caller.
        /// </summary>
        private async Task ResetAccount()
        {
            Logger.o.Info("AuthService ResetAccount");
            ResetProfile();
            await PINService.ResetPIN();
            LogOutPushNotification();
            try
            {
                // PopAllAsync is called only when the popup stack has entries.
                if (Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync();
                }
            }
            catch (Exception e)
            {
                Logger.o.Info(e);
            }

            await JiguangEventsHandler.I.Reset();
            await Utility.GetServiceMemberDataStore().ResetCache();
            // Removed so that these stored values do not carry over to whoever logs in next.
            Preferences.Remove("IsOffLineOperationMode");
            Preferences.Remove("ExecutingCounter");
            Preferences.Remove("FaultPictures");
            Preferences.Remove("CurrentWorkOrder");
            Preferences.Remove("ExecutingWorkOrderList");
            Preferences.Remove("OperationQueue");
        }

        /// <summary>
        /// Flags the first-login view model for refresh, wipes the account, then shows LoginPage
        /// modally with "//IndexPage" as its target; unlike LogoutKeepUser, it does not wait for
        /// the page.
        /// </summary>
        public async Task Logout()
        {
            Logger.o.Info("AuthService OnLogout");
            Utility.SetNeedRefreshFirstLoginViewModel(true);

            await ResetAccount();

            await Shell.Current.Navigation.PushModalAsync(new LoginPage("//IndexPage", false));
        }

        /// <summary>
        /// Builds a fixed profile with a token from ApiHelper.GetTokenFromApiAsync and installs it
        /// without clearing or writing Preferences and without registering a push alias. A null
        /// response leaves both tokens null and both expirations at 0. A response whose result or
        /// expiration string is null or not numeric makes int.Parse throw.
        /// </summary>
        public static async Task LoginForTest()
        {
            Logger.o.Info("AuthService LoginForTest");
            TokenResponse tokenResponse = await ApiHelper.GetTokenFromApiAsync();
            var p = new CallBackinfo
            {
                CWSID = "EC_testj",
                UserLoginName = "D000_demouser",
                UserType = "Dealer1",

                Token = tokenResponse?.result?.accessToken,
                RefreshToken = tokenResponse?.result?.refreshToken,
                TokenExpiration = tokenResponse != null ? int.Parse(tokenResponse?.result?.tokenExpiration) : 0,
                RefreshTokenExpiration = tokenResponse != null ? int.Parse(tokenResponse?.result?.refreshTokenExpiration) : 0,
                LastTokenTime = DateTime.Now,
                LastRefreshTokenTime = DateTime.Now,
                RedirectURL = string.Empty,

                WarrantyCardManagement = true,
                WorkOrderAssign = true,
                WorkOrderCreate = true,
                WorkOrderExecute = true,
                WorkOrderView = true
            };
            // Assigned straight to the shared instance, bypassing Login, so no stored keys change.
            I._callBackinfo = p;
            if (!string.IsNullOrEmpty(p.RedirectURL))
            {
                ApiHelper.CurrentBaseUrl = p.RedirectURL + "/api";
            }
        }

        /// <summary>
        /// Kept outside the profile: no method here removes CookiePolicyFlag, so acceptance
        /// survives Login, Logout and ResetAccount.
        /// </summary>
        public static bool IsPolicyAccept
        {
            get => Preferences.ContainsKey("CookiePolicyFlag");
            set => Preferences.Set("CookiePolicyFlag", value);
        }
        /// <summary>
        /// Stored under its own key and, like CookiePolicyFlag, left untouched by the login and
        /// logout paths.
        /// </summary>
        public static bool IsNewPolicyAccept
        {
            get => Preferences.ContainsKey("NewCookiePolicyFlag");
            set => Preferences.Set("NewCookiePolicyFlag", value);
        }
        public string AppUpdateVersion;
        public string AppUpdateUrl;
        public bool IsAppUpdateAvailable;
        /// <summary>
        /// Fetches the user record and copies each field that differs onto the live profile,
        /// returning whether anything changed. A null response returns false with no change.
        /// SaveProfile is called only inside the Permissions branch, so when Permissions is null
        /// the changes stay in memory and the method can still return true.
        /// </summary>
        public static async Task<Boolean> UpdateUserProfile()
        {
            Logger.o.Info("AuthService.UpdateUserProfile");
            bool hasUpdates = false;
            var userProfile = await ApiHelper.GetUserDealerInfoAsync();
            if (userProfile == null)
            {
                return false;
            }

            // Edits the profile that AuthService.I holds, so SaveProfile below writes these
            // changes.
            var _callBackinfo = AuthService.I.UserProfile;
            if (userProfile.UserLoginName != _callBackinfo.UserLoginName)
            {
                hasUpdates = true;
                _callBackinfo.UserLoginName = userProfile.UserLoginName;
            }
            if (userProfile.UserName_CN != _callBackinfo.UserName_CN)
            {
                hasUpdates = true;
                _callBackinfo.UserName_CN = userProfile.UserName_CN;
            }
            if (userProfile.UserName_EN != _callBackinfo.UserName_EN)
            {
                hasUpdates = true;
                _callBackinfo.UserName_EN = userProfile.UserName_EN;
            }
            // The server's Mobile field maps to PhoneNumber, which SaveProfile stores under
            // "Mobile".
            if (userProfile.Mobile != _callBackinfo.PhoneNumber)
            {
                hasUpdates = true;
                _callBackinfo.PhoneNumber = userProfile.Mobile;
            }
            if (userProfile.Email != _callBackinfo.Email)
            {
                hasUpdates = true;
                _callBackinfo.Email = userProfile.Email;
            }

            // Dealer names are compared only when MainDealer is present; otherwise the stored
            // names are kept.
            if (userProfile.MainDealer != null)
            {
                if (userProfile.MainDealer.DealerName_CN != _callBackinfo.DealerName_CN)
                {
                    hasUpdates = true;
                    _callBackinfo.DealerName_CN = userProfile.MainDealer.DealerName_CN;
                }
                if (userProfile.MainDealer.DealerName_EN != _callBackinfo.DealerName_EN)
                {
                    hasUpdates = true;
                    _callBackinfo.DealerName_EN = userProfile.MainDealer.DealerName_EN;
                }
            }



            // Each flag is rebuilt from scratch, so a permission missing from the list becomes
            // false and the server list fully replaces the stored flags. Example: stored
            // WorkOrderView true with a list holding only "WorkOrderCreate" turns WorkOrderView
            // false and WorkOrderCreate true, and sets hasUpdates.
            if (userProfile.Permissions != null)
            {
                bool WarrantyCardManagement = false;
                bool WorkOrderAssign = false;
                bool WorkOrderCreate = false;
                bool WorkOrderExecute = false;
                bool WorkOrderView = false;
                bool EquipmentlMenu = false;
                bool EquipmentBind = false;
                bool EquipmentBindRequestList = false;
                bool EquipmentEdit = false;
                bool EquipmentManage = false;
                bool EquipmentUnBindList = false;
                bool EquipmentUnbind = false;
                bool EquipmentbindApproval = false;
                bool MenuEBook = false;
                bool MenuServiceManual = false;
                bool MenuMachineEBook = false;
                bool MenuPartsEBook = false;
                bool MenuPeriodParts = false;
                bool EbookPDFDownLoad = false;
                bool MenuServiceManualSearch = false;
                bool MenuServiceLetter = false;

                // Matching is exact and case-sensitive; unknown names are ignored, and a repeated
                // name sets the same flag again.
                foreach (String item in userProfile.Permissions)
                {
                    switch (item)
                    {
                        case "WarrantyCardManagement":
                            WarrantyCardManagement = true;
                            break;
                        case "WorkOrderAssign":
                            WorkOrderAssign = true;
                            break;
                        case "WorkOrderCreate":
                            WorkOrderCreate = true;
                            break;
                        case "WorkOrderExecute":
                            WorkOrderExecute = true;
                            break;
                        case "WorkOrderView":
                            WorkOrderView = true;
                            break;
                        case "EquipmentlMenu":
                            EquipmentlMenu = true;
                            break;
                        case "EquipmentBind":
                            EquipmentBind = true;
                            break;
                        case "EquipmentBindRequestList":
                            EquipmentBindRequestList = true;
                            break;
                        case "EquipmentEdit":
                            EquipmentEdit = true;
                            break;
                        case "EquipmentManage":
                            EquipmentManage = true;
                            break;
                        case "EquipmentUnBindList":
                            EquipmentUnBindList = true;
                            break;
                        case "EquipmentUnbind":
                            EquipmentUnbind = true;
                            break;
                        case "EquipmentbindApproval":
                            EquipmentbindApproval = true;
                            break;
                        case "MenuEBook":
                            MenuEBook = true;
                            break;
                        case "MenuServiceManual":
                            MenuServiceManual = true;
                            break;
                        case "MenuMachineEBook":
                            MenuMachineEBook = true;
                            break;
                        case "MenuPartsEBook":
                            MenuPartsEBook = true;
                            break;
                        case "MenuPeriodParts":
                            MenuPeriodParts = true;
                            break;
                        case "EbookPDFDownLoad":
                            EbookPDFDownLoad = true;
                            break;
                        case "MenuServiceManualSearch":
                            MenuServiceManualSearch = true;
                            break;
                        case "MenuServiceLetter":
                            MenuServiceLetter = true;
                            break;
                    }
                }

                if (WarrantyCardManagement != _callBackinfo.WarrantyCardManagement)
                {
                    hasUpdates = true;
                    _callBackinfo.WarrantyCardManagement = WarrantyCardManagement;
                }
                if (WorkOrderAssign != _callBackinfo.WorkOrderAssign)
                {
                    hasUpdates = true;
                    _callBackinfo.WorkOrderAssign = WorkOrderAssign;
                }
                if (WorkOrderCreate != _callBackinfo.WorkOrderCreate)
                {
                    hasUpdates = true;
                    _callBackinfo.WorkOrderCreate = WorkOrderCreate;
                }
                if (WorkOrderExecute != _callBackinfo.WorkOrderExecute)
                {
                    hasUpdates = true;
                    _callBackinfo.WorkOrderExecute = WorkOrderExecute;
                }
                if (WorkOrderView != _callBackinfo.WorkOrderView)
                {
                    hasUpdates = true;
                    _callBackinfo.WorkOrderView = WorkOrderView;
                }
                if (EquipmentlMenu != _callBackinfo.EquipmentlMenu)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentlMenu = EquipmentlMenu;
                }
                if (EquipmentBind != _callBackinfo.EquipmentBind)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentBind = EquipmentBind;
                }
                if (EquipmentBindRequestList != _callBackinfo.EquipmentBindRequestList)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentBindRequestList = EquipmentBindRequestList;
                }
                if (EquipmentEdit != _callBackinfo.EquipmentEdit)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentEdit = EquipmentEdit;
                }
                if (EquipmentManage != _callBackinfo.EquipmentManage)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentManage = EquipmentManage;
                }
                if (EquipmentUnBindList != _callBackinfo.EquipmentUnBindList)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentUnBindList = EquipmentUnBindList;
                }
                if (EquipmentUnbind != _callBackinfo.EquipmentUnbind)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentUnbind = EquipmentUnbind;
                }
                if (EquipmentbindApproval != _callBackinfo.EquipmentbindApproval)
                {
                    hasUpdates = true;
                    _callBackinfo.EquipmentbindApproval = EquipmentbindApproval;
                }
                if (MenuEBook != _callBackinfo.MenuEBook)
                {
                    hasUpdates = true;
                    _callBackinfo.MenuEBook = MenuEBook;
                }
                if (MenuServiceManual != _callBackinfo.MenuServiceManual)
                {
                    hasUpdates = true;
                    _callBackinfo.MenuServiceManual = MenuServiceManual;
                }
                if (MenuMachineEBook != _callBackinfo.MenuMachineEBook)
                {
                    hasUpdates = true;
                    _callBackinfo.MenuMachineEBook = MenuMachineEBook;
                }
                if (MenuPartsEBook != _callBackinfo.MenuPartsEBook)
                {
                    hasUpdates = true;
                    _callBackinfo.MenuPartsEBook = MenuPartsEBook;
                }
                if (MenuPeriodParts != _callBackinfo.MenuPeriodParts)
                {
                    hasUpdates = true;
                    _callBackinfo.MenuPeriodParts = MenuPeriodParts;
                }
                if (EbookPDFDownLoad != _callBackinfo.EbookPDFDownLoad)
                {
                    hasUpdates = true;
                    _callBackinfo.EbookPDFDownLoad = EbookPDFDownLoad;
                }
                if (MenuServiceManualSearch != _callBackinfo.MenuServiceManualSearch)
                {
                    hasUpdates = true;
                    _callBackinfo.MenuServiceManualSearch = MenuServiceManualSearch;
                }
                if (MenuServiceLetter != _callBackinfo.MenuServiceLetter)
                {
                    hasUpdates = true;
                    _callBackinfo.MenuServiceLetter = MenuServiceLetter;
                }
                // HaveLoggedApp comes straight from the response, but is compared only when
                // Permissions is present.
                if (userProfile.HaveLoggedApp != _callBackinfo.HaveLoggedApp)
                {
                    hasUpdates = true;
                    _callBackinfo.HaveLoggedApp = userProfile.HaveLoggedApp;
                }
                // Saved only when something changed, which also re-applies the redirect base URL.
                if (hasUpdates)
                {
                    AuthService.I.SaveProfile();
                }
            }
            return hasUpdates;
        }
    }
}
