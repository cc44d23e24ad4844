/*
 * Static helpers shared by the app's pages: they build sign-in, sign-out and web page URLs, read
 * role flags from the signed-in user's profile, save work-order and picture state as JSON in
 * Xamarin.Essentials Preferences, and move fault pictures between the server and local files.
 * Offline work runs in two steps. While the offline-operation flag is set, CopyFinishedSegHistory
 * and UploadPictures add Operation records to QueueHelper instead of calling ApiHelper. Later,
 * TrySetOnlineMode or TryUploadOfflineData replays that queue through PerformAllOperations inside
 * a progress popup. Three semaphores keep the mode switches and the manual upload from running
 * twice at once, and the Get...DataStore getters return shared stores only after
 * InitializeDataStore has run.
 */
using ExifLib;
using Newtonsoft.Json;
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.PlatformServices;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Views;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.MessagingCenter;

namespace QuadaFen.Util
{
    public static class Utility
    {
        /// <summary>
        /// Guards TrySetOfflineMode. Each of the three semaphores starts with one free slot and is
        /// taken with Wait(0), so a call made while another is still running returns false at once
        /// instead of waiting.
        /// </summary>
        private static SemaphoreSlim offlineSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Guards TrySetOnlineMode. It is separate from uploadSemaphore, so an online switch and a
        /// manual upload can be in progress at the same time.
        /// </summary>
        private static SemaphoreSlim onlineSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Guards TryUploadOfflineData.
        /// </summary>
        private static SemaphoreSlim uploadSemaphore = new SemaphoreSlim(1);
        private const string LocationTemplate = "Latitude: {0}, Longitude: {1}, Altitude: {2}";
        /// <summary>
        /// These store instances are created by InitializeDataStore and stay null until it runs.
        /// The matching getters below never assign them, so before that each getter call yields a
        /// separate new store.
        /// </summary>
        private static FirstLoginDataStore firstLoginDataStore;
        private static EquipmentDataStore equipmentDataStore;
        private static NoticesDataStore noticesDataStore;
        private static WarrantyCardDataStore warrantyCardDataStore;
        private static WorkOrderDataStore workOrderDataStore;
        private static ServiceDepartmentDataStore serviceDepartmentDataStore;
        private static ServiceMemberDataStore serviceMemberDataStore;
        /// <summary>
        /// Both flags live only in memory, unlike the Preferences-backed flags further down, so
        /// they are false again whenever the process restarts.
        /// </summary>
        private static bool returnFromMultipleSelectionPageFlag;
        private static bool needRefreshFirstLoginViewModel;
        /// <summary>
        /// Callback handed to PopupActivity.DisplayAsync to replay the offline queue. The lambda is
        /// async, so the Action itself returns at its first await. The upload outcome reaches the
        /// popup only through popup.SetResult at the end of PerformAllOperations.
        /// </summary>
        private static Action<PopupActivity> UploadData = async (popup) =>
        {
            await Utility.PerformAllOperations(popup);
        };

        /// <summary>
        /// Builds the sign-in URL from Config.LoginUrl, the theme and the current UI culture. The
        /// first parameter is joined with '&amp;', so the base URL must already hold a query
        /// string. For culture en-US in light mode the added tail is &amp;AppModel= followed by
        /// Config.AppModelLight, then &amp;lang=en-US.
        /// </summary>
        public static string GetLoginURL()
        {
            Logger.o.Info("Utility.GetLoginURL");
            // The culture name, such as en-US or zh-CN, is passed as is; no mapping to server
            // language codes happens here.
            string locale = CultureInfo.CurrentUICulture.Name;
            string appModel;
            var loginUrl = Config.LoginUrl;
            // Only LightMode selects the light model; any other display mode falls into the dark
            // branch.
            if (ThemeService.Mode.LightMode == ThemeService.I.CurrentDisplayMode)
            {
                appModel = Config.AppModelLight;
            }
            else
            {
                appModel = Config.AppModelDark;
            }
            return loginUrl + "&AppModel=" + appModel + "&lang=" + locale;
        }

        /// <summary>
        /// Uses the same theme and culture choice as GetLoginURL, but opens the query with '?' and
        /// uses the parameter names appModel and language instead of AppModel and lang.
        /// </summary>
        public static string GetLogoutURL()
        {
            Logger.o.Info("Utility.GetLogoutURL");
            string locale = CultureInfo.CurrentUICulture.Name;
            string appModel;
            var logoutUrl = Config.LogoutUrl;
            if (ThemeService.Mode.LightMode == ThemeService.I.CurrentDisplayMode)
            {
                appModel = Config.AppModelLight;
            }
            else
            {
                appModel = Config.AppModelDark;
            }
            return logoutUrl + "?appModel=" + appModel + "&language=" + locale;
        }

        /// <summary>
        /// Returns whatever the last SetNeedRefreshFirstLoginViewModel call stored, or false if
        /// none has run in this process.
        /// </summary>
        public static bool GetNeedRefreshFirstLoginViewModel()
        {
            Logger.o.Info("Utility.GetNeedRefreshFirstLoginViewModel");
            return needRefreshFirstLoginViewModel;
        }

        public static void SetNeedRefreshFirstLoginViewModel(bool flag)
        {
            Logger.o.Info("Utility.SetNeedRefreshFirstLoginViewModel");
            needRefreshFirstLoginViewModel = flag;
        }

        /// <summary>
        /// Returns the in-memory flag set by SetReturnFromMultipleSelectionPageFlag, which is false
        /// until it is first set in this process.
        /// </summary>
        public static bool GetReturnFromMultipleSelectionPageFlag()
        {
            Logger.o.Info("Utility.GetFirstLoginFlag");
            return returnFromMultipleSelectionPageFlag;
        }

        public static void SetReturnFromMultipleSelectionPageFlag(bool flag)
        {
            Logger.o.Info("Utility.GetFirstLoginFlag");
            returnFromMultipleSelectionPageFlag = flag;
        }

        /// <summary>
        /// Returns the shared store once InitializeDataStore has run. Before that it builds and
        /// returns a throwaway instance without keeping it, so two calls give two different stores;
        /// the other Get...DataStore methods follow the same rule.
        /// </summary>
        public static FirstLoginDataStore GetFirstLoginDataStore()
        {
            Logger.o.Info("Utility.GetFirstLoginDataStore");
            return firstLoginDataStore ?? new FirstLoginDataStore();
        }
        public static EquipmentDataStore GetEquipmentDataStore()
        {
            Logger.o.Info("Utility.GetEquipmentDataStore");
            return equipmentDataStore ?? new EquipmentDataStore();
        }
        public static NoticesDataStore GetNotificationDataStore()
        {
            Logger.o.Info("Utility.GetNotificationDataStore");
            return noticesDataStore ?? new NoticesDataStore();
        }

        public static WarrantyCardDataStore GetWarrantyCardDataStore()
        {
            return warrantyCardDataStore ?? new WarrantyCardDataStore();
        }

        public static WorkOrderDataStore GetWorkOrderDataStore()
        {
            return workOrderDataStore ?? new WorkOrderDataStore();
        }

        public static ServiceDepartmentDataStore GetServiceDepartmentDataStore()
        {
            return serviceDepartmentDataStore ?? new ServiceDepartmentDataStore();
        }

        public static ServiceMemberDataStore GetServiceMemberDataStore()
        {
            return serviceMemberDataStore ?? new ServiceMemberDataStore();
        }

        /// <summary>
        /// Unlike the plain getters, this creates the warranty card store and keeps it in the field
        /// when it is still null, so later calls and GetWarrantyCardDataStore see that same
        /// instance.
        /// </summary>
        public static async Task<Models.WarrantyCard> GetWarrantyCardByMachineNo(string MachineNo)
        {
            if (warrantyCardDataStore != null)
            {
                return await warrantyCardDataStore.GetItemByMachineNoAsync(MachineNo);
            }
            else
            {
                warrantyCardDataStore = new WarrantyCardDataStore();
                return await warrantyCardDataStore.GetItemByMachineNoAsync(MachineNo);
            }
        }


        /// <summary>
        /// Copy finished seg history.
        /// </summary>
        public static async Task<Boolean> CopyFinishedSegHistory(String source,String dest)
        {
            Logger.o.Info("Utility.CopyFinishedSegHistory");
            SegDto dto = new SegDto();
            dto.SourceSegNo = source;
            dto.DestinationSegNo = dest;
            // In offline operation mode the copy request is queued and true is returned at once,
            // without contacting the server. PerformAllOperations later sends the same SegDto and
            // puts it back in the queue if that call fails. Online, the result is whatever
            // ApiHelper.CopyFinishedSegHistory returns.
            if(GetOffLineOperationModeFlag())
            {
                QueueHelper.Enqueue(new Operation { Type = "CopyFinishedSegHistory", SegDto = dto });
                return true;
            }
            return await ApiHelper.CopyFinishedSegHistory(dto);
        }

        /// <summary>
        /// Each role check reads one flag from AuthService.I.UserProfile at call time and caches
        /// nothing, so the answer follows whatever profile the auth service currently holds.
        /// </summary>
        public static bool HasWorkOrderCreateRole()
        {
            return AuthService.I.UserProfile.WorkOrderCreate;
        }

        public static bool HasWorkOrderAssignRole()
        {
            return AuthService.I.UserProfile.WorkOrderAssign;
        }

        public static bool HasWorkOrderExecuteRole()
        {
            return AuthService.I.UserProfile.WorkOrderExecute;
        }

        public static bool HasWorkOrderViewRole()
        {
            return AuthService.I.UserProfile.WorkOrderView;
        }

        public static bool HasWarrantyCardViewRole()
        {
            return AuthService.I.UserProfile.WarrantyCardManagement;
        }

        public static bool HasEBookViewRole()
        {
            return AuthService.I.UserProfile.MenuEBook;
        }

        public static bool HasServiceLetterRole()
        {
            return AuthService.I.UserProfile.MenuServiceLetter;
        }

        public static bool HasServiceManualViewRole(){
            return AuthService.I.UserProfile.MenuServiceManual;
        }


        public static bool HasEqptMgmtViewRole()
        {
            return AuthService.I.UserProfile.EquipmentlMenu;
        }


        public static bool HasEquipmentBindRole()
        {
            return AuthService.I.UserProfile.EquipmentBind;
        }

        public static bool HasEquipmentBindRequestListRole()
        {
            return AuthService.I.UserProfile.EquipmentBindRequestList;
        }

        public static bool HasEquipmentEditRole()
        {
            return AuthService.I.UserProfile.EquipmentEdit;
        }

        public static bool HasEquipmentManageRole()
        {
            return AuthService.I.UserProfile.EquipmentManage;
        }

        public static bool HasEquipmentUnBindListRole()
        {
            return AuthService.I.UserProfile.EquipmentUnBindList;
        }



        public static bool HasEquipmentUnbindRole()
        {
            return AuthService.I.UserProfile.EquipmentUnbind;
        }



        public static bool HasEquipmentbindApprovalRole()
        {
            return AuthService.I.UserProfile.EquipmentbindApproval;
        }


        public static bool HasMenuMachineEBookViewRole(){
            return AuthService.I.UserProfile.MenuMachineEBook;
        }
        public static bool HasMenuPartsEBookViewRole(){
            return AuthService.I.UserProfile.MenuPartsEBook;
        }
        public static bool HasMenuPeriodPartsViewRole(){
            return AuthService.I.UserProfile.MenuPeriodParts;
        }
        public static bool HasEbookPDFDownLoadViewRole(){
            return AuthService.I.UserProfile.EbookPDFDownLoad;
        }
        public static bool HasMenuServiceManualSearchViewRole(){
            return AuthService.I.UserProfile.MenuServiceManualSearch;
        }

