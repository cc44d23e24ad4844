/*
 * Loads one work order and its status log, and lets the user record each next step of the order.
 * When the page appears, GetWorkOrderItem runs RefreshPage in the background. RefreshPage reads
 * the last stored log, fetches the order from the API, then either inserts a log entry or
 * re-fetches the log, and finally hands the status and log list to the detail view model on the
 * main thread. Each step handler checks the shared App.IsPress flag and the view model's matching
 * Allowed flag, then opens an AskCheckInPage; on confirmation it inserts a log entry, appends it,
 * sets a new status id and flags a GPS refresh that OnDisappearing carries out. Location handlers
 * instead navigate to the location page with the order id and step status in the query string. The
 * back button and the More button both open WorkOrderLogMenuPopupPage, whose callback hands back a
 * status id.
 */
using Rg.Plugins.Popup.Services;
using QuadaFen.Controls;
using QuadaFen.Models;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using QuadaFen.Views.SignPage;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StackLayout = QuadaFen.Controls.StackLayout;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderLogPage : ContentPage
    {
        #region Property
        /// <summary>
        /// Latest log entries for this order as read by WorkOrderService.GetOffLastWorkOrderLog.
        /// RefreshPage fills it twice, first by WorkOrderItem's id and then by the API order's id,
        /// and the step handlers pass it to AskCheckInPage, so it is null until the first read has
        /// finished.
        /// </summary>
        public IEnumerable<WorkOrderLogInfo> _LastWorkOrderList;
        /// <summary>
        /// Must be set before the page appears, because RefreshPage reads WorkOrderItem.WorkOrderId
        /// as its first step; the step handlers also pass it on to AskCheckInPage.
        /// </summary>
        public WorkOrderInfo WorkOrderItem { get; set; }
        /// <summary>
        /// Becomes true after the first hardware back press opens the menu popup; while it is
        /// false, a successful step also opens that popup. Nothing in this class sets it back to
        /// false, so later back presses go straight to the main page.
        /// </summary>
        private bool _MenuIsShow = false;

        /// <summary>
        /// Starts as an empty instance and is replaced by the API result in RefreshPage. Its
        /// WorkOrderId feeds the popups, the location routes and WorkHoursPage; if the API returns
        /// null, the continuation in RefreshPage stops before touching the UI.
        /// </summary>
        private WorkOrderInfo _workOrderInfo = new WorkOrderInfo();
        /// <summary>
        /// Holds the status id, the per-step Allowed flags checked by the click handlers and the
        /// log list; every handler and RefreshPage write to this one instance.
        /// </summary>
        private WorkOrderDetailViewModel _WorkOrderViewModel = new WorkOrderDetailViewModel();
        private WorkOrderLogInfo _lastWorkOrderLogInfo = new WorkOrderLogInfo();
        #endregion

        //建構式；
        public WorkOrderLogPage()
        {
            InitializeComponent();

            // Title comes from the localized "work_order" string for AppSetting.culture,
            // upper-cased with the current culture's rules.
            this.Title = ZalviTra.WorkOrderLC.GetString("work_order", AppSetting.culture).ToUpper();
        }

        #region Page Event
        /// <summary>
        /// Returning true stops Xamarin.Forms from doing its own back navigation on every press.
        /// The first press opens the menu popup for the loaded order with status 0. Its callback
        /// clears workOrderIsRefresh, sends status 1 to the main page and any other id back one
        /// level with that id as query; for example, 4 gives "..?WorkOrderStatusId=4". A later
        /// press sets status 1 and goes to the main page without the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (_MenuIsShow == false)
            {
                _ = PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, false, _workOrderInfo.WorkOrderId, 0, workOrderStatusId =>
                {
                    ConnVariables.workOrderIsRefresh = false;
                    switch (workOrderStatusId)
                    {
                        case 1:
                            _ = Shell.Current.GoToAsync($"//mainpage");
                            break;
                        default:
                            _ = Shell.Current.GoToAsync($"..?WorkOrderStatusId={workOrderStatusId}");
                            break;
                    }
                }));
                // Set without waiting for the popup, so the next back press takes the else branch.
                _MenuIsShow = true;
            }
            else
            {
                _WorkOrderViewModel.WorkOrderStatusId = 1;
                _ = Shell.Current.GoToAsync($"//mainpage");
            }
            return true;
        }
        /// <summary>
        /// Runs on every appearance, so each return to this page reloads the order and its log, and
        /// the reload's finally block also clears App.IsPress.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await GetWorkOrderItem();
        }

        /// <summary>
        /// Consumes the gpsIsRefresh flag set after a successful step. The flag is cleared before
        /// the await, so one setting of the flag leads to one location request even if the page
        /// disappears again meanwhile.
        /// </summary>
        protected async override void OnDisappearing()
        {
            base.OnDisappearing();

            if (ConnVariables.gpsIsRefresh)
            {
                ConnVariables.gpsIsRefresh = false;
                await GeolocationService.GetLastLocation();
            }
        }

        #region Menu_Clicked
        /// <summary>
        /// Opens the menu popup with true and two zeros in place of the order id and status; the
        /// callback only stores the chosen status id in the view model and does not navigate.
        /// </summary>
        private void More_Clicked(object sender, EventArgs e)
        {
            _ = PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, true, 0, 0, workOrderStatusId =>
            {
                _WorkOrderViewModel.WorkOrderStatusId = workOrderStatusId;
            }));
        }
        #endregion
        #endregion

        #region 執行 GetWorkOrderItem
        /// <summary>
        /// Clears workOrderIsRefresh before the reload; RefreshPage sets it back to true only when
        /// no log entries are stored for the order.
        /// </summary>
        private async Task GetWorkOrderItem()
        {
            ConnVariables.workOrderIsRefresh = false;
            // RefreshPage is async void, so this Task.Run wraps a plain Action. The awaited task
            // finishes once RefreshPage reaches its first pending await, and the rest of the
            // refresh runs on its own, off the UI thread.
            await Task.Run(() => RefreshPage());
        }
        #endregion

        #region 物件事件

        #region 開始
        /// <summary>
        /// Begin step. The step handlers share this flow: show the loading mask, leave if
        /// App.IsPress is already set, set the flag, and stop with it cleared when the view model's
        /// matching Allowed flag is false. Otherwise AskCheckInPage is pushed modally with two
        /// callbacks: the confirm callback records the step as status 2, and the cancel callback
        /// releases the flag and the mask.
        /// </summary>
        private async void BeginImage_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                // A tap while another step is still in progress returns here without opening
                // anything.
                if (App.IsPress)
                    return;

                App.IsPress = true;

                if (_WorkOrderViewModel.BeginAllowed == false)
                {
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                _ = Navigation.PushModalAsync(new AskCheckInPage(
                    WorkOrderItem,
                    _LastWorkOrderList,
                    async isACK =>
                    {
                        // Waits one second, then pops the modal page and hides the mask before
                        // inserting the log entry.
                        await Task.Delay(1000);
                        Navigation.PopModalAsync();
                        UserDialogs.Instance.HideLoading();

                        // The new entry is used only when the call returns an object with
                        // IsSuccess true; on null or failure nothing on the page changes. In this
                        // class, only the next RefreshPage clears App.IsPress on this path.
                        WorkOrderLogInfo workOrderLogInfo = await WorkOrderService.InsertWorkOrderLog();
                        if (workOrderLogInfo != null && workOrderLogInfo.IsSuccess == true)
                        {
                            // Appends to the view model's list and moves the status to 2 locally;
                            // the next refresh replaces both from stored data.
                            _WorkOrderViewModel.WorkOrderLogInfoList.Add(workOrderLogInfo);
                            _WorkOrderViewModel.WorkOrderStatusId = 2;
                            // Makes OnDisappearing fetch the last GPS location when the page is
                            // left.
                            ConnVariables.gpsIsRefresh = true;

                            // Only while the back-button menu has not been opened yet. The popup
                            // then gets the order id and the new status 2, with no callback.
                            if (_MenuIsShow == false)
                                await PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, false, _workOrderInfo.WorkOrderId, 2));
                        }
                    },
                    isCancel =>
                    {
                        // Cancel path: clears the press guard and the mask so the step can be
                        // tried again.
                        App.IsPress = false;
                        UserDialogs.Instance.HideLoading();
                    }));
            }
            catch
            {
                // Covers exceptions thrown before or while starting the modal push; the callbacks
                // run later and are not covered by this catch.
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region 派工
        /// <summary>
        /// Dispatch step: the same flow as the begin step, gated by DispatchingAllowed, and a
        /// confirmed check-in records status 3.
        /// </summary>
        private async void DispatchingImage_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                if (_WorkOrderViewModel.DispatchingAllowed == false)
                {
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                _ = Navigation.PushModalAsync(new AskCheckInPage(
                    WorkOrderItem,
                    _LastWorkOrderList,
                    async isACK =>
                    {
                        await Task.Delay(1000);
                        Navigation.PopModalAsync();
                        UserDialogs.Instance.HideLoading();

                        WorkOrderLogInfo workOrderLogInfo = await WorkOrderService.InsertWorkOrderLog();
                        if (workOrderLogInfo != null && workOrderLogInfo.IsSuccess == true)
                        {
                            _WorkOrderViewModel.WorkOrderLogInfoList.Add(workOrderLogInfo);
                            _WorkOrderViewModel.WorkOrderStatusId = 3;
                            ConnVariables.gpsIsRefresh = true;

                            // Opens the menu popup with status 3 when the back-button menu has not
                            // been shown yet.
                            if (_MenuIsShow == false)
                                await PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, false, _workOrderInfo.WorkOrderId, 3));
                        }
                    },
                    isCancel =>
                    {
                        App.IsPress = false;
                        UserDialogs.Instance.HideLoading();
                    }));
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Dispatch location: opens the location page instead of a check-in. The route carries
        /// DispatchingAllowed as "True" or "False", the loaded order id and status 3, for example
        /// "//locationpage?IsAllowed=True&amp;WorkOrderId=15&amp;WorkOrderStatusId=3". No Allowed
        /// check stops the navigation here; the flag travels in the route. The guard is cleared
        /// here only on exception.
        /// </summary>
        private async void DispatchingLocation_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                _ = Shell.Current.GoToAsync($"//locationpage?IsAllowed={_WorkOrderViewModel.DispatchingAllowed}&WorkOrderId={_workOrderInfo.WorkOrderId}&WorkOrderStatusId=3");
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region 離開
        /// <summary>
        /// Departure step, gated by DeparturingAllowed; a confirmed check-in records status 4.
        /// </summary>
        private async void DeparturingImage_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                if (_WorkOrderViewModel.DeparturingAllowed == false)
                {
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                _ = Navigation.PushModalAsync(new AskCheckInPage(
                    WorkOrderItem,
                    _LastWorkOrderList,
                    async isACK =>
                    {
                        await Task.Delay(1000);
                        Navigation.PopModalAsync();
                        UserDialogs.Instance.HideLoading();

                        WorkOrderLogInfo workOrderLogInfo = await WorkOrderService.InsertWorkOrderLog();
                        if (workOrderLogInfo != null && workOrderLogInfo.IsSuccess == true)
                        {
                            _WorkOrderViewModel.WorkOrderLogInfoList.Add(workOrderLogInfo);
                            _WorkOrderViewModel.WorkOrderStatusId = 4;
                            ConnVariables.gpsIsRefresh = true;

                            if (_MenuIsShow == false)
                                await PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, false, _workOrderInfo.WorkOrderId, 4));
                        }
                    },
                    isCancel =>
                    {
                        App.IsPress = false;
                        UserDialogs.Instance.HideLoading();
                    }));
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Departure location: the same route as the dispatch location, with DeparturingAllowed and
        /// status 4.
        /// </summary>
        private async void DeparturingLocation_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                _ = Shell.Current.GoToAsync($"//locationpage?IsAllowed={_WorkOrderViewModel.DeparturingAllowed}&WorkOrderId={_workOrderInfo.WorkOrderId}&WorkOrderStatusId=4");
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region 抵達
        /// <summary>
        /// Arrival step, gated by ArrivedAllowed; a confirmed check-in records status 5.
        /// </summary>
        private async void ArrivingImage_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                if (_WorkOrderViewModel.ArrivedAllowed == false)
                {
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                _ = Navigation.PushModalAsync(new AskCheckInPage(
                    WorkOrderItem,
                    _LastWorkOrderList,
                    async isACK =>
                    {
                        await Task.Delay(1000);
                        Navigation.PopModalAsync();
                        UserDialogs.Instance.HideLoading();

                        WorkOrderLogInfo workOrderLogInfo = await WorkOrderService.InsertWorkOrderLog();
                        if (workOrderLogInfo != null && workOrderLogInfo.IsSuccess == true)
                        {
                            _WorkOrderViewModel.WorkOrderLogInfoList.Add(workOrderLogInfo);
                            _WorkOrderViewModel.WorkOrderStatusId = 5;
                            ConnVariables.gpsIsRefresh = true;

                            if (_MenuIsShow == false)
                                await PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, false, _workOrderInfo.WorkOrderId, 5));
                        }
                    },
                    isCancel =>
                    {
                        App.IsPress = false;
                        UserDialogs.Instance.HideLoading();
                    }));
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Arrival location: the same route, with ArrivedAllowed and status 5.
        /// </summary>
        private async void ArrivingLocation_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                _ = Shell.Current.GoToAsync($"//locationpage?IsAllowed={_WorkOrderViewModel.ArrivedAllowed}&WorkOrderId={_workOrderInfo.WorkOrderId}&WorkOrderStatusId=5");
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region 完工
        /// <summary>
        /// Finishing step: no check-in and no status change happen here. When FinishingAllowed is
        /// true, it opens WorkHoursPage modally with the loaded order, and the mask and guard are
        /// not cleared here on success.
        /// </summary>
        private async void FinishingImage_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                if (_WorkOrderViewModel.FinishingAllowed == false)
                {
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                _ = Navigation.PushModalAsync(new WorkHoursPage(_workOrderInfo));
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region 簽核
        /// <summary>
        /// Sign-off step, gated by FinishedAllowed; a confirmed check-in records status 7.
        /// </summary>
        private async void FinishedImage_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                if (_WorkOrderViewModel.FinishedAllowed == false)
                {
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                _ = Navigation.PushModalAsync(new AskCheckInPage(
                    WorkOrderItem,
                    _LastWorkOrderList,
                    async isACK =>
                    {
                        await Task.Delay(1000);
                        Navigation.PopModalAsync();
                        UserDialogs.Instance.HideLoading();

                        WorkOrderLogInfo workOrderLogInfo = await WorkOrderService.InsertWorkOrderLog();
                        if (workOrderLogInfo != null && workOrderLogInfo.IsSuccess == true)
                        {
                            _WorkOrderViewModel.WorkOrderLogInfoList.Add(workOrderLogInfo);
                            _WorkOrderViewModel.WorkOrderStatusId = 7;
                            ConnVariables.gpsIsRefresh = true;

                            if (_MenuIsShow == false)
                                await PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, false, _workOrderInfo.WorkOrderId, 7));
                        }
                    },
                    isCancel =>
                    {
                        App.IsPress = false;
                        UserDialogs.Instance.HideLoading();
                    }));
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #region 結案
        /// <summary>
        /// Closing step, gated by CompletedAllowed; a confirmed check-in records status 8.
        /// </summary>
        private async void CompletedImage_ClickedAsync(object sender, EventArgs e)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(ZalviTra.WorkOrderLC.GetString("loading", AppSetting.culture), MaskType.Black);

                if (App.IsPress)
                    return;

                App.IsPress = true;

                if (_WorkOrderViewModel.CompletedAllowed == false)
                {
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                _ = Navigation.PushModalAsync(new AskCheckInPage(
                    WorkOrderItem,
                    _LastWorkOrderList,
                    async isACK =>
                    {
                        await Task.Delay(1000);
                        Navigation.PopModalAsync();
                        UserDialogs.Instance.HideLoading();

                        WorkOrderLogInfo workOrderLogInfo = await WorkOrderService.InsertWorkOrderLog();
                        if (workOrderLogInfo != null && workOrderLogInfo.IsSuccess == true)
                        {
                            _WorkOrderViewModel.WorkOrderLogInfoList.Add(workOrderLogInfo);
                            _WorkOrderViewModel.WorkOrderStatusId = 8;
                            ConnVariables.gpsIsRefresh = true;

                            if (_MenuIsShow == false)
                                await PopupNavigation.Instance.PushAsync(new WorkOrderLogMenuPopupPage(BeginImageGrid, false, _workOrderInfo.WorkOrderId, 8));
                        }
                    },
                    isCancel =>
                    {
                        App.IsPress = false;
                        UserDialogs.Instance.HideLoading();
                    }));
            }
            catch
            {
                App.IsPress = false;
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion

        #endregion

        #region 其他方法

        //重新整理頁面
        public async void RefreshPage()
        {
            //取得最後異動單管紀錄 - SQLite
            _LastWorkOrderList = await WorkOrderService.GetOffLastWorkOrderLog(WorkOrderItem.WorkOrderId);
            //取得工單主檔
            _ = Task.Run(async () =>
            {
                // Runs on a thread-pool task that RefreshPage does not await, so RefreshPage
                // returns once this task and its continuation are scheduled. Every outcome ends in
                // the finally block below.
                try
                {
                    // Replaces the order with the API copy. A null result makes the next line
                    // throw NullReferenceException, which is handled below as a missing order.
                    _workOrderInfo = await WorkOrderService.GetAPIWorkOrder(WorkOrderItem.WorkOrderId);

                    // Branches on the API status relative to ConnVariables.serviceStatusCodeId.
                    // With serviceStatusCodeId = 3, status 4 inserts a log entry with
                    // isUpdateStataus true. Status 10 or lower other than 4 (status - 7 <= 3)
                    // re-fetches the order's log from the API. Status 11 or more inserts a log
                    // entry without that flag.
                    if (_workOrderInfo.WorkOrderStatusId == ConnVariables.serviceStatusCodeId + 1)
                        await WorkOrderService.InsertWorkOrderLog(_workOrderInfo.WorkOrderId, ConnVariables.serviceStatusCodeId, _workOrderInfo.OrgFrom, _workOrderInfo.OrgTo, isUpdateStataus: true);
                    //如果工單狀態<=TW_7,重抓工單異動檔
                    else if ((_workOrderInfo.WorkOrderStatusId - 7) <= ConnVariables.serviceStatusCodeId)
                        await WorkOrderService.GetAPIWorkOrderLog(_workOrderInfo.WorkOrderId);
                    else
                        await WorkOrderService.InsertWorkOrderLog(_workOrderInfo.WorkOrderId, ConnVariables.serviceStatusCodeId, _workOrderInfo.OrgFrom, _workOrderInfo.OrgTo);
                }
                catch (NullReferenceException ex)
                {
                    // Missing order: navigates to the order shell for the same id. Because
                    // ContinueWith runs off the UI thread, the alert is then posted back to the
                    // main thread on whatever page is current; its text is the localized
                    // "work_order_id", the id, then "notexist".
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Shell.Current.GoToAsync($"///ordershell?WorkOrderId={WorkOrderItem.WorkOrderId}").ContinueWith((_) =>
                        {
                            MainThread.BeginInvokeOnMainThread(() => Shell.Current.CurrentPage.DisplayAlert(ZalviTra.WorkOrderLC.GetString("hint", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("work_order_id", AppSetting.culture) + WorkOrderItem.WorkOrderId + ZalviTra.WorkOrderLC.GetString("notexist", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("gotIt", AppSetting.culture)));
                        });
                    });
                    // The UI work above is only queued at this point, so this log line can be
                    // written before the navigation happens.
                    NLog.LogManager.GetCurrentClassLogger().Error($"工單{this.WorkOrderItem.WorkOrderId}不存在");

                }
                catch (HttpRequestException ex)
                {
                    // Only this exact message text shows the login-failure alert and then opens
                    // the login page; any other HttpRequestException is reported like an
                    // unexpected error.
                    if (ex.Message.Contains("Trying to send an unauthorized request when unauthorized request is not enabled"))
                    {
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Shell.Current.CurrentPage.DisplayAlert(ZalviTra.WorkOrderLC.GetString("hint", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("loginFailure", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("gotIt", AppSetting.culture));
                            await Shell.Current.GoToAsync($"//loginpage");
                        });
                    }
                    else
                    {
                        // One id is created per failure and captured before posting, so the alert
                        // text and the log line carry the same value and can be matched.
                        Guid exceptionId = Guid.NewGuid();
                        MainThread.BeginInvokeOnMainThread(async () =>
                        {
                            await Shell.Current.CurrentPage.DisplayAlert(ZalviTra.WorkOrderLC.GetString("hint", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("ErrorCode", AppSetting.culture) + exceptionId.ToString() + ZalviTra.WorkOrderLC.GetString("contactIS", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("gotIt", AppSetting.culture));
                        });

                        // The tripled braces print the interpolated id wrapped in literal braces;
                        // {this} inserts the page's ToString result.
                        NLog.LogManager.GetCurrentClassLogger().Error($"GetWorkOrderItem Error. ExceptionId:{{{exceptionId}}}. ReqBody:{this}. {ex.Message}\n");
                    }
                }
                catch (Exception ex)
                {
                    // Any other exception gets the same error-id alert and log line as the
                    // non-login HTTP case.
                    Guid exceptionId = Guid.NewGuid();
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        await Shell.Current.CurrentPage.DisplayAlert(ZalviTra.WorkOrderLC.GetString("hint", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("ErrorCode", AppSetting.culture) + exceptionId.ToString() + ZalviTra.WorkOrderLC.GetString("contactIS", AppSetting.culture), ZalviTra.WorkOrderLC.GetString("gotIt", AppSetting.culture));
                    });

                    NLog.LogManager.GetCurrentClassLogger().Error($"GetWorkOrderItem Error. ExceptionId:{{{exceptionId}}}. ReqBody:{this}. {ex.Message}\n");
                }
                finally
                {
                    // Runs after success and after each catch, so the step buttons are released
                    // once the API part is done, before the continuation has updated the list.
                    App.IsPress = false;
                    UserDialogs.Instance.HideLoading();
                }
            }).ContinueWith(x =>
            {
                // The continuation runs after the fetch task whatever its result. _workOrderInfo
                // is null only when the API returned null, and in that case the missing-order
                // branch has already navigated away.
                if (_workOrderInfo == null)
                    return;

                //工單主檔資訊 - UI
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Re-reads the stored log by the API order's id on the main thread. The first
                    // entry's status becomes the view model's status, and an empty result keeps
                    // the current status.
                    _LastWorkOrderList = await WorkOrderService.GetOffLastWorkOrderLog(_workOrderInfo.WorkOrderId);
                    var lastWorkOrderLogInfo = _LastWorkOrderList.FirstOrDefault();
                    if (lastWorkOrderLogInfo != null)
                        _WorkOrderViewModel.WorkOrderStatusId = lastWorkOrderLogInfo.WorkOrderStatusId;
                });
                
                //工單異動檔 - UI
                var vWorkOrderLogList = WorkOrderService.GetOffWorkOrderLog(_workOrderInfo.WorkOrderId, 100);

                // With no stored entries, sets workOrderIsRefresh and leaves the view model's list
                // as it is.
                if (vWorkOrderLogList == null || vWorkOrderLogList.Count() == 0)
                {
                    ConnVariables.workOrderIsRefresh = true;
                    return;
                }

                // The collection is built on the background thread and only assigned on the main
                // thread, so the view model's list is replaced in one step rather than filled item
                // by item.
                ObservableCollection<WorkOrderLogInfo> workOrderLogInfoList = new ObservableCollection<WorkOrderLogInfo>();
                foreach (var vWorkOrderLogInfo in vWorkOrderLogList)
                {
                    workOrderLogInfoList.Add(vWorkOrderLogInfo);
                }

                MainThread.BeginInvokeOnMainThread(() =>
                {
                    // Both assignments replace the list object instead of editing it, so entries
                    // appended by a step handler since the last refresh give way to the stored
                    // log.
                    _WorkOrderViewModel.WorkOrderLogInfoList = new ObservableCollection<WorkOrderLogInfo>();
                    _WorkOrderViewModel.WorkOrderLogInfoList = workOrderLogInfoList;

                    // Hides the mask once the new list is in place.
                    UserDialogs.Instance.HideLoading();
                });
            });
        }
        #endregion
    }
}
