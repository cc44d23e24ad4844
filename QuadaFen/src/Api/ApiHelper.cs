using Newtonsoft.Json;
using QuadaFen.Api.Dto;
using QuadaFen.Consts;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace QuadaFen.Api
{
    // REST contract with the server. Paths are relative to CurrentBaseUrl (Config.BaseUrl, i.e. the
    // host + "/api", or a profile's RedirectURL + "/api"). Bodies are JSON as Newtonsoft writes the
    // DTOs ([DataMember] names on [DataContract] classes, property names elsewhere), so the server
    // reads them case-insensitively. Typed answers come in the AbstractResponse envelope
    // {"result": ..., "success": bool, "error": {"code", "message"}}; a refused call is HTTP 200 with
    // success false and a Consts.DcpErrorCode. "Authorization: Bearer <access token>" goes with
    // every call except token, token/refresh, app/version and (when asked so) feedback/callback.
    // 401: token missing or expired (the token is renewed once and the call repeated). 404: not found.
    //
    // token        POST   token                                  {clientId, secret} -> TokenResponse (not enveloped)
    //              POST   token/refresh                          {refreshToken} -> {result: {accessToken}}; 401 when refused
    // user         GET    user/dealer-info                       -> UserDealersDto
    //              GET    app/version?appType=                   -> APPVersionDto {code, message, result: {appType, versionNo, appUrl}}
    //              PUT    user/language                          {language}
    //              POST   user/verify-code                       {mobile}
    //              PUT    user/mobile                            {code, mobile}
    //              PUT    user/email                             {email, language} -> {code: "1" done | "3" same email, message}
    //              POST   user/have-logged-app
    //              GET    user/first-login                       -> UserFirstLoginDto
    //              PUT    user/first-login                       UserFirstLoginDto
    // lookups      GET    lookups/job-titles                     -> List<SelectListItem> (also the next seven)
    //              GET    lookups/nations?type=
    //              GET    lookups/provinces?nationCode=&type=
    //              GET    lookups/cities?provinceId=&type=
    //              GET    lookups/counties?cityId=&type=
    //              GET    lookups/end-customers
    //              GET    lookups/dealers
    //              GET    lookups/equipment-types
    //              GET    service-departments/current            -> List<ServiceDepartmentDto>
    //              POST   service-members/search                 PagedMemberResultRequestDto -> PagedServiceMemberResult
    // feedback     GET    feedback/enabled                       -> "true" | "false"
    //              GET    feedback/modules                       -> FeedbackModel
    //              GET    feedback/callback?functionCode=        -> address of the feedback page (string)
    // work orders  GET    work-orders/create-form                -> WorkOrderCreateFormDto
    //              POST   work-orders                            WorkOrderSegmentDto -> WorkOrderSegmentDto
    //              GET    work-orders/{workOrderNo}              -> WorkOrderSegmentDto
    //              GET    work-orders/{workOrderNo}/edit-form    -> WorkOrderEditDto
    //              GET    work-orders/{workOrderNo}/update-form  -> WorkOrderUpdateDto
    //              PUT    work-orders/{workOrderNo}              WorkOrderBasicInfoDto
    //              PUT    work-orders/{workOrderNo}/segments     WorkOrderSegmentDto
    //              POST   work-orders/{workOrderNo}/reject       WorkOrderRejectInfoDto
    //              DELETE work-orders/{workOrderNo}
    //              POST   work-orders/search                     PagedWOResultRequestDto -> PagedWorkOrderResult
    //              POST   work-orders/my-segments                PagedMYWOResultRequestDto -> PagedWorkOrderResult
    // segments     POST   segments/{orderSegNo}/history          WORD_OrderSegmentChangeHistoryDto
    //              POST   segments/copy-history                  SegDto
    //              GET    segments/{orderSegNo}/pictures         -> List<PictureDto>
    //              GET    segments/{orderSegNo}/pictures/{type}  -> image bytes (404 when there is none)
    //              POST   segments/{orderSegNo}/pictures/{type}  multipart form, file in field "file"
    //              POST   parts/scan                             {workOrderNo, segNo, content (base64)} -> PartResultDto
    // warranty     GET    warranty-cards/{id}                    -> WarrantyCardFullDto
    //              GET    warranty-cards/by-machine/{machineNo}  -> WarrantyCardFullDto
    //              POST   warranty-cards/search                  WarrantyCardListRequest -> PageWarrantyCardListResult
    // equipment    POST   equipment/search                       EquipmentSearchDto -> EquipmentListDto
    //              GET    equipment/{serialNumber}               -> EquipmentDto
    //              POST   equipment/realtime                     {serialNumber} -> EquipmentRealTime
    //              GET    bind-requests?limit=&offset=&searchText=&serialNumber=&approvalStatus= -> BindRequestListDto
    //              GET    bind-requests/{id}                     -> BindRequestDto
    //              PUT    bind-requests/{id}                     EQBindRequest
    //              GET    unbind-requests?limit=&offset=&searchText= -> UnBindRequestListDto
    // notices      GET    notices/{id}                           -> NoticeBoard
    //              POST   notices/search                         NoticesBoardListRequest -> NoticesBoardListDto
    // letters      POST   service-letters/search                 ServiceLetterListRequest -> {data, result, amount, error} (own envelope)
    // files        GET    ebook/file?machineModel=&serialNumber=
    //              GET    service-manual/file?contentID=&language=
    //              GET    service-letters/{publicationNo}/files/{fileID}?fileName=
    //                     -> application/pdf bytes, or application/json DCPError {code, message}
    //                        (10002/10003/10004 e-book, 20002/20004 service manual)

    /// <summary>
    /// The app's REST client. Members do not throw: a failed call is logged and gives null, false or
    /// an empty answer (lists whose callers read Data unchecked); an expired access token is renewed
    /// first, and a refresh token that is gone sends the user to the sign-in page.
    /// </summary>
    public static class ApiHelper
    {
        public static string CurrentBaseUrl { get; set; } = Config.BaseUrl;

        /// <summary>
        /// Debug switch (VersionPage): when true every failed call is shown in a toast.
        /// </summary>
        public static bool IsErrorVisible { get; set; }

        /// <summary>
        /// Sender name of the MessagingCenter messages posted here.
        /// </summary>
        private const string Sender = "ApiHelper";

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private static bool isResetting;

        #region Token
        public static Task<TokenResponse> GetTokenFromApiAsync() =>
            RequestAsync<TokenResponse>(HttpMethod.Post, "token", Json(new { clientId = Config.ClientId, secret = Config.ClientSecret }), false);

        /// <summary>
        /// Renews the access token. Failures go to onError: HTTPException with StatusCode 0 when no
        /// answer came back, another HTTPException when the server failed, ResetException when the
        /// refresh token is gone or refused; with resetLogin the sign-in page is then shown too.
        /// </summary>
        public static async Task RefreshTokenFromApiAsync(bool resetLogin, Action<Exception> onError)
        {
            try
            {
                await RefreshTokenAsync();
            }
            catch (Exception e)
            {
                if (resetLogin && e is ResetException)
                {
                    ResetLogin();
                }
                onError?.Invoke(e);
            }
        }
        #endregion Token

        #region User
        public static async Task<UserDealersDto> GetUserDealerInfoAsync() => Result(await RequestAsync<UserDealersResponse>(HttpMethod.Get, "user/dealer-info"));

        public static async Task<APPVersionResult> GetAPPVersionInfo(string appType) => Result(await RequestAsync<APPVersionResponse>(HttpMethod.Get, "app/version?appType=" + Q(appType), null, false))?.Result;

        public static async Task ChangeLanguage(string language) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Put, "user/language", Json(new { language })));

        public static async Task<bool> GetVerifyCode(string mobile) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Post, "user/verify-code", Json(new { mobile })));

        public static async Task<bool> ChangeUserMobile(string code, string mobile) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Put, "user/mobile", Json(new { code, mobile })));

        /// <summary>
        /// True only when the server sent the confirmation mail; the same address again is false.
        /// </summary>
        public static async Task<bool> ChangeUserEmail(string email, string language) => Result(await RequestAsync<EmailResponse>(HttpMethod.Put, "user/email", Json(new { email, language })))?.code == Consts.EmailResponse.Success;

        public static async Task<bool> UpdateUsersFirstLogin() => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Post, "user/have-logged-app"));

        public static async Task<UserFirstLoginDto> GetUserFirstLoginInfo() => Result(await RequestAsync<UserFirstLoginResponse>(HttpMethod.Get, "user/first-login"));

        public static async Task<bool> UpdateUserFirstLoginInfo(UserFirstLoginDto info) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Put, "user/first-login", Json(info)));
        #endregion User

        #region Lookups
        public static Task<List<SelectListItem>> GetJobTitleList() => GetListAsync("lookups/job-titles");

        public static Task<List<SelectListItem>> GetNationList(int type) => GetListAsync("lookups/nations?type=" + type);

        public static Task<List<SelectListItem>> GetProvinceList(string nationCode, int type) => GetListAsync("lookups/provinces?nationCode=" + Q(nationCode) + "&type=" + type);

        public static Task<List<SelectListItem>> GetCityList(string provinceId, int type) => GetListAsync("lookups/cities?provinceId=" + Q(provinceId) + "&type=" + type);

        public static Task<List<SelectListItem>> GetCountyList(string cityId, int type) => GetListAsync("lookups/counties?cityId=" + Q(cityId) + "&type=" + type);

        public static Task<List<SelectListItem>> GetEndCustomerList() => GetListAsync("lookups/end-customers");

        public static Task<List<SelectListItem>> GetDealerList() => GetListAsync("lookups/dealers");

        public static Task<List<SelectListItem>> GetEquipmentTypeList() => GetListAsync("lookups/equipment-types");

        public static async Task<List<ServiceDepartmentDto>> GetCurrentServiceDepartments() => Result(await RequestAsync<ServiceDepartmentResponse>(HttpMethod.Get, "service-departments/current"));

        /// <summary>
        /// Always asks the server; forceRefresh concerns the caller's cache.
        /// </summary>
        public static async Task<PagedServiceMemberResult> GetServiceMembers(PagedMemberResultRequestDto request, bool forceRefresh) => Result(await RequestAsync<ServiceMembersResponse>(HttpMethod.Post, "service-members/search", Json(request)));

        private static async Task<List<SelectListItem>> GetListAsync(string path) => Result(await RequestAsync<SelectListItemResponse>(HttpMethod.Get, path));
        #endregion Lookups

        #region Feedback
        public static async Task<bool> GetIsFeedback() => bool.TryParse(Result(await RequestAsync<CommonResponse>(HttpMethod.Get, "feedback/enabled")), out bool isFeedback) && isFeedback;

        public static async Task<FeedbackModel> GetFeedbackModules() => Result(await RequestAsync<FeedbackModelResponse>(HttpMethod.Get, "feedback/modules"));

        /// <summary>
        /// Address of the feedback page for a function; withToken sends the user's token along.
        /// </summary>
        public static async Task<string> GetCallbackString(string functionCode, bool withToken) => Result(await RequestAsync<CommonResponse>(HttpMethod.Get, "feedback/callback?functionCode=" + Q(functionCode), null, withToken));
        #endregion Feedback

        #region Work orders
        public static async Task<WorkOrderCreateFormDto> GetWorkOrderCreate() => Result(await RequestAsync<WorkOrderCreateFormResponse>(HttpMethod.Get, "work-orders/create-form"));

        public static async Task<WorkOrderSegmentDto> CreateWorkOrder(WorkOrderSegmentDto workOrder) => Result(await RequestAsync<WorkOrderResponse>(HttpMethod.Post, "work-orders", Json(workOrder)));

        public static async Task<WorkOrderSegmentDto> GetWorkOrderByWorkOrderNo(string workOrderNo) => Result(await RequestAsync<WorkOrderResponse>(HttpMethod.Get, "work-orders/" + Q(workOrderNo)));

        public static async Task<WorkOrderEditDto> GetWorkOrderEditByWorkOrderNo(string workOrderNo) => Result(await RequestAsync<WorkOrderEditResponse>(HttpMethod.Get, "work-orders/" + Q(workOrderNo) + "/edit-form"));

        public static async Task<WorkOrderUpdateDto> GetWorkOrderUpdateByWorkOrderNo(string workOrderNo) => Result(await RequestAsync<WorkOrderUpdateResponse>(HttpMethod.Get, "work-orders/" + Q(workOrderNo) + "/update-form"));

        public static async Task<bool> UpdateWorkOrder(WorkOrderBasicInfoDto workOrder) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Put, "work-orders/" + Q(workOrder.WorkOrderNo), Json(workOrder)));

        public static async Task<bool> UpdateWorkOrderSegment(WorkOrderSegmentDto workOrder) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Put, "work-orders/" + Q(workOrder.WorkOrderNo) + "/segments", Json(workOrder)));

        public static async Task<bool> UpdateWorkOrderRejectInfo(WorkOrderRejectInfoDto rejectInfo) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Post, "work-orders/" + Q(rejectInfo.WorkOrderNo) + "/reject", Json(rejectInfo)));

        /// <summary>
        /// Withdraws a work order; the caller passes the work order number.
        /// </summary>
        public static async Task<bool> DeleteWorkOrderSegment(string workOrderNo) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Delete, "work-orders/" + Q(workOrderNo)));

        /// <summary>
        /// Null when the server failed; a result with only isOffline set when it could not be
        /// reached.
        /// </summary>
        public static async Task<PagedWorkOrderResult> GetWorkOrders(PagedWOResultRequestDto request) => Result(await RequestAsync<PagedWorkOrderResponse>(HttpMethod.Post, "work-orders/search", Json(request))) ?? WhenOffline(new PagedWorkOrderResult { isOffline = true });

        public static async Task<PagedWorkOrderResult> GetWorkOrdersBySegStatus(PagedMYWOResultRequestDto request) => Result(await RequestAsync<PagedWorkOrderResponse>(HttpMethod.Post, "work-orders/my-segments", Json(request))) ?? WhenOffline(new PagedWorkOrderResult { isOffline = true });
        #endregion Work orders

        #region Segments
        public static async Task<bool> UpdateSegmentItem(WORD_OrderSegmentChangeHistoryDto history) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Post, "segments/" + Q(history.OrderSegNo) + "/history", Json(history)));

        public static async Task<bool> CopyFinishedSegHistory(SegDto segDto) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Post, "segments/copy-history", Json(segDto)));

        public static async Task<List<PictureDto>> GetWorkorderPictureNames(string orderSegNo) => Result(await RequestAsync<PicturesResponse>(HttpMethod.Get, "segments/" + Q(orderSegNo) + "/pictures"));

        /// <summary>
        /// Writes the picture to localPath; false when there is none or it could not be fetched.
        /// </summary>
        public static Task<bool> DownloadPicture(string orderSegNo, string pictureType, string localPath) =>
            SendAsync(HttpMethod.Get, PicturePath(orderSegNo, pictureType), null, true, async response =>
            {
                EnsureSuccess(response);
                File.WriteAllBytes(localPath, await response.Content.ReadAsByteArrayAsync());
                return true;
            });

        /// <summary>
        /// Sends the local file at picture.Path as the segment's picture of picture.Type.
        /// </summary>
        public static async Task<bool> UploadPicture(PictureDto picture) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Post, PicturePath(picture.OrderSegNo, picture.Type),
            () => new MultipartFormDataContent { { new ByteArrayContent(File.ReadAllBytes(picture.Path)), "file", Path.GetFileName(picture.Path) } }));

        public static async Task<PartResultDto> GetPartScanInfo(string workOrderNo, string segNo, string content) => Result(await RequestAsync<PartResponse>(HttpMethod.Post, "parts/scan", Json(new { workOrderNo, segNo, content })));

        private static string PicturePath(string orderSegNo, string pictureType) => "segments/" + Q(orderSegNo) + "/pictures/" + Q(pictureType);
        #endregion Segments

        #region Warranty cards
        public static async Task<WarrantyCardFullDto> GetWarrantyCard(int id) => Result(await RequestAsync<WarrantyCardFullDtoResponse>(HttpMethod.Get, "warranty-cards/" + id));

        public static async Task<WarrantyCardFullDto> GetWarrantyCardByMachineNo(string machineNo) => Result(await RequestAsync<WarrantyCardFullDtoResponse>(HttpMethod.Get, "warranty-cards/by-machine/" + Q(machineNo)));

        /// <summary>
        /// Never null: a failed call gives an empty page, with IsOffline set when the server could
        /// not be reached.
        /// </summary>
        public static async Task<PageWarrantyCardListResult> GetWarrantyCardList(WarrantyCardListRequest request) => Result(await RequestAsync<WarrantyCardListResponse>(HttpMethod.Post, "warranty-cards/search", Json(request)))
            ?? new PageWarrantyCardListResult { IsOffline = Utility.GetIsOfflineFlag(), Data = new List<WarrantyCardListItem>() };
        #endregion Warranty cards

        #region Equipment
        /// <summary>
        /// The three lists and the real-time data are never null; a failed call gives an empty one.
        /// </summary>
        public static async Task<EquipmentListDto> GetEquipmentsByParameters(EquipmentSearchDto search) => Result(await RequestAsync<EquipmentListResponse>(HttpMethod.Post, "equipment/search", Json(search))) ?? new EquipmentListDto();

        public static async Task<EquipmentDto> GetEquipmentBySerialNumber(string serialNumber) => Result(await RequestAsync<EquipmentResponse>(HttpMethod.Get, "equipment/" + Q(serialNumber)));

        public static async Task<EquipmentRealTime> GetEquipmentRealTimeDataBySerialNumber(string serialNumber) => Result(await RequestAsync<EquipmentRealTimeResponse>(HttpMethod.Post, "equipment/realtime", Json(new EquipmentRealTimeSearchDto { serialNumber = serialNumber }))) ?? new EquipmentRealTime();

        public static async Task<BindRequestListDto> GetBindListByParameters(int limit, int offset, string searchText, string serialNumber, string approvalStatus) =>
            Result(await RequestAsync<BindRequestListResponse>(HttpMethod.Get, "bind-requests?limit=" + limit + "&offset=" + offset + "&searchText=" + Q(searchText) + "&serialNumber=" + Q(serialNumber) + "&approvalStatus=" + Q(approvalStatus))) ?? new BindRequestListDto();

        public static async Task<BindRequestDto> GetBindRequestByBoundId(long boundId) => Result(await RequestAsync<BindRequestResponse>(HttpMethod.Get, "bind-requests/" + boundId));

        public static async Task<bool> UpdateBindRequest(EQBindRequest bindRequest) => Succeeded(await RequestAsync<CommonResponse>(HttpMethod.Put, "bind-requests/" + bindRequest.Id, Json(bindRequest)));

        public static async Task<UnBindRequestListDto> GetUnBindListByParameters(int limit, int offset, string searchText) =>
            Result(await RequestAsync<UnBindRequestListResponse>(HttpMethod.Get, "unbind-requests?limit=" + limit + "&offset=" + offset + "&searchText=" + Q(searchText))) ?? new UnBindRequestListDto();
        #endregion Equipment

        #region Notices and service letters
        public static async Task<NoticeBoard> GetNoticesBoardInfo(int id) => Result(await RequestAsync<NoticeBoardDtoResponse>(HttpMethod.Get, "notices/" + id));

        public static async Task<NoticesBoardListDto> GetNoticesBoardList(NoticesBoardListRequest request) => Result(await RequestAsync<NoticesBoardListDtoResponse>(HttpMethod.Post, "notices/search", Json(request)));

        /// <summary>
        /// The letter list has its own envelope; its rows and total are repacked here.
        /// </summary>
        public static async Task<ServiceLetterListDto> GetServiceLetterList(ServiceLetterListRequest request)
        {
            var response = await RequestAsync<ServiceLetterListResponse>(HttpMethod.Post, "service-letters/search", Json(request));
            if (response?.error != null)
            {
                Refused(response.error);
                return null;
            }
            return response == null ? null : new ServiceLetterListDto { Data = response.data, Amount = response.amount };
        }
        #endregion Notices and service letters

        #region Files
        public static Task<dynamic> EBookDownload(string machineModel, string serialNumber, int type) =>
            DownloadFileAsync("ebook/file?machineModel=" + Q(machineModel) + "&serialNumber=" + Q(serialNumber), machineModel + "_" + serialNumber + ".pdf", type);

        public static Task<dynamic> ServiceManualDownload(long contentId, string language, int type) =>
            DownloadFileAsync("service-manual/file?contentID=" + contentId + "&language=" + Q(language), contentId + "_" + language + ".pdf", type);

        public static Task<dynamic> ServiceLetterDownload(string publicationNo, string fileId, string fileName, int type) =>
            DownloadFileAsync("service-letters/" + Q(publicationNo) + "/files/" + Q(fileId) + "?fileName=" + Q(fileName), fileName, type);

        /// <summary>
        /// Saves a PDF: type 0 into the cache folder (a copy for the share sheet), 1 into "Download"
        /// under the app data folder. The answer has "result" (1 when saved, otherwise the server's
        /// DcpErrorCode, or 0 when nothing usable came back) and "path" (the file, when saved).
        /// </summary>
        private static async Task<dynamic> DownloadFileAsync(string path, string fileName, int type)
        {
            return await SendAsync(HttpMethod.Get, path, null, true, async response =>
            {
                if (response.Content.Headers.ContentType?.MediaType == "application/json")
                {
                    return new { result = JsonConvert.DeserializeObject<DCPError>(await response.Content.ReadAsStringAsync()).code, path = (string)null };
                }
                EnsureSuccess(response);
                string folder = type == 1 ? Path.Combine(FileSystem.AppDataDirectory, "Download") : FileSystem.CacheDirectory;
                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, fileName);
                File.WriteAllBytes(file, await response.Content.ReadAsByteArrayAsync());
                return new { result = 1, path = file };
            }) ?? new { result = 0, path = (string)null };
        }
        #endregion Files

        #region Sending
        private static Func<HttpContent> Json(object body)
        {
            return () => new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
        }

        private static string Q(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        private static Task<TResponse> RequestAsync<TResponse>(HttpMethod method, string path, Func<HttpContent> content = null, bool auth = true)
        {
            return SendAsync(method, path, content, auth, async response =>
            {
                EnsureSuccess(response);
                return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
            });
        }

        /// <summary>
        /// Sends one call and hands the answer to read. With auth an expired access token is renewed
        /// first, and once more when the server answers 401. Any failure is logged and gives the
        /// default value; a refresh token that is gone shows the sign-in page.
        /// </summary>
        private static async Task<T> SendAsync<T>(HttpMethod method, string path, Func<HttpContent> content, bool auth, Func<HttpResponseMessage, Task<T>> read)
        {
            try
            {
                if (auth && AuthService.I.IsTokenExpired)
                {
                    await RefreshTokenAsync();
                }
                var response = await SendOnceAsync(method, path, content, auth);
                if (auth && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    response.Dispose();
                    await RefreshTokenAsync();
                    response = await SendOnceAsync(method, path, content, auth);
                }
                using (response)
                {
                    return await read(response);
                }
            }
            catch (Exception e)
            {
                Logger.o.Error(e, "ApiHelper " + method + " " + path);
                if (e is ResetException)
                {
                    ResetLogin();
                }
                else if (IsErrorVisible)
                {
                    Toast(method + " " + path, e.Message);
                }
                return default;
            }
        }

        /// <summary>
        /// Throws HTTPException with StatusCode 0 when no answer came back; any answer, whatever its
        /// status, counts as online.
        /// </summary>
        private static async Task<HttpResponseMessage> SendOnceAsync(HttpMethod method, string path, Func<HttpContent> content, bool auth)
        {
            var request = new HttpRequestMessage(method, CurrentBaseUrl + "/" + path) { Content = content?.Invoke() };
            if (auth)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AuthService.I.UserProfile.Token);
            }
            HttpResponseMessage response;
            try
            {
                response = await client.SendAsync(request);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                SetOffline(true);
                throw new HTTPException(0, e.Message);
            }
            SetOffline(false);
            return response;
        }

        private static void EnsureSuccess(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                throw new HTTPException(response.StatusCode, response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Renews the access token with the refresh token and saves the profile, so the new token
        /// outlives a restart. Throws ResetException when the refresh token is missing, expired or
        /// refused.
        /// </summary>
        private static async Task RefreshTokenAsync()
        {
            var profile = AuthService.I.UserProfile;
            if (string.IsNullOrEmpty(profile.RefreshToken) || AuthService.I.IsRefreshTokenExpired)
            {
                throw new ResetException();
            }
            using (var response = await SendOnceAsync(HttpMethod.Post, "token/refresh", Json(new { refreshToken = profile.RefreshToken }), false))
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new ResetException();
                }
                EnsureSuccess(response);
                string accessToken = JsonConvert.DeserializeObject<RefreshTokenResponse>(await response.Content.ReadAsStringAsync())?.result?.accessToken;
                if (string.IsNullOrEmpty(accessToken))
                {
                    throw new ResetException();
                }
                profile.Token = accessToken;
                profile.LastTokenTime = DateTime.Now;
                AuthService.I.SaveProfile();
            }
        }
        #endregion Sending

        #region Answers
        private static T Result<T>(AbstractResponse<T> response)
        {
            return Succeeded(response) ? response.result : default;
        }

        private static bool Succeeded<T>(AbstractResponse<T> response)
        {
            if (response != null && !response.success)
            {
                Refused(response.error);
            }
            return response != null && response.success;
        }

        /// <summary>
        /// A refusal saying the work order changed meanwhile is shown to the user and the work order
        /// lists are told to reload; any other refusal is shown only when IsErrorVisible.
        /// </summary>
        private static void Refused(DCPError error)
        {
            Logger.o.Warn("ApiHelper refused: " + error?.code + " " + error?.message);
            string message = null;
            switch (error?.code)
            {
                case DcpErrorCode.OrderCompletedError:
                    message = AppResources.OrderCompleted;
                    break;
                case DcpErrorCode.OrderStatusChangedError:
                    message = AppResources.OrderStatusChangedError;
                    break;
                case DcpErrorCode.DepartmentPermissionError:
                case DcpErrorCode.ServiceMemberRemovedError:
                    message = AppResources.OrderContentEditedError;
                    break;
                case DcpErrorCode.CCWorkOrderError:
                    message = AppResources.CCOrderReturnError;
                    break;
            }
            if (message != null)
            {
                Toast(message);
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(Sender, MessagingCenterName.RefreshList));
            }
            else if (IsErrorVisible)
            {
                Toast(AppResources.Error, error?.message);
            }
        }

        /// <summary>
        /// The offline answer when the last call got no answer at all, else null.
        /// </summary>
        private static T WhenOffline<T>(T offlineAnswer) where T : class
        {
            return Utility.GetIsOfflineFlag() ? offlineAnswer : null;
        }

        /// <summary>
        /// Stores whether calls get answers; on a change the network notices and lists are told
        /// (they listen with a string sender and with the Application as sender), and when calls
        /// stop getting answers the user is offered offline mode.
        /// </summary>
        private static void SetOffline(bool offline)
        {
            if (Utility.GetIsOfflineFlag() == offline)
            {
                return;
            }
            Utility.SetIsOfflineFlag(offline);
            Device.BeginInvokeOnMainThread(() =>
            {
                MessagingCenter.Send(Sender, MessagingCenterName.NetworkStateChanged);
                MessagingCenter.Send(Application.Current, MessagingCenterName.NetworkStateChanged);
                if (offline)
                {
                    _ = Utility.TrySetOfflineMode();
                }
            });
        }

        /// <summary>
        /// Shows the sign-in page once for all calls that find the refresh token gone; the same user
        /// signing in again goes back to where they were.
        /// </summary>
        private static void ResetLogin()
        {
            if (isResetting)
            {
                return;
            }
            isResetting = true;
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await AuthService.I.LogoutKeepUser("//IndexPage", true);
                }
                catch (Exception e)
                {
                    Logger.o.Error(e);
                }
                finally
                {
                    isResetting = false;
                }
            });
        }

        private static void Toast(string message, string detail = null)
        {
            Device.BeginInvokeOnMainThread(async () => await PopupToast.Display(message, detail));
        }
        #endregion Answers
    }
}