        /// <summary>
        /// True only when the IsOffLineOperationMode preference exists and is true. This is the
        /// offline working mode that makes several methods here queue or skip server calls, and it
        /// is stored apart from the IsOffline preference below.
        /// </summary>
        public static bool GetOffLineOperationModeFlag()
        {
            return Preferences.ContainsKey("IsOffLineOperationMode") && Preferences.Get("IsOffLineOperationMode", false);
        }

        /// <summary>
        /// Stores the separate IsOffline preference. TrySetOnlineMode clears it together with the
        /// operation-mode flag.
        /// </summary>
        public static void SetIsOfflineFlag(bool flag)
        {
            Preferences.Set("IsOffline", flag);
        }

        public static bool GetIsOfflineFlag()
        {
            // Reads IsOffline back; an absent key counts as false.
            return Preferences.ContainsKey("IsOffline") && Preferences.Get("IsOffline", false);
        }

        public static void SetOffLineOperationModeFlag(bool flag)
        {
            
            Preferences.Set("IsOffLineOperationMode", flag);
        }

        /// <summary>
        /// The counter is kept in Preferences, so it survives restarts; GetCurrentExecutingCounter
        /// yields 0 when it was never set.
        /// </summary>
        public static void SetCurrentExecutingCounter(int count)
        {
            Preferences.Set("ExecutingCounter", count);
        }
        public static int GetCurrentExecutingCounter()
        {
            return Preferences.Get("ExecutingCounter", 0);
        }

        /// <summary>
        /// Appends to the JSON list stored under OriginalSegNo, creating the list on first use.
        /// Duplicates are kept, and each call reads, deserializes and rewrites the whole list.
        /// </summary>
        public static void AddOriginalSegnoList(string originalSegNo)
        {
            List<string> originalSegNoList = GetOriginalSegnoList();
            if (originalSegNoList == null)
            {
                originalSegNoList = new List<string>();
                originalSegNoList.Add(originalSegNo);
                SetOriginalSegnoList(originalSegNoList);
                return;
            }
            originalSegNoList.Add(originalSegNo);
            SetOriginalSegnoList(originalSegNoList);
        }

        /// <summary>
        /// Returns null, not an empty list, when nothing has been stored yet.
        /// </summary>
        public static List<string> GetOriginalSegnoList()
        {
            String stringValue = Preferences.Get("OriginalSegNo", null);
            if (stringValue != null)
            {
                return JsonConvert.DeserializeObject<List<string>>(stringValue);
            }
            return null;
        }

        public static void SetOriginalSegnoList(List<string> originalSegNoList)
        {
            string stringValue = JsonConvert.SerializeObject(originalSegNoList);
            Preferences.Set("OriginalSegNo", stringValue);
        }

        /// <summary>
        /// This backup pair uses the work order number itself as the Preferences key, one entry per
        /// order, unlike the shared FaultPictures and ViewPictures maps. A null number returns null
        /// here, while the setter passes its key straight to Preferences.Set.
        /// </summary>
        public static FaultPictures GetFaultPicturesFromPreferenceBackup(string workOrderNo)
        {
            if (workOrderNo == null)
            {
                return null;
            }
            String stringValue = Preferences.Get(workOrderNo, null);
            if (stringValue != null)
            {
                return JsonConvert.DeserializeObject<FaultPictures>(stringValue);
            }
            return null;
        }
        public static void SetFaultPicturesToPreferenceBackup(string workOrderNo, FaultPictures faultPictures)
        {
            string stringValue = JsonConvert.SerializeObject(faultPictures);
            Preferences.Set(workOrderNo, stringValue);
        }

        /// <summary>
        /// Saves a filtered copy of one work order's pictures into the JSON dictionary kept under
        /// the ViewPictures key. The copy keeps OrderSegNo and only those slots whose HasPicture is
        /// true; every other slot becomes null.
        /// </summary>
        public static void SetViewPicturesToPreference(string workOrderNo, FaultPictures faultPictures)
        {
            Logger.o.Info("Utility.SetViewPicturesToPreference");
            if (faultPictures == null)
            {
                return;
            }
            // The new FaultPictures shares its PictureInfo objects with the argument rather than
            // cloning them, so later changes to those objects before serialization would show in
            // both.
            FaultPictures pic = new FaultPictures {
                OrderSegNo = faultPictures.OrderSegNo,
                WholeMachine = faultPictures.WholeMachine == null ? null : (faultPictures.WholeMachine.HasPicture ? faultPictures.WholeMachine : null),
                WorkingHour = faultPictures.WorkingHour == null ? null : (faultPictures.WorkingHour.HasPicture ? faultPictures.WorkingHour : null),
                RepairingSpot = faultPictures.RepairingSpot == null ? null : (faultPictures.RepairingSpot.HasPicture ? faultPictures.RepairingSpot : null),
                RepairingPartsOverview = faultPictures.RepairingPartsOverview == null ? null : (faultPictures.RepairingPartsOverview.HasPicture ? faultPictures.RepairingPartsOverview : null),
                OldPartsTag = faultPictures.OldPartsTag == null ? null : (faultPictures.OldPartsTag.HasPicture ? faultPictures.OldPartsTag : null),
                NewPartsTag = faultPictures.NewPartsTag == null ? null : (faultPictures.NewPartsTag.HasPicture ? faultPictures.NewPartsTag : null),
                FinalDisassemblyOverview = faultPictures.FinalDisassemblyOverview == null ? null : (faultPictures.FinalDisassemblyOverview.HasPicture ? faultPictures.FinalDisassemblyOverview : null),
                ComponentPartsPlate = faultPictures.ComponentPartsPlate == null ? null : (faultPictures.ComponentPartsPlate.HasPicture ? faultPictures.ComponentPartsPlate : null),
                WitnessInformation = faultPictures.WitnessInformation == null ? null : (faultPictures.WitnessInformation.HasPicture ? faultPictures.WitnessInformation : null),
                EnginePlate = faultPictures.EnginePlate == null ? null : (faultPictures.EnginePlate.HasPicture ? faultPictures.EnginePlate : null),
                CustomerWithWarrantyCard = faultPictures.CustomerWithWarrantyCard == null ? null : (faultPictures.CustomerWithWarrantyCard.HasPicture ? faultPictures.CustomerWithWarrantyCard : null),
                ScenePhoto = faultPictures.ScenePhoto == null ? null : (faultPictures.ScenePhoto.HasPicture ? faultPictures.ScenePhoto : null)
            };

            // The whole map is read, changed and written back. An existing entry for the same work
            // order is replaced, and entries for other orders are kept.
            if (Preferences.ContainsKey("ViewPictures"))
            {
                string stringValue = Preferences.Get("ViewPictures", null);

                Dictionary<String,FaultPictures> pictures = JsonConvert.DeserializeObject<Dictionary<String, FaultPictures>>(stringValue);
                pictures[workOrderNo] = pic;

                string pic_string = JsonConvert.SerializeObject(pictures);
                Preferences.Set("ViewPictures", pic_string);
            }
            else
            {
                string pic_string = JsonConvert.SerializeObject(new Dictionary<String, FaultPictures> { { workOrderNo, pic } });
                Preferences.Set("ViewPictures", pic_string);
            }
        }

        /// <summary>
        /// Uses the same filtering as SetViewPicturesToPreference but writes into the separate
        /// FaultPictures map, so a work order can have a different entry in each map.
        /// </summary>
        public static void SetFaultPicturesToPreference(string workOrderNo,FaultPictures faultPictures)
        {
            Logger.o.Info("Utility.SetFaultPicturesToPreference");
            if (faultPictures == null)
            {
                return;
            }
            FaultPictures pic = new FaultPictures {
                OrderSegNo = faultPictures.OrderSegNo,
                WholeMachine = faultPictures.WholeMachine == null ? null : (faultPictures.WholeMachine.HasPicture ? faultPictures.WholeMachine : null),
                WorkingHour = faultPictures.WorkingHour == null ? null : (faultPictures.WorkingHour.HasPicture ? faultPictures.WorkingHour : null),
                RepairingSpot = faultPictures.RepairingSpot == null ? null : (faultPictures.RepairingSpot.HasPicture ? faultPictures.RepairingSpot : null),
                RepairingPartsOverview = faultPictures.RepairingPartsOverview == null ? null : (faultPictures.RepairingPartsOverview.HasPicture ? faultPictures.RepairingPartsOverview : null),
                OldPartsTag = faultPictures.OldPartsTag == null ? null : (faultPictures.OldPartsTag.HasPicture ? faultPictures.OldPartsTag : null),
                NewPartsTag = faultPictures.NewPartsTag == null ? null : (faultPictures.NewPartsTag.HasPicture ? faultPictures.NewPartsTag : null),
                FinalDisassemblyOverview = faultPictures.FinalDisassemblyOverview == null ? null : (faultPictures.FinalDisassemblyOverview.HasPicture ? faultPictures.FinalDisassemblyOverview : null),
                ComponentPartsPlate = faultPictures.ComponentPartsPlate == null ? null : (faultPictures.ComponentPartsPlate.HasPicture ? faultPictures.ComponentPartsPlate : null),
                WitnessInformation = faultPictures.WitnessInformation == null ? null : (faultPictures.WitnessInformation.HasPicture ? faultPictures.WitnessInformation : null),
                EnginePlate = faultPictures.EnginePlate == null ? null : (faultPictures.EnginePlate.HasPicture ? faultPictures.EnginePlate : null),
                CustomerWithWarrantyCard = faultPictures.CustomerWithWarrantyCard == null ? null : (faultPictures.CustomerWithWarrantyCard.HasPicture ? faultPictures.CustomerWithWarrantyCard : null),
                ScenePhoto = faultPictures.ScenePhoto == null ? null : (faultPictures.ScenePhoto.HasPicture ? faultPictures.ScenePhoto : null)
            };

            // As with ViewPictures, the first save creates the map with a single entry and later
            // saves merge into it.
            if (Preferences.ContainsKey("FaultPictures"))
            {
                string stringValue = Preferences.Get("FaultPictures", null);

                Dictionary<String,FaultPictures> pictures = JsonConvert.DeserializeObject<Dictionary<String, FaultPictures>>(stringValue);
                pictures[workOrderNo] = pic;

                string pic_string = JsonConvert.SerializeObject(pictures);
                Preferences.Set("FaultPictures", pic_string);
            }
            else
            {
                string pic_string = JsonConvert.SerializeObject(new Dictionary<String, FaultPictures> { {workOrderNo, pic } });
                Preferences.Set("FaultPictures", pic_string);
            }
        }

        /// <summary>
        /// Returns null when the FaultPictures map does not exist or has no entry for the work
        /// order.
        /// </summary>
        public static FaultPictures GetFaultPicturesFromPreference(string workOrderNo)
        {
            Logger.o.Info("Utility.GetFaultPicturesFromPreference");
            if (Preferences.ContainsKey("FaultPictures"))
            {
                String stringValue = Preferences.Get("FaultPictures", null);
                Dictionary<String, FaultPictures> pictures = JsonConvert.DeserializeObject<Dictionary<String, FaultPictures>>(stringValue);
                if (pictures.ContainsKey(workOrderNo))
                {
                    return pictures[workOrderNo];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Reads the ViewPictures map filled by SetViewPicturesToPreference, giving null when the
        /// map or the entry is absent.
        /// </summary>
        public static FaultPictures GetViewPicturesFromPreference(string workOrderNo)
        {
            Logger.o.Info("Utility.GetViewPicturesFromPreference");
            if (Preferences.ContainsKey("ViewPictures"))
            {
                String stringValue = Preferences.Get("ViewPictures", null);
                Dictionary<String, FaultPictures> pictures = JsonConvert.DeserializeObject<Dictionary<String, FaultPictures>>(stringValue);
                if (pictures.ContainsKey(workOrderNo))
                {
                    return pictures[workOrderNo];
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// The executing list is stored as one JSON array. Reading it back gives an empty list when
        /// the key is absent, and null only if null itself was serialized.
        /// </summary>
        public static void SetExecutingWorkOrderList(IEnumerable<WorkOrder> workOrderList)
        {
            string stringValue = JsonConvert.SerializeObject(workOrderList);
            Preferences.Set("ExecutingWorkOrderList", stringValue);
        }

        public static IEnumerable<WorkOrder> GetExecutingWorkOrderList()
        {
            if (Preferences.ContainsKey("ExecutingWorkOrderList"))
            {
                String stringValue = Preferences.Get("ExecutingWorkOrderList", null);
                return JsonConvert.DeserializeObject<IEnumerable<WorkOrder>>(stringValue);
            }
            else
            {
                return new List<WorkOrder>();
            }
        }

        public static void SetCurrentSegments(List<WorkOrderSegment> workOrder)
        {
            string stringValue = JsonConvert.SerializeObject(workOrder);
            Preferences.Set("CurrentSegments", stringValue);
        }

        /// <summary>
        /// Unlike GetExecutingWorkOrderList, this returns null rather than an empty list when no
        /// segments were saved.
        /// </summary>
        public static List<WorkOrderSegment> GetCurrentSegments()
        {
            String stringValue = Preferences.Get("CurrentSegments", null);
            if (stringValue != null)
            {
                return JsonConvert.DeserializeObject<List<WorkOrderSegment>>(stringValue);
            }
            return null;
        }

        public static void SetCurrentWorkOrder(WorkOrder workOrder)
        {
            string stringValue = JsonConvert.SerializeObject(workOrder);
            Preferences.Set("CurrentWorkOrder", stringValue);
        }

        /// <summary>
        /// Returns null when no current work order has been saved; otherwise it returns a fresh
        /// object deserialized on each call, so changes to it are not kept until
        /// SetCurrentWorkOrder is called again.
        /// </summary>
        public static WorkOrder GetCurrentWorkOrder()
        {
            if (Preferences.ContainsKey("CurrentWorkOrder"))
            {
                String stringValue = Preferences.Get("CurrentWorkOrder", null);
                return JsonConvert.DeserializeObject<WorkOrder>(stringValue);
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Only full internet access counts. NetworkAccess values such as Local or
        /// ConstrainedInternet return false.
        /// </summary>
        public static bool IsNetworkAccessable()
        {
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Replays queued offline operations in dequeue order. If one fails, it is put back with
        /// Enqueue and the loop stops, so later operations wait for the next run. Types that match
        /// none of the three branches are dequeued and dropped. With an empty queue the loop never
        /// runs and the result is true.
        /// </summary>
        public static async Task<bool> PerformAllOperations(PopupActivity popup)
        {
            Logger.o.Info("Utility.PerformAllOperations");
            popup.UpdateProgress(0);
            bool result = true;
            int count = 0;
            // totalCount is taken once before the loop, so the count of queued items at the start
            // is the denominator for every progress step.
            int totalCount = QueueHelper.Count();
            while (!QueueHelper.IsEmpty())
            {
                var operation = QueueHelper.Dequeue();

                // UploadPictures and CopyFinishedSegHistory operations are enqueued by methods of
                // this class, and their Type strings must match these comparisons exactly.
                if (operation.Type.Equals("UpdateWorkOrderSegment"))
                {
                    if (!await ApiHelper.UpdateSegmentItem(operation.SegmentChangeHistory))
                    {
                        result = false;
                        QueueHelper.Enqueue(operation);
                        Logger.o.Info("Utility.PerformAllOperations.UpdateSegmentItem Faild");
                        break;
                    }
                }
                else if(operation.Type.Equals("UploadPictures"))
                {
                    // The pictures of one UploadPictures operation succeed or fail together. On a
                    // failure the whole operation is queued again, including pictures already
                    // sent, which are uploaded again on the next run. A picture whose file no
                    // longer exists counts as a failure.
                    foreach( PictureDto p in operation.Pictures)
                    {
                        if(File.Exists(p.Path))
                        {
                            if(! await ApiHelper.UploadPicture(p))
                            {
                                result = false;
                                break;
                            }
                        }else
                        {
                            result = false;
                            break;
                        }
                    }
                    if(!result)
                    {
                        QueueHelper.Enqueue(operation);
                        Logger.o.Info("Utility.PerformAllOperations.UploadPicture Faild");
                        break;
                    }
                }
                else if(operation.Type.Equals("CopyFinishedSegHistory"))
                {
                    if(! await ApiHelper.CopyFinishedSegHistory(operation.SegDto))
                    {
                        result = false;
                        QueueHelper.Enqueue(operation);
                        Logger.o.Info("Utility.PerformAllOperations.CopyFinishedSegHistory Faild");
                        break;
                    }
                    Logger.o.Info("Utility.PerformAllOperations.CopyFinishedSegHistory Succeed");
                }
                

                count += 1;
                // Progress uses the count before this item. With 4 queued operations the values
                // reported are 0, 0.25, 0.5 and 0.75, and 100 is passed after the loop.
                double progress = (double)(count - 1) / (double)totalCount;
                popup.UpdateProgress(progress);
            }
            popup.UpdateProgress(100);
            // SetResult hands the outcome to the popup; the UploadData callback depends on this
            // because an Action cannot return a value.
            popup.SetResult(result);
            return result;
        }

        /// <summary>
        /// This is async void, so callers cannot await it and it returns before the server has
        /// switched language. Only exactly zh-CN, zh-TW or zh-HK select zh-Hans; every other
        /// culture, including other zh cultures, selects en. The culture name is saved as Language
        /// only after ChangeLanguage completes without throwing, and IsLanguageChanged later
        /// compares against that value.
        /// </summary>
        public static async void InitializeCultureInfo()
        {
            // cannot acquire the value of language code preference,use the real locale
            string languageCode = CultureInfo.CurrentUICulture.Name;
            try
            {
                if (languageCode.Equals("zh-CN") || languageCode.Equals("zh-TW") || languageCode.Equals("zh-HK"))
                {                    
                    await ApiHelper.ChangeLanguage("zh-Hans");
                }
                else
                {
                    await ApiHelper.ChangeLanguage("en");
                }
                Logger.o.Info("Utility.InitializeCultureInfo: " + languageCode + " ");
                Preferences.Set("Language", languageCode);

            }
            catch (Exception e)
            {
                Logger.o.Info("Utility.InitializeCultureInfo: " + languageCode + " " + e.Message);
            }
        }

        /// <summary>
        /// If a Language value was saved and differs from the current UI culture name, a toast is
        /// shown and the user is logged out. With no saved value or an empty one, nothing happens.
        /// </summary>
        public static async Task IsLanguageChanged()
        {
            // cannot acquire the value of language code preference,use the real locale
            string languageCode = CultureInfo.CurrentUICulture.Name;
            if (Preferences.ContainsKey("Language"))
            {
                String validate = Preferences.Get("Language", "");
                if (!string.IsNullOrEmpty(validate) && validate != languageCode)
                {
                    await PopupToast.Display(AppResources.LanguageChangeTips);
#pragma warning disable CS0618 // Type or member is obsolete
                    await AuthService.I.Logout();
#pragma warning restore CS0618 // Type or member is obsolete
                }
            }

        }

        /// <summary>
        /// Replaces every shared store with a new instance, so data held in the earlier stores can
        /// no longer be reached through Utility.
        /// </summary>
        public static void InitializeDataStore()
        {
            Logger.o.Info("Utility.InitializeDataStore");
            warrantyCardDataStore = new WarrantyCardDataStore();
            workOrderDataStore = new WorkOrderDataStore();
            serviceDepartmentDataStore = new ServiceDepartmentDataStore();
            serviceMemberDataStore = new ServiceMemberDataStore();
            noticesDataStore = new NoticesDataStore();
            equipmentDataStore = new EquipmentDataStore();
            firstLoginDataStore = new FirstLoginDataStore();
        }

        /// <summary>
        /// Any culture name containing zh counts as Chinese, so zh-SG returns false here even
        /// though InitializeCultureInfo sends en for it.
        /// </summary>
        public static bool IsEN()
        {
            Logger.o.Info(CultureInfo.CurrentUICulture);
            return !CultureInfo.CurrentUICulture.Name.Contains("zh");
        }
        /// <summary>
        /// Maps an approval filter label to status ids. All combines the three single values, and
        /// an unknown label yields a single 0.
        /// </summary>
        public static int[] GetApprovalStatusIdByName(string name)
        {
            switch (name)
            {
                case "All":
                    return new int[] { 60, 50, 20 };
                case "Approved":
                    return new int[] { 60 };
                case "Rejected":
                    return new int[] { 50 };
                case "Wait For Approval":
                    return new int[] { 20 };
                default:
                    return new int[] { 0 };
            }
        }
        public static string GetPageTypeLabel(string name)
        {
            Logger.o.Info("Utility.GetPageTypeLabel");
            // Only the four English filter names have labels; anything else gives an empty string.
            switch (name)
            {
                case "All":
                    return AppResources.All;
                case "Approved":
                    return AppResources.Approved;
                case "Rejected":
                    return AppResources.Rejected;
                case "Wait For Approval":
                    return AppResources.Pending;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Y and N select the bound and unbound labels; every other value, including null, shows
        /// All.
        /// </summary>
        public static string GetEquipmentPageType(string name)
        {
            Logger.o.Info("Utility.GetEquipmentPageType");
            switch (name)
            {
                case "Y":
                    return AppResources.EquipmentBound;
                case "N":
                    return AppResources.EquipmentUnbound;
                default:
                    return AppResources.All;
            }
        }

        /// <summary>
        /// Turns a bind request status code into a label. GetBindRequestStatusIdByName produces
        /// those codes, so Rejected becomes 20 and then BindRequestRejected. Unknown codes,
        /// including the empty string that method returns, show All.
        /// </summary>
        public static string GetBindrequestPageType(string name)
        {
            Logger.o.Info("Utility.GetBindrequestPageType");
            switch (name)
            {
                case "30":
                    return AppResources.BindRequestAwaiting;
                case "10":
                    return AppResources.BindRequestApproved;
                case "20":
                    return AppResources.BindRequestRejected;
                default:
                    return AppResources.All;
            }
        }
        /// <summary>
        /// Accepts both the Chinese and the English status labels and maps each pair to the same
        /// code; anything else gives an empty string.
        /// </summary>
        public static string GetBindRequestStatusIdByName(string name)
        {
            Logger.o.Info("Utility.GetBindRequestStatusIdByName");
            switch (name)
            {
                case "审批通过":
                    return "10";
                case "Approved":
                    return "10";
                case "审批未通过":
                    return "20";
                case "Rejected":
                    return "20";
                case "待审批":
                    return "30";
                case "Awaiting Approval":
                    return "30";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Page type keys are Chinese status names, such as those returned by GetStatusNameById.
        /// The result is the localized label, or an empty string for an unknown key.
        /// </summary>
        public static string GetWorkOrderPageTypeLabel(string name)
        {
            Logger.o.Info("Utility.GetWorkOrderPageTypeLabel");
            switch (name)
            {
                case "我的报修":
                    return AppResources.MyApplication;
                case "全部":
                    return AppResources.All;
                case "待出发":
                    return AppResources.Departure;
                case "执行中":
                    return AppResources.Executing;
                case "暂结":
                    return AppResources.Tentative;
                case "待派工":
                    return AppResources.Dispatching;
                case "已接单":
                    return AppResources.ReceiveOrder;
                case "执行中-待到达":
                    return AppResources.ToBeArrived;
                case "执行中-待完工":
                    return AppResources.ToBeFinished;
                case "执行中-已完工":
                    return AppResources.Finished;
                case "执行中-暂离":
                    return AppResources.TemporaryLeft;
                case "已完成":
                    return AppResources.Completed;
                case "已退单":
                    return AppResources.RejectedOrder;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only the four listed page types, including the 全部 overview, count as executable; every
        /// other value, and null, gives false.
        /// </summary>
        public static bool IsExcutableWorkOrder(string name)
        {
            if ("全部".Equals(name) || "待出发".Equals(name) || "执行中".Equals(name) || "暂结".Equals(name))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Equals is called on the literals, so a null pageType simply gives false.
        /// </summary>
        public static bool IsEditableWorkOrder(string pageType)
        {
            if ("已接单".Equals(pageType) || "待派工".Equals(pageType) || "我的报修".Equals(pageType) || "已完成".Equals(pageType) || "已退单".Equals(pageType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works in the opposite direction from GetWorkOrderStatusIdByName for single statuses: 5
        /// gives 执行中-待完工, which maps back to {5}. Ids outside 1 to 9 give null.
        /// </summary>
        public static string GetStatusNameById(int statusId)
        {
            switch (statusId)
            {
                case 1:
                    return "待派工";
                case 2:
                    return "已退单";
                case 3:
                    return "待出发";
                case 4:
                    return "执行中-待到达";
                case 5:
                    return "执行中-待完工";
                case 6:
                    return "执行中-暂离";
                case 7:
                    return "暂结";
                case 8:
                    return "执行中-已完工";
                case 9:
                    return "已完成";
                default:
                    return null;
            }
        }
        /// <summary>
        /// Only ids 1, 2, 3, 4, 5, 8 and 9 have a log label. Ids 6 and 7 and any other id give
        /// null, so callers must handle a missing label.
        /// </summary>
        public static string GetLogStatusById(int statusId)
        {

            switch (statusId)
            {
                case 1:
                    return AppResources.WorkOrderLogSubmitted;
                case 2:
                    return AppResources.WorkOrderLogRejected;
                case 3:
                    return AppResources.WorkOrderLogDispatched;
                case 4:
                    return AppResources.WorkOrderLogTobeArrived;
                case 5:
                    return AppResources.WorkOrderLogArrived;
                case 8:
                    return AppResources.WorkOrderLogFinished;
                case 9:
                    return AppResources.WorkOrderLogCompleted;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Grouped page types return several ids: 执行中 covers 5, 6, 4 and 8, while both 已接单 and 全部
        /// cover 5, 7, 6, 4, 3 and 8. 我的报修 and 待派工 both give 1, and an unknown name yields a single
        /// 0.
        /// </summary>
        public static int[] GetWorkOrderStatusIdByName(string name)
        {
            Logger.o.Info("Utility.GetWorkOrderStatusIdByName");
            switch (name)
            {
                case "我的报修":
                    return new int[] { 1 };
                case "待派工":
                    return new int[] { 1 };
                case "已接单":
                    return new int[] { 5, 7, 6, 4, 3, 8 };
                case "全部":
                    return new int[] { 5, 7, 6, 4, 3, 8 };
                case "待出发":
                    return new int[] { 3 };
                case "执行中":
                    return new int[] { 5, 6, 4, 8 };
                case "执行中-待完工":
                    return new int[] { 5 };
                case "执行中-暂离":
                    return new int[] { 6 };
                case "执行中-待到达":
                    return new int[] { 4 };
                case "已完成":
                    return new int[] { 9 };
                case "暂结":
                    return new int[] { 7 };
                case "执行中-已完工":
                    return new int[] { 8 };
                case "已退单":
                    return new int[] { 2 };
                default:
                    return new int[] { 0 };
            }
        }

        public static async Task<string> GetGeolocation(CancellationToken cancelToken)
        {
            Logger.o.Info("Utility.GetGeolocation");
            // In offline operation mode no location is looked up and an empty string is returned
            // before any permission prompt.
            if (GetOffLineOperationModeFlag())
            {
                return string.Empty;
            }
#pragma warning disable CS0168 // The variable 'ex' is declared but never used
            try
            {
                return string.Empty;
            }
            catch (FeatureNotSupportedException ex)
            {
                await PopupAlert.Display(AppResources.Setting, AppResources.RequestLocationPermission, AppResources.Confirm);
                AppInfo.ShowSettingsUI();
                return null;
            }
            catch (FeatureNotEnabledException ex)
            {
                await PopupAlert.Display(AppResources.Setting, AppResources.RequestLocationPermission, AppResources.Confirm);
                AppInfo.ShowSettingsUI();
                return null;
            }
            catch (PermissionException ex)
            {
                await PopupAlert.Display(AppResources.Setting, AppResources.RequestLocationPermission, AppResources.Confirm);
                AppInfo.ShowSettingsUI();
                return null;
            }
            catch (Exception ex)
            {
                return string.Format(LocationTemplate, null, null, null);
            }
#pragma warning restore CS0168 // The variable 'ex' is declared but never used
        }

        /// <summary>
        /// Offline, the list is queued as one UploadPictures operation and true is returned without
        /// checking the files. Online, pictures are sent one by one and the loop stops at the first
        /// missing file or failed upload, leaving the rest unsent. Pictures sent before the failure
        /// stay on the server.
        /// </summary>
        public static async Task<bool> UploadPictures(List<PictureDto> pictures)
        {
            bool result = true;
            Logger.o.Info("Utility.UploadPictures");
            if (GetOffLineOperationModeFlag())
            {
                QueueHelper.Enqueue(new Operation { Type = "UploadPictures",Pictures = pictures});
                return result;
            }

            foreach (PictureDto p in pictures)
            {
                if (File.Exists(p.Path))
                {
                    if (!await ApiHelper.UploadPicture(p))
                    {
                        result = false;
                        break;
                    }
                }
                else
                {
                    result = false;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Restores a cached FaultPictures whose files are gone from disk. Each slot that claims a
        /// picture but whose Path no longer exists is downloaded again by OrderSegNo and slot type.
        /// On success Path points at the new file, and ResizedPath is set only if resizing worked;
        /// on failure the slot becomes null. Slots without a picture, or whose file still exists,
        /// are left as they are, and the same object is changed in place and returned.
        /// </summary>
        public static async Task<FaultPictures> ValidateFaultPictures(FaultPictures faultPictures)
        {
            Logger.o.Info("Utility.ValidateFaultPictures");
            if(faultPictures == null)
            {
                return null;
            }
            // The WholeMachine slot uses MachinePlate as both the server picture type and the file
            // name.
            if (faultPictures.WholeMachine != null && faultPictures.WholeMachine.HasPicture && !File.Exists(faultPictures.WholeMachine.Path))
            {
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "MachinePlate.jpg";
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "MachinePlateResized.jpg";
                // The download goes to the file without the Resized suffix, and the resized copy
                // is written next to it with that suffix.
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"MachinePlate", origiPath);
                if (result)
                {
                    faultPictures.WholeMachine.Path = origiPath;
                    if (ResizePicture(origiPath, resizePath))
                    {
                        faultPictures.WholeMachine.ResizedPath = resizePath;
                    }
                }
                else
                {
                    // A failed download drops the whole slot, so the caller sees no picture there
                    // instead of a path that does not exist.
                    faultPictures.WholeMachine = null;
                }
            }
            if (faultPictures.WorkingHour != null && faultPictures.WorkingHour.HasPicture && !File.Exists(faultPictures.WorkingHour.Path))
            {
                // In this block resizePath holds the downloaded file name without the suffix and
                // origiPath the resized copy. The files on disk therefore follow the same pattern
                // as the other slots, and every block that declares resizePath first works this
                // way.
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo +"WorkingHour.jpg";
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "WorkingHourResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"WorkingHour", resizePath);
                if (result)
                {
                    faultPictures.WorkingHour.Path = resizePath;
                    if (ResizePicture(resizePath, origiPath))
                    {
                        faultPictures.WorkingHour.ResizedPath = origiPath;
                    }
                }
                else
                {
                    faultPictures.WorkingHour = null;
                }
            }
            if (faultPictures.RepairingSpot != null && faultPictures.RepairingSpot.HasPicture && !File.Exists(faultPictures.RepairingSpot.Path))
            {
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "RepairingSpot.jpg";
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "RepairingSpotResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"RepairingSpot", origiPath);
                if (result)
                {
                    faultPictures.RepairingSpot.Path = origiPath;
                    if (ResizePicture(origiPath, resizePath))
                    {
                        faultPictures.RepairingSpot.ResizedPath = resizePath;
                    }
                }
                else
                {
                    faultPictures.RepairingSpot = null;
                }
            }
            if (faultPictures.RepairingPartsOverview != null && faultPictures.RepairingPartsOverview.HasPicture && !File.Exists(faultPictures.RepairingPartsOverview.Path))
            {
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "RepairingPartsOverview.jpg";
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "RepairingPartsOverviewResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"RepairingPartsOverview", resizePath);
                if (result)
                {
                    faultPictures.RepairingPartsOverview.Path = resizePath;
                    if (ResizePicture(resizePath, origiPath))
                    {
                        faultPictures.RepairingPartsOverview.ResizedPath = origiPath;
                    }
                }
                else
                {
                    faultPictures.RepairingPartsOverview = null;
                }
            }
            if (faultPictures.OldPartsTag != null && faultPictures.OldPartsTag.HasPicture && !File.Exists(faultPictures.OldPartsTag.Path))
            {
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "OldPartsTag.jpg";
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "OldPartsTagResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"OldPartsTag", origiPath);
                if (result)
                {
                    faultPictures.OldPartsTag.Path = origiPath;
                    if (ResizePicture(origiPath, resizePath))
                    {
                        faultPictures.OldPartsTag.ResizedPath = resizePath;
                    }
                }
                else
                {
                    faultPictures.OldPartsTag = null;
                }
            }
            if (faultPictures.NewPartsTag != null && faultPictures.NewPartsTag.HasPicture && !File.Exists(faultPictures.NewPartsTag.Path))
            {
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "NewPartsTag.jpg";
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "NewPartsTagResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"NewPartsTag", resizePath);
                if (result)
                {
                    faultPictures.NewPartsTag.Path = resizePath;
                    if (ResizePicture(resizePath, origiPath))
                    {
                        faultPictures.NewPartsTag.ResizedPath = origiPath;
                    }
                }
                else
                {
                    faultPictures.NewPartsTag = null;
                }
            }
            if (faultPictures.FinalDisassemblyOverview != null && faultPictures.FinalDisassemblyOverview.HasPicture && !File.Exists(faultPictures.FinalDisassemblyOverview.Path))
            {
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "FinalDisassemblyOverview.jpg";
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "FinalDisassemblyOverviewResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"FinalDisassemblyOverview", origiPath);
                if (result)
                {
                    faultPictures.FinalDisassemblyOverview.Path = origiPath;
                    if (ResizePicture(origiPath, resizePath))
                    {
                        faultPictures.FinalDisassemblyOverview.ResizedPath = resizePath;
                    }
                }
                else
                {
                    faultPictures.FinalDisassemblyOverview = null;
                }
            }
            if (faultPictures.ComponentPartsPlate != null && faultPictures.ComponentPartsPlate.HasPicture && !File.Exists(faultPictures.ComponentPartsPlate.Path))
            {
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "ComponentPartsPlate.jpg";
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "ComponentPartsPlateResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"ComponentPartsPlate", resizePath);
                if (result)
                {
                    faultPictures.ComponentPartsPlate.Path = resizePath;
                    if (ResizePicture(resizePath, origiPath))
                    {
                        faultPictures.ComponentPartsPlate.ResizedPath = origiPath;
                    }
                }
                else
                {
                    faultPictures.ComponentPartsPlate = null;
                }
            }
            if (faultPictures.WitnessInformation != null && faultPictures.WitnessInformation.HasPicture && !File.Exists(faultPictures.WitnessInformation.Path))
            {
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "WitnessInformation.jpg";
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "WitnessInformationResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"WitnessInformation", origiPath);
                if (result)
                {
                    faultPictures.WitnessInformation.Path = origiPath;
                    if (ResizePicture(origiPath, resizePath))
                    {
                        faultPictures.WitnessInformation.ResizedPath = resizePath;
                    }
                }
                else
                {
                    faultPictures.WitnessInformation = null;
                }
            }
            if (faultPictures.EnginePlate != null && faultPictures.EnginePlate.HasPicture && !File.Exists(faultPictures.EnginePlate.Path))
            {
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "EnginePlate.jpg";
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "EnginePlateResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"EnginePlate", resizePath);
                if (result)
                {
                    faultPictures.EnginePlate.Path = resizePath;
                    if (ResizePicture(resizePath, origiPath))
                    {
                        faultPictures.EnginePlate.ResizedPath = origiPath;
                    }
                }
                else
                {
                    faultPictures.EnginePlate = null;
                }
            }
            if (faultPictures.CustomerWithWarrantyCard != null && faultPictures.CustomerWithWarrantyCard.HasPicture && !File.Exists(faultPictures.CustomerWithWarrantyCard.Path))
            {
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "CustomerWithWarrantyCard.jpg";
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "CustomerWithWarrantyCardResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"CustomerWithWarrantyCard", origiPath);
                if (result)
                {
                    faultPictures.CustomerWithWarrantyCard.Path = origiPath;
                    if (ResizePicture(origiPath, resizePath))
                    {
                        faultPictures.CustomerWithWarrantyCard.ResizedPath = resizePath;
                    }
                }
                else
                {
                    faultPictures.CustomerWithWarrantyCard = null;
                }
            }
            if (faultPictures.ScenePhoto != null && faultPictures.ScenePhoto.HasPicture && !File.Exists(faultPictures.ScenePhoto.Path))
            {
                var resizePath = FaultPicture.Basepath + faultPictures.OrderSegNo + "ScenePhoto.jpg";
                var origiPath = FaultPicture.Basepath + faultPictures.OrderSegNo + "ScenePhotoResized.jpg";
                var result = await ApiHelper.DownloadPicture(faultPictures.OrderSegNo,"ScenePhoto", resizePath);
                if (result)
                {
                    faultPictures.ScenePhoto.Path = resizePath;
                    if (ResizePicture(resizePath, origiPath))
                    {
                        faultPictures.ScenePhoto.ResizedPath = origiPath;
                    }
                }
                else
                {
                    faultPictures.ScenePhoto = null;
                }
            }
            return faultPictures;
        }

        public static async Task<FaultPictures> GetFaultPictures(string segno, string pageType, bool editable)
        {
            Logger.o.Info("Utility.GetFaultPictures");
            // Editable requests read the ViewPictures map and read-only ones read the
            // FaultPictures map.
            FaultPictures ret = editable ? GetViewPicturesFromPreference(segno) : GetFaultPicturesFromPreference(segno);
            // Only an editable request with nothing cached goes to the server. A read-only miss
            // returns null without any download.
            if (ret == null && editable)
            {
                ret = await GetFaultPictureFromApiConcurrent(segno);
                // The server result is cached in ViewPictures only when every listed picture
                // downloaded and the page type is 已完成. Otherwise the next call downloads again.
                if(ret != null && !ret.IsNotDownloadComplete && "已完成".Equals(pageType))
                {
                    SetViewPicturesToPreference(segno, ret);
                }
                return ret;
            }
            return ret;
        }

        /// <summary>
        /// Asks the server which picture types exist for the segment, then downloads them one after
        /// another in the listed order. Each success stores the file as Basepath + segno + Type +
        /// .jpg, writes a resized copy with the Resized suffix and fills the matching slot. Each
        /// failure shows a toast, leaves the slot null and sets IsNotDownloadComplete. Unknown
        /// types are skipped, and a null list from the server returns null.
        /// </summary>
        public static async Task<FaultPictures> GetFaultPictureFromApiConcurrent(string segno)
        {
            Logger.o.Info("Utility.GetFaultPictureFromApi");
            if (GetOffLineOperationModeFlag())
            {
                return null;
            }
            
            // This call is skipped entirely in offline operation mode because of the check above,
            // so the caller gets null rather than partial local data.
            List<PictureDto> pictureDtoList = await ApiHelper.GetWorkorderPictureNames(segno);
            if (pictureDtoList != null)
            {
                FaultPictures faultPictures = new FaultPictures();
                faultPictures.OrderSegNo = segno;
                foreach (var pictureDto in pictureDtoList)
                {
                    switch (pictureDto.Type)
                    {
                        case "MachinePlate":
                            var originalMachinePlatePath = FaultPicture.Basepath + segno + "MachinePlate.jpg";
                            var resizedMachinePlatePath = FaultPicture.Basepath + segno + "MachinePlateResized.jpg";
                            var machineResult = await ApiHelper.DownloadPicture(segno,"MachinePlate", originalMachinePlatePath);
                            if (machineResult) {
                                // The resize result is ignored, so ResizedPath is set even if no
                                // resized file was written.
                                ResizePicture(originalMachinePlatePath, resizedMachinePlatePath);
                                faultPictures.WholeMachine = new PictureInfo { Type = "MachinePlate", Path = originalMachinePlatePath, ResizedPath = resizedMachinePlatePath, Name = AppResources.MachinePlate, HasPicture = true };
                            }
                            else
                            {
                                // The flag marks the result as incomplete, and GetFaultPictures
                                // then declines to cache it.
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "WorkingHour":
                            // Here resizedMachinePlatePath is the path that is downloaded to and
                            // stored as Path, and originalMachinePlatePath receives the resized
                            // copy. Every case that assigns resizedMachinePlatePath first works
                            // this way.
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "WorkingHour.jpg";
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "WorkingHourResized.jpg";
                            var workingHourResult = await ApiHelper.DownloadPicture(segno,"WorkingHour", resizedMachinePlatePath);
                            if (workingHourResult)
                            {
                                ResizePicture(resizedMachinePlatePath, originalMachinePlatePath);
                                faultPictures.WorkingHour = new PictureInfo { Type = "WorkingHour", Path = resizedMachinePlatePath, ResizedPath = originalMachinePlatePath, Name = AppResources.WorkingHour, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "RepairingSpot":
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "RepairingSpot.jpg";
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "RepairingSpotResized.jpg";
                            var repairingSpotResult =  await ApiHelper.DownloadPicture(segno,"RepairingSpot", originalMachinePlatePath);
                            if (repairingSpotResult)
                            {
                                ResizePicture(originalMachinePlatePath, resizedMachinePlatePath);
                                faultPictures.RepairingSpot = new PictureInfo { Type = "RepairingSpot", Path = originalMachinePlatePath, ResizedPath = resizedMachinePlatePath, Name = AppResources.RepairingSpot, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "RepairingPartsOverview":
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "RepairingPartsOverview.jpg";
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "RepairingPartsOverviewResized.jpg";
                            var RepairingPartsOverviewResult = await ApiHelper.DownloadPicture(segno,"RepairingPartsOverview", resizedMachinePlatePath);
                            if (RepairingPartsOverviewResult)
                            {
                                ResizePicture(resizedMachinePlatePath, originalMachinePlatePath);
                                faultPictures.RepairingPartsOverview = new PictureInfo { Type = "RepairingPartsOverview", Path = resizedMachinePlatePath, ResizedPath = originalMachinePlatePath, Name = AppResources.RepairingPartsOverview, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "OldPartsTag":
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "OldPartsTag.jpg";
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "OldPartsTagResized.jpg";
                            var OldPartsTagResult = await ApiHelper.DownloadPicture(segno,"OldPartsTag", originalMachinePlatePath);
                            if (OldPartsTagResult)
                            {
                                ResizePicture(originalMachinePlatePath, resizedMachinePlatePath);
                                faultPictures.OldPartsTag = new PictureInfo { Type = "OldPartsTag", Path = originalMachinePlatePath, ResizedPath = resizedMachinePlatePath, Name = AppResources.OldPartsTag, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "NewPartsTag":
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "NewPartsTag.jpg";
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "NewPartsTagResized.jpg";
                            var NewPartsTagResult = await ApiHelper.DownloadPicture(segno,"NewPartsTag", resizedMachinePlatePath);
                            if (NewPartsTagResult)
                            {
                                ResizePicture(resizedMachinePlatePath, originalMachinePlatePath);
                                faultPictures.NewPartsTag = new PictureInfo { Type = "NewPartsTag", Path = resizedMachinePlatePath, ResizedPath = originalMachinePlatePath, Name = AppResources.NewPartsTag, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "FinalDisassemblyOverview":
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "FinalDisassemblyOverview.jpg";
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "FinalDisassemblyOverviewResized.jpg";
                            var FinalDisassemblyOverviewResult = await ApiHelper.DownloadPicture(segno,"FinalDisassemblyOverview", originalMachinePlatePath);
                            if (FinalDisassemblyOverviewResult)
                            {
                                ResizePicture(originalMachinePlatePath, resizedMachinePlatePath);
                                faultPictures.FinalDisassemblyOverview = new PictureInfo { Type = "FinalDisassemblyOverview", Path = originalMachinePlatePath, ResizedPath = resizedMachinePlatePath, Name = AppResources.FinalDisassemblyOverview, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "ComponentPartsPlate":
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "ComponentPartsPlate.jpg";
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "ComponentPartsPlateResized.jpg";
                            var ComponentPartsPlateResult = await ApiHelper.DownloadPicture(segno,"ComponentPartsPlate", resizedMachinePlatePath);
                            if (ComponentPartsPlateResult)
                            {
                                ResizePicture(resizedMachinePlatePath, originalMachinePlatePath);
                                faultPictures.ComponentPartsPlate = new PictureInfo { Type = "ComponentPartsPlate", Path = resizedMachinePlatePath, ResizedPath = originalMachinePlatePath, Name = AppResources.ComponentPartsPlate, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "WitnessInformation":
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "WitnessInformation.jpg";
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "WitnessInformationResized.jpg";
                            var WitnessInformationResult = await ApiHelper.DownloadPicture(segno,"WitnessInformation", originalMachinePlatePath);
                            if (WitnessInformationResult)
                            {
                                ResizePicture(originalMachinePlatePath, resizedMachinePlatePath);
                                // The display name for this slot comes from the resource
                                // WeichaiWitnessInformationAdditionalPhoto, and
                                // CustomerWithWarrantyCard below uses
                                // EndCustomerwithFilledWarrantyCard, so these labels do not share
                                // the type's name.
                                faultPictures.WitnessInformation = new PictureInfo { Type = "WitnessInformation", Path = originalMachinePlatePath, ResizedPath = resizedMachinePlatePath, Name = AppResources.WeichaiWitnessInformationAdditionalPhoto, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "EnginePlate":
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "EnginePlate.jpg";
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "EnginePlateResized.jpg";
                            var EnginePlateResult =  await ApiHelper.DownloadPicture(segno,"EnginePlate", resizedMachinePlatePath);
                            if (EnginePlateResult)
                            {
                                ResizePicture(resizedMachinePlatePath, originalMachinePlatePath);
                                faultPictures.EnginePlate = new PictureInfo { Type = "EnginePlate", Path = resizedMachinePlatePath, ResizedPath = originalMachinePlatePath, Name = AppResources.EnginePlate, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "CustomerWithWarrantyCard":
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "CustomerWithWarrantyCard.jpg";
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "CustomerWithWarrantyCardResized.jpg";
                            var CustomerWithWarrantyCardResult = await ApiHelper.DownloadPicture(segno,"CustomerWithWarrantyCard", originalMachinePlatePath);
                            if (CustomerWithWarrantyCardResult)
                            {
                                ResizePicture(originalMachinePlatePath, resizedMachinePlatePath);
                                faultPictures.CustomerWithWarrantyCard = new PictureInfo { Type = "CustomerWithWarrantyCard", Path = originalMachinePlatePath, ResizedPath = resizedMachinePlatePath, Name = AppResources.EndCustomerwithFilledWarrantyCard, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                        case "ScenePhoto":
                            resizedMachinePlatePath = FaultPicture.Basepath + segno + "ScenePhoto.jpg";
                            originalMachinePlatePath = FaultPicture.Basepath + segno + "ScenePhotoResized.jpg";
                            var ScenePhotoResult = await ApiHelper.DownloadPicture(segno,"ScenePhoto", resizedMachinePlatePath);
                            if (ScenePhotoResult)
                            {
                                ResizePicture(resizedMachinePlatePath, originalMachinePlatePath);
                                faultPictures.ScenePhoto = new PictureInfo { Type = "ScenePhoto", Path = resizedMachinePlatePath, ResizedPath = originalMachinePlatePath, Name = AppResources.ScenePhoto, HasPicture = true };
                            }
                            else
                            {
                                faultPictures.IsNotDownloadComplete = true;
                                await PopupToast.Display(AppResources.DownloadPictureError);
                            }
                            break;
                    }
                }
                return faultPictures;
            }
            return null;

        }

        /// <summary>
        /// Uses the same server listing as GetFaultPictureFromApiConcurrent but does no resizing,
        /// so slots get only Path. A failed download silently leaves its slot null, with no toast
        /// and no IsNotDownloadComplete.
        /// </summary>
        public static async Task<FaultPictures> GetFaultPictureFromApi(string segno)
        {
            Logger.o.Info("Utility.GetFaultPictureFromApi");
            if (GetOffLineOperationModeFlag())
            {
                return null;
            }

            List<PictureDto> pictureDtoList = await ApiHelper.GetWorkorderPictureNames(segno);
            if (pictureDtoList != null)
            {
                FaultPictures faultPictures = new FaultPictures();
                faultPictures.OrderSegNo = segno;
                foreach (var pictureDto in pictureDtoList)
                {
                    switch(pictureDto.Type)
                    {
                        case "MachinePlate":
                            if (await ApiHelper.DownloadPicture(segno,"MachinePlate", FaultPicture.Basepath + segno +  "MachinePlate.jpg"))
                            {
                                faultPictures.WholeMachine = new PictureInfo { Type="MachinePlate", Path = FaultPicture.Basepath + segno + "MachinePlate.jpg",Name = AppResources.MachinePlate,HasPicture = true };
                            }
                            break;
                        case "WorkingHour":
                            if (await ApiHelper.DownloadPicture(segno,"WorkingHour", FaultPicture.Basepath + segno +  "WorkingHour.jpg"))
                            {
                                faultPictures.WorkingHour = new PictureInfo {Type="WorkingHour", Path = FaultPicture.Basepath + segno + "WorkingHour.jpg",Name = AppResources.WorkingHour, HasPicture = true };
                            }
                            break;
                        case "RepairingSpot":
                            if (await ApiHelper.DownloadPicture(segno,"RepairingSpot", FaultPicture.Basepath + segno +  "RepairingSpot.jpg"))
                            {
                                faultPictures.RepairingSpot = new PictureInfo {Type="RepairingSpot", Path = FaultPicture.Basepath + segno + "RepairingSpot.jpg", Name = AppResources.RepairingSpot,HasPicture = true };
                            }
                            break;
                        case "RepairingPartsOverview":
                            if (await ApiHelper.DownloadPicture(segno,"RepairingPartsOverview", FaultPicture.Basepath + segno +  "RepairingPartsOverview.jpg"))
                            {
                                faultPictures.RepairingPartsOverview = new PictureInfo {Type="RepairingPartsOverview" ,Path = FaultPicture.Basepath + segno + "RepairingPartsOverview.jpg",Name = AppResources.RepairingPartsOverview, HasPicture = true };
                            }
                            break;
                        case "OldPartsTag":
                            if (await ApiHelper.DownloadPicture(segno,"OldPartsTag", FaultPicture.Basepath + segno +  "OldPartsTag.jpg"))
                            {
                                faultPictures.OldPartsTag = new PictureInfo {Type="OldPartsTag" ,Path = FaultPicture.Basepath + segno + "OldPartsTag.jpg", Name = AppResources.OldPartsTag,HasPicture = true };
                            }
                            break;
                        case "NewPartsTag":
                            if (await ApiHelper.DownloadPicture(segno,"NewPartsTag", FaultPicture.Basepath + segno +  "NewPartsTag.jpg"))
                            {
                                faultPictures.NewPartsTag = new PictureInfo { Type="NewPartsTag",Path = FaultPicture.Basepath + segno + "NewPartsTag.jpg", Name = AppResources.NewPartsTag,HasPicture = true };
                            }
                            break;
                        case "FinalDisassemblyOverview":
                            if (await ApiHelper.DownloadPicture(segno,"FinalDisassemblyOverview", FaultPicture.Basepath + segno +  "FinalDisassemblyOverview.jpg"))
                            {
                                faultPictures.FinalDisassemblyOverview = new PictureInfo {Type="FinalDisassemblyOverview" ,Path = FaultPicture.Basepath + segno + "FinalDisassemblyOverview.jpg",Name = AppResources.FinalDisassemblyOverview,HasPicture = true };
                            }
                            break;
                        case "ComponentPartsPlate":
                            if (await ApiHelper.DownloadPicture(segno,"ComponentPartsPlate", FaultPicture.Basepath + segno +  "ComponentPartsPlate.jpg"))
                            {
                                faultPictures.ComponentPartsPlate = new PictureInfo { Type="ComponentPartsPlate" ,Path = FaultPicture.Basepath + segno + "ComponentPartsPlate.jpg",Name = AppResources.ComponentPartsPlate,HasPicture = true };
                            }
                            break;
                        case "WitnessInformation":
                            if (await ApiHelper.DownloadPicture(segno,"WitnessInformation", FaultPicture.Basepath + segno +  "WitnessInformation.jpg"))
                            {
                                faultPictures.WitnessInformation = new PictureInfo { Type="WitnessInformation" ,Path = FaultPicture.Basepath + segno + "WitnessInformation.jpg", Name = AppResources.WeichaiWitnessInformationAdditionalPhoto,HasPicture = true };
                            }
                            break;
                        case "EnginePlate":
                            if (await ApiHelper.DownloadPicture(segno,"EnginePlate", FaultPicture.Basepath + segno +  "EnginePlate.jpg"))
                            {
                                faultPictures.EnginePlate = new PictureInfo {Type="EnginePlate" ,Path = FaultPicture.Basepath + segno + "EnginePlate.jpg", Name = AppResources.EnginePlate,HasPicture = true };
                            }
                            break;
                        case "CustomerWithWarrantyCard":
                            if (await ApiHelper.DownloadPicture(segno,"CustomerWithWarrantyCard", FaultPicture.Basepath + segno +  "CustomerWithWarrantyCard.jpg"))
                            {
                                faultPictures.CustomerWithWarrantyCard = new PictureInfo {Type="CustomerWithWarrantyCard" ,Path = FaultPicture.Basepath + segno + "CustomerWithWarrantyCard.jpg",Name = AppResources.EndCustomerwithFilledWarrantyCard,HasPicture = true };
                            }
                            break;
                        case "ScenePhoto":
                            if (await ApiHelper.DownloadPicture(segno,"ScenePhoto", FaultPicture.Basepath + segno +  "ScenePhoto.jpg"))
                            {
                                faultPictures.ScenePhoto = new PictureInfo {Type="ScenePhoto" ,Path = FaultPicture.Basepath + segno + "ScenePhoto.jpg",Name = AppResources.ScenePhoto, HasPicture = true };
                            }
                            break;
                    }

                }
                return faultPictures;
            }
            return null;
        }

        /// <summary>
        /// Does not ask the server for the list of pictures. It tries all twelve picture types in
        /// turn and fills the slots whose download succeeded, so twelve download calls are made
        /// even for a segment with few pictures.
        /// </summary>
        public static async Task<FaultPictures> GetFaultPictureFromApiBackup(string segno)
        {
            Logger.o.Info("Utility.GetFaultPictureFromApi");
            if (GetOffLineOperationModeFlag())
            {
                return null;
            }

            FaultPictures faultPictures = new FaultPictures();
            faultPictures.OrderSegNo = segno;
            if (await ApiHelper.DownloadPicture(segno,"MachinePlate", FaultPicture.Basepath + segno +  "MachinePlate.jpg"))
            {
                faultPictures.WholeMachine = new PictureInfo {Type = "MachinePlate" ,Path = FaultPicture.Basepath + segno + "MachinePlate.jpg", Name = AppResources.MachinePlate, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"WorkingHour", FaultPicture.Basepath + segno +  "WorkingHour.jpg"))
            {
                faultPictures.WorkingHour = new PictureInfo {Type = "WorkingHour",Path = FaultPicture.Basepath + segno + "WorkingHour.jpg",Name = AppResources.WorkingHour, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"RepairingSpot", FaultPicture.Basepath + segno +  "RepairingSpot.jpg"))
            {
                faultPictures.RepairingSpot = new PictureInfo {Type = "RepairingSpot",Path = FaultPicture.Basepath + segno + "RepairingSpot.jpg",Name = AppResources.RepairingSpot, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"RepairingPartsOverview", FaultPicture.Basepath + segno +  "RepairingPartsOverview.jpg"))
            {
                faultPictures.RepairingPartsOverview = new PictureInfo {Type = "RepairingPartsOverview",Path = FaultPicture.Basepath + segno + "RepairingPartsOverview.jpg" ,Name = AppResources.RepairingPartsOverview, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"OldPartsTag", FaultPicture.Basepath + segno +  "OldPartsTag.jpg"))
            {
                faultPictures.OldPartsTag = new PictureInfo {Type = "OldPartsTag",Path = FaultPicture.Basepath + segno + "OldPartsTag.jpg",Name = AppResources.OldPartsTag, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"NewPartsTag", FaultPicture.Basepath + segno +  "NewPartsTag.jpg"))
            {
                faultPictures.NewPartsTag = new PictureInfo {Type = "NewPartsTag",Path = FaultPicture.Basepath + segno + "NewPartsTag.jpg",Name = AppResources.NewPartsTag,HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"FinalDisassemblyOverview", FaultPicture.Basepath + segno +  "FinalDisassemblyOverview.jpg"))
            {
                faultPictures.FinalDisassemblyOverview = new PictureInfo {Type = "FinalDisassemblyOverview",Path = FaultPicture.Basepath + segno + "FinalDisassemblyOverview.jpg",Name = AppResources.FinalDisassemblyOverview, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"ComponentPartsPlate", FaultPicture.Basepath + segno +  "ComponentPartsPlate.jpg"))
            {
                faultPictures.ComponentPartsPlate = new PictureInfo {Type = "ComponentPartsPlate",Path = FaultPicture.Basepath + segno + "ComponentPartsPlate.jpg",Name = AppResources.ComponentPartsPlate, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"WitnessInformation", FaultPicture.Basepath + segno +  "WitnessInformation.jpg"))
            {
                faultPictures.WitnessInformation = new PictureInfo {Type = "WitnessInformation" ,Path = FaultPicture.Basepath + segno + "WitnessInformation.jpg", Name = AppResources.WeichaiWitnessInformationAdditionalPhoto, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"EnginePlate", FaultPicture.Basepath + segno +  "EnginePlate.jpg"))
            {
                faultPictures.EnginePlate = new PictureInfo {Type = "EnginePlate",Path = FaultPicture.Basepath + segno + "EnginePlate.jpg",Name = AppResources.EnginePlate, HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"CustomerWithWarrantyCard", FaultPicture.Basepath + segno +  "CustomerWithWarrantyCard.jpg"))
            {
                faultPictures.CustomerWithWarrantyCard = new PictureInfo {Type = "CustomerWithWarrantyCard",Path = FaultPicture.Basepath + segno + "CustomerWithWarrantyCard.jpg",Name = AppResources.EndCustomerwithFilledWarrantyCard,HasPicture = true };
            }
            if (await ApiHelper.DownloadPicture(segno,"ScenePhoto", FaultPicture.Basepath + segno +  "ScenePhoto.jpg"))
            {
                faultPictures.ScenePhoto = new PictureInfo {Type = "ScenePhoto" ,Path = FaultPicture.Basepath + segno + "ScenePhoto.jpg", Name = AppResources.ScenePhoto, HasPicture = true };
            }
            return faultPictures;
        }

        /// <summary>
        /// Passes the bytes and the rotation angle, together with the fixed arguments 640 and 30,
        /// to the platform ICompressImage service obtained through DependencyService, and returns
        /// its output.
        /// </summary>
        public static byte[] ResizeImage(byte[] imageData,int angle)
        {
            Logger.o.Info("Utility.ResizeImage");
            var resizieData = DependencyService.Get<ICompressImage>().ResizeImage(imageData, 640, 30, angle);
            return resizieData;
        }

        /// <summary>
        /// Writes a resized copy of an image, rotated according to its EXIF Orientation tag. It
        /// returns false when the source path is null or the file is missing. Otherwise it reads
        /// the whole file into memory, converts it through ResizeImage, writes the result to
        /// destinationPath and returns true.
        /// </summary>
        public static bool ResizePicture(string originalPath, string destinationPath)
        {
            Logger.o.Info("Utility.ResizePicture");
            if (originalPath == null || !File.Exists(originalPath))
            {
                return false;
            }
            FileInfo origin = new FileInfo(originalPath);

            if (!origin.Exists)
            {
                return false;
            }

            object exifOrientationFlag = null;
            try
            {
                // A file without EXIF data makes ExifReader throw ExifLibException, which is
                // caught so the picture is treated as having no orientation tag.
                using (ExifReader reader = new ExifReader(originalPath))
                    reader.GetTagValue(ExifTags.Orientation, out exifOrientationFlag);
            }
            catch (ExifLibException)
            {
                // A picture without EXIF data is taken as unrotated.
            }
            // -1 marks an absent tag, and GetImageRotate turns it into 0 degrees; tag 6, for
            // example, becomes 90.
            int angle = exifOrientationFlag == null ? -1 : Int32.Parse(exifOrientationFlag.ToString());

            // The buffer is sized from FileInfo.Length, so the whole source image is held in
            // memory at once.
            byte[] buffer = new byte[origin.Length];
            using (FileStream fs = origin.OpenRead())
            {
                fs.Read(buffer, 0, Convert.ToInt32(origin.Length));
            }

            using (FileStream fs = new FileStream(destinationPath, FileMode.OpenOrCreate))
            {
                var buff = ResizeImage(buffer, Utility.GetImageRotate(angle));
                BinaryWriter bw = new BinaryWriter(fs);
                bw.Write(buff, 0, buff.Length);
            }
            return true;
        }

        /// <summary>
        /// Maps EXIF Orientation values to clockwise degrees: 1 to 0, 6 to 90, 3 to 180, 8 to 270,
        /// and -1 to 0. Any other value, such as the mirrored orientations 2, 4, 5 and 7, is
        /// returned unchanged as if it were an angle.
        /// </summary>
        public static int GetImageRotate(int angle)
        {
            //图片的信息
            if (angle != -1)
            {
                switch (angle)
                {
                    case 1: //正常
                        angle = 0;
                        break;
                    case 6://顺时针90
                        angle = 90;
                        break;
                    case 3://顺时针180
                        angle = 180;
                        break;
                    case 8://顺时针270
                        angle = 270;
                        break;
                }
            }
            else
            {
                angle = 0;
            }
            return angle;
        }

        public static void DeletePicture(string path)
        {
            Logger.o.Info("Utility.DeletePicture");
            // A null path is ignored. FileInfo.Delete does not throw when the file is absent, so
            // deleting twice is harmless.
            if (path == null)
            {
                return;
            }
            FileInfo origin = new FileInfo(path);
            origin.Delete();
        }

        /// <summary>
        /// Returns the whole file as one Base64 string, or null when the path is null or the file
        /// is missing.
        /// </summary>
        public static string EncodePicture(string path)
        {
            Logger.o.Info("Utility.EncodePicture");
            if (path == null || !File.Exists(path))
            {
                return null;
            }
            FileInfo origin = new FileInfo(path);

            if (!origin.Exists)
            {
                return null;
            }

            byte[] buffer = new byte[origin.Length];
            using (FileStream fs = origin.OpenRead())
            {
                fs.Read(buffer, 0, Convert.ToInt32(origin.Length));
            }

            return Convert.ToBase64String(buffer);
        }

        /// <summary>
        /// The file stream is opened before the Base64 is decoded, so invalid input leaves savepath
        /// created but with nothing written. The FormatException, like any other error, is only
        /// logged.
        /// </summary>
        public static void DecodePicture(string code, string savepath)
        {
            Logger.o.Info("Utility.DecodePicture");
            try
            {
                using (FileStream fs = new FileStream(savepath, FileMode.OpenOrCreate))
                {
                    var stream = Convert.FromBase64String(code);
                    BinaryWriter bw = new BinaryWriter(fs);
                    bw.Write(stream, 0, stream.Length);
                }
            }
            catch (Exception e)
            {
                Logger.o.Error(e);
            }
        }

        /// <summary>
        /// Opens the camera through the Media plugin with MaxWidthHeight 1024 and
        /// CompressionQuality 30 and returns the saved file's path. A cancelled capture yields null
        /// through the null-conditional access. Each exception shows a dialog and returns null, and
        /// a permission error also opens the app settings.
        /// </summary>
        public static async Task<string> TakePhotoAsync()
        {
            Logger.o.Info("Utility.TakePhotoAsync");

#pragma warning disable CS0168 // The variable 'ex' is declared but never used
            try
            {
                return (await Plugin.Media.CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                {
                    PhotoSize = Plugin.Media.Abstractions.PhotoSize.Custom,
                    MaxWidthHeight = 1024,
                    CompressionQuality = 30,

                }))?.Path;
            }
            catch (FeatureNotSupportedException ex)
            {
                await PopupAlert.Display(AppResources.Error,AppResources.FeatureNotSupported,AppResources.Confirm);
                return null;
            }
            catch (PermissionException ex)
            {
                await PopupAlert.Display(AppResources.Setting,AppResources.RequestCameraPermission,AppResources.Confirm);
                AppInfo.ShowSettingsUI();
                return null;
            }
            catch(Exception e)
            {
                await PopupAlert.Display(AppResources.CameraPermissionRequestTitle,AppResources.CameraPermissionRequestContent,AppResources.Confirm);
                Logger.o.Error(e);
                return null;
            }
#pragma warning restore CS0168 // The variable 'ex' is declared but never used
        }

        /// <summary>
        /// Copies a picked file into the app cache directory under its original file name and
        /// returns the new path. A later file with the same name reuses that path, and a null photo
        /// returns null.
        /// </summary>
        public static async Task<string> LoadPhotoAsync(FileResult photo)
        {
            Logger.o.Info("Utility.LoadPhotoAsync");
            if (photo == null)
            {
                return null;
            }

            // Save the file into local storage
            var newFile = Path.Combine(FileSystem.CacheDirectory, photo.FileName);
            using (var stream = await photo.OpenReadAsync())
                using (var newStream = File.OpenWrite(newFile))
                    await stream.CopyToAsync(newStream);

            return newFile;
        }

        /// <summary>
        /// Errors from DelectDir, such as a missing picture folder, are logged and swallowed so the
        /// caller can continue.
        /// </summary>
        public static void RemoveAllPictures()
        {
            var basePath = FaultPicture.Basepath;
            try
            {
                DelectDir(basePath);
            }
            catch (Exception e)
            {
                Logger.o.Error(e);
            }
        }

        /// <summary>
        /// A missing file is skipped, and any error while deleting is logged rather than thrown.
        /// </summary>
        public static void RemovePDF(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception e)
            {
                Logger.o.Error(e);
            }
        }

        /// <summary>
        /// Deletes only the files directly inside srcPath. Subfolders and their contents are left
        /// in place, and the folder itself remains.
        /// </summary>
        public static void DelectDir(string srcPath)
        {
            DirectoryInfo dir = new DirectoryInfo(srcPath);
            foreach (FileSystemInfo i in dir.GetFileSystemInfos())
            {
                if (!(i is DirectoryInfo))
                {
                    File.Delete(i.FullName);
                }
            }
        }

        /// <summary>
        /// Only All and the notice type codes 01 and 03 have labels; any other code gives an empty
        /// string.
        /// </summary>
        public static string GetNoticeTypeLabel(string name)
        {
            Logger.o.Info("Utility.GetNoticeTypeLabel");
            switch (name)
            {
                case "All":
                    return AppResources.All;
                case "01":
                    return AppResources.SystemInfo;
                case "03":
                    return AppResources.ProdSupport;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Probes the server by refreshing the token and capturing any exception passed to the
        /// callback. It returns true only for an HTTPException whose StatusCode is the default
        /// value 0, read as no HTTP response at all. Success, other exception types and real HTTP
        /// error codes all count as online.
        /// </summary>
        public static async Task<bool> IsOffline()
        {
            Exception outException = null;

            await ApiHelper.RefreshTokenFromApiAsync(false,(e) =>
            {
                outException = e;
                return;
            });

            HTTPException e2 = outException as HTTPException;
            if (e2 != null && e2.StatusCode == default(System.Net.HttpStatusCode))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Manual upload of the offline queue. It returns false when another upload is running, the
        /// server probe fails, offline operation mode is still on, the user cancels or the queue is
        /// empty. Otherwise it runs UploadData in a progress popup and returns that outcome, and
        /// every return path releases uploadSemaphore first.
        /// </summary>
        public static async Task<bool> TryUploadOfflineData()
        {

            // Wait(0) takes the slot without blocking. When the slot is already held the call ends
            // immediately and nothing is shown.
            if(!uploadSemaphore.Wait(0))
                return false;

            bool isOffline = await IsOffline();
            if(isOffline)
            {
                await PopupToast.Display(AppResources.NoNetwork);
                
                uploadSemaphore.Release();
                return false;
            }

            // The operation-mode flag is not cleared here, so the user must leave offline mode
            // through TrySetOnlineMode before a manual upload is accepted.
            if(GetOffLineOperationModeFlag())
            {
                await PopupToast.Display(AppResources.NoNetwork);

                uploadSemaphore.Release();
                return false;
            }

            if(!QueueHelper.IsEmpty())
            {
                var result = await PopupAlert.DisplayAsync(AppResources.UploadOfflineData,AppResources.UploadDataConfirmation,AppResources.Confirm,AppResources.Cancel);
                if (result)
                {
                    // The popup runs UploadData, which ends with popup.SetResult, and flag1 is the
                    // popup's result.
                    var flag1 = await PopupActivity.DisplayAsync(UploadData);
                    if (flag1)
                    {
                        await PopupAlert.Display(AppResources.UploadOkTitle, AppResources.UploadOk, AppResources.Confirm);

                        uploadSemaphore.Release();
                        
                        return true;
                    }
                    else
                    {

                        await PopupAlert.Display(AppResources.UploadFailedTitle,AppResources.UploadFailed,AppResources.Confirm);

                        uploadSemaphore.Release();
                        return false;
                    }
                }
                else
                {
                    uploadSemaphore.Release();
                    return false;   
                }
                
            }
            else
            {
                await PopupToast.Display(AppResources.NoOfflineData);
                uploadSemaphore.Release();
                return false;
            }
        }

        /// <summary>
        /// Leaves offline mode once the server answers. Both offline flags are cleared before any
        /// upload, so the app stays online even if replaying the queue fails, and every path after
        /// the probe returns true.
        /// </summary>
        public static async Task<bool> TrySetOnlineMode()
        {
            if (! onlineSemaphore.Wait(0))
            {
                return false;
            }

            bool isOffline = await IsOffline();
            if (isOffline)
            {
                await PopupToast.Display(AppResources.NoNetwork);

                onlineSemaphore.Release();
                return false;
            }

            SetOffLineOperationModeFlag(false);
            SetIsOfflineFlag(false);
            
            if(!QueueHelper.IsEmpty())
            {
                // The prompt offers only a Confirm button, so a non-empty queue is always replayed
                // once the dialog closes.
                await PopupAlert.Display(AppResources.UploadOfflineData,AppResources.UploadDataConfirmation,AppResources.Confirm);
                var flag1 = await PopupActivity.DisplayAsync(UploadData);
                if (flag1)
                {
                    await PopupAlert.Display(AppResources.UploadOkTitle, AppResources.UploadOk, AppResources.Confirm);

                    onlineSemaphore.Release();
                    return true;
                }
                else
                {
                    await PopupAlert.Display(AppResources.UploadFailedTitle, AppResources.UploadFailed, AppResources.Confirm);
                    onlineSemaphore.Release();
                    return true;
                }
            }
            else
            {
                await PopupToast.Display(AppResources.NoOfflineData);
                onlineSemaphore.Release();
                return true;
            }
            

        }

        /// <summary>
        /// Turns on offline operation mode only when it is not already on, at least one saved
        /// executing work order has OfflineApproved set, and the user picks StartOffline. Choosing
        /// the other button opens the app settings. Every path releases offlineSemaphore, and only
        /// the accepted switch returns true.
        /// </summary>
        public static async Task<bool> TrySetOfflineMode()
        {
            if( !offlineSemaphore.Wait(0) )
            {
                return false;
            }
            //判断现有工单是否可以进入离线模式
            if (!GetOffLineOperationModeFlag())
            {
                IEnumerable<WorkOrder> workOrderList = GetExecutingWorkOrderList();

                if (workOrderList != null)
                {
                    bool setOfflineModeFlag = false;
                    // One approved order is enough. The loop keeps going after a match, but the
                    // outcome does not change.
                    foreach (WorkOrder w in workOrderList)
                    {
                        if (w.OfflineApproved)
                        {
                            setOfflineModeFlag = true;
                        }
                    }
                    if (setOfflineModeFlag)
                    {
                        var result = await PopupAlert.DisplayAsync(AppResources.NoNetworkTitle,AppResources.EnableOffline,AppResources.StartOffline,AppResources.CheckSetting);
                        if (result)
                        {
                            SetOffLineOperationModeFlag(true);

                            offlineSemaphore.Release();
                            return true;
                        }
                        else
                        {
                            AppInfo.ShowSettingsUI();
                            offlineSemaphore.Release();
                            return false;
                        }
                    }
                    else
                    {
                        offlineSemaphore.Release();
                        return false;
                    }
                }
                else
                {
                    offlineSemaphore.Release();
                    return false;
                }
            }
            else
            {   //如果已经处于离线模式就不做任何操作
                offlineSemaphore.Release();
                return false;
            }
        }

        public static bool CheckUpdate(APPVersionResult appVersion)
        {
            Logger.o.Info("Utility.CheckUpdate");
            if (appVersion == null)
            {
                return false;
            }

            bool needUpdate = false;
            string currentVersion = DependencyService.Get<IVersionService>().GetVersion();
            string[] versionA = appVersion.VersionNo.Split(new char[] {'.'});
            string[] versionB = currentVersion.Split(new char[] {'.'});
            for (int i = 0; i < 4; i++)
            {
                if (int.Parse(versionB[i]) < int.Parse(versionA[i]))
                {
                    needUpdate = true;
                    break;
                }
                else if (int.Parse(versionB[i]) > int.Parse(versionA[i]))
                {
                    break;
                }
            }

            return needUpdate;
        }

        public static async Task<APPVersionResult> GetAppVersion()
        {
            Logger.o.Info("Utility.GetAppVersion");
            // Requests version info under the DealerIOS key on iOS and under DealerAndroid on
            // every other platform.
            return await ApiHelper.GetAPPVersionInfo(Device.RuntimePlatform == "iOS" ? "DealerIOS" : "DealerAndroid");
        }

        /// <summary>
        /// Finds the one embedded resource whose name ends with the given text. Single throws if
        /// none or more than one match, so the suffix must be unique in the assembly.
        /// </summary>
        public static string ReadResource(string name)
        {
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var resourceName = assembly.GetManifestResourceNames()
                                       .Single(str => str.EndsWith(name));

            using (var stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }

        public static async Task<PdfDownload> EBookDownload(PdfDownload download)
        {
            Logger.o.Info("Utility.EBookDownload");
            // The API result is dynamic, so result and path are bound at run time and a missing
            // member throws. The same PdfDownload is filled in and returned, and the two methods
            // below follow the same pattern with different request fields.
            dynamic result = await ApiHelper.EBookDownload(download.MachineModel, download.SerialNumber, download.Type);
            download.Result = result.result;
            download.Path = result.path;
            return download;
        }

        public static async Task<PdfDownload> ServiceManualDownload(PdfDownload download)
        {
            Logger.o.Info("Utility.ServiceManualDownload");
            dynamic result = await ApiHelper.ServiceManualDownload(download.ContentID, download.Language, download.Type);
            download.Result = result.result;
            download.Path = result.path;
            return download;
        }

        public static async Task<PdfDownload> ServiceLetterDownload(PdfDownload download)
        {
            Logger.o.Info("Utility.ServiceLetterDownload");
            dynamic result = await ApiHelper.ServiceLetterDownload(download.PublicationNo, download.FileID, download.FileName, download.Type);
            download.Result = result.result;
            download.Path = result.path;
            return download;
        }

        /// <summary>
        /// Returns the last num characters, so GetLastStr("abcdef", 3) gives "def". A string no
        /// longer than num comes back unchanged, and a null str throws.
        /// </summary>
        public static string GetLastStr(string str, int num)
        {
            if (str.Length > num)
            {
                int index = str.Length - num;
                str = str.Substring(index, num);
            }
            else
            {
                return str;
            }
            return str;
        }

        /// <summary>
        /// Parses only the text between the first and second '?'. A URL without '?' throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static NameValueCollection GetValueCollection(string url)
        {
            return HttpUtility.ParseQueryString(url.Split('?')[1]);
        }

        /// <summary>
        /// Rebuilds a web page URL with a fresh t timestamp and the current theme. Any t or theme
        /// already present is dropped, and other parameters keep their order. The bare base page
        /// URL with a trailing slash is returned unchanged. In dark mode
        /// p?a=1&amp;t=5&amp;theme=light becomes p?a=1&amp;t=&lt;now&gt;&amp;theme=dark.
        /// </summary>
        public static string GetNewUrl(string url)
        {
            if (url == Config.BaseH5Url + "/")
            {
                return url;
            }
            var PreUrl = url.Split('?')[0];
            if (url.Contains('?'))//拼接完整的
            {
                // ParseQueryString decodes the values, and they are appended again in that decoded
                // form.
                var collection = HttpUtility.ParseQueryString(url.Split('?')[1]);
                Logger.o.Info("collection" + collection);
                string newUrl = PreUrl + "?";
                if (collection.Count >= 1)
                {
                    int i = 0;
                    foreach (string key in collection.AllKeys)
                    {
                        //不使用原始的时间戳和主题模式
                        if (key != "t" && key != "theme")
                        {
                            if (i == 0)
                            {
                                newUrl = newUrl + key + "=" + collection[key];
                            }
                            else
                            {
                                newUrl = newUrl + "&" + key + "=" + collection[key];
                            }
                            i++;
                        }
                    }

                    if (IsAppDarkTheme())
                    {
                        return newUrl + "&t=" + GetTimeStamp() + "&theme=dark";
                    }
                    else
                    {
                        return newUrl + "&t=" + GetTimeStamp() + "&theme=light";
                    }
                }
                else
                {
                    // Reached when the query part parses to no keys, as for p?, which gives
                    // p?t=<now> followed by the theme.
                    if (IsAppDarkTheme())
                    {
                        return newUrl + "t=" + GetTimeStamp() + "&theme=dark";
                    }
                    else
                    {
                        return newUrl + "t=" + GetTimeStamp() + "&theme=light";
                    }
                }
            }
            else
            {
                // A URL with no query at all gets one started here, for example p becomes
                // p?t=<now>&theme=light in light mode.
                if (IsAppDarkTheme())
                {
                    return PreUrl + "?t=" + GetTimeStamp() + "&theme=dark";
                }
                else
                {
                    return PreUrl + "?t=" + GetTimeStamp() + "&theme=light";
                }
            }
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC. Convert.ToInt64 rounds the fractional seconds
        /// to the nearest value instead of truncating them.
        /// </summary>
        public static long GetTimeStamp()
        {
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds);
        }

        public static string GetFileName(string aFile)
        {
            string strReturn = "";
            try
            {
                // Strips the text from the last dot on, so report.v2.pdf gives report.v2. A name
                // without a dot, or a null name, throws inside the try and yields an empty string
                // after logging.
                strReturn = aFile.Substring(0, aFile.LastIndexOf("."));
            }
            catch (Exception ex)
            {
                Logger.o.Info("GetFileName():" + aFile);
                Logger.o.Error(ex);
                strReturn = "";
            }
            return strReturn;
        }

        public static string GetFileExtensionName(string aFile)
        {
            try
            {
                Logger.o.Info(aFile.Length);
                // Returns the text from the last dot on, so a.b.pdf gives .pdf. With no dot, or a
                // null aFile, the exception is logged and .pdf is returned instead.
                return aFile.Substring(aFile.LastIndexOf("."), aFile.Length - aFile.LastIndexOf("."));
            }
            catch (Exception ex)
            {
                Logger.o.Info("GetFileExtensionName():" + aFile);
                Logger.o.Error(ex);
                return ".pdf";
            }
        }

        public static bool IsAppDarkTheme()
        {
            // Only DarkMode counts here, whereas GetLoginURL treats every mode other than
            // LightMode as dark.
            if (ThemeService.I.CurrentDisplayMode == ThemeService.Mode.DarkMode)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 模拟登录的url跳转时候传来值，判断url是否是模拟登录
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool IsLogin(string url)
        {
            // Both markers must appear somewhere in the URL, in either order; this is a
            // case-sensitive plain substring search.
            if (url.Contains("secret=") && url.Contains("clientId="))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Convert类型<T>的对象obj转换<M/>类型对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="M"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static M ConvertToModel<T, M>(T obj)
        {
            // M needs a public parameterless constructor. Each property of M takes the value of
            // the first property of T whose name matches ignoring case. Properties without a match
            // keep their defaults, and SetValue throws if M's property is read-only or of an
            // incompatible type.
            M m = System.Activator.CreateInstance<M>();

            var Properties_m = typeof(M).GetProperties();
            var properties1 = typeof(T).GetProperties();
            foreach (var pro_m in Properties_m)
            {
                foreach (var pro1 in properties1)
                {
                    if (pro_m.Name.ToLower() == pro1.Name.ToLower())
                    {
                        pro_m.SetValue(m, pro1.GetValue(obj, null), null);
                        break;
                    }
                }
            }

            return m;
        }

        public static string Base64Encode(string code)
        {
            // ASCII encoding turns each non-ASCII character into '?' before encoding, so such text
            // does not come back intact from Base64Decode.
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(code);
            return Convert.ToBase64String(bytes, 0, bytes.Length);
        }

        public static string Base64Decode(string code)
        {
            // Decodes with Encoding.Default rather than ASCII, and invalid Base64 throws
            // FormatException.
            byte[] bytes = Convert.FromBase64String(code);
            return System.Text.Encoding.Default.GetString(bytes);
        }

        public static async Task<bool> IsCameraSupported()
        {
            // Only checks the current camera permission status without requesting it. Any status
            // other than Granted, including one not yet asked, returns false.
            Plugin.Permissions.Abstractions.PermissionStatus status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CameraPermission>();            
            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                return true;
            }
            return false;
        }
    }
}
