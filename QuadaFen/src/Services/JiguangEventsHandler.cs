/*
 * Receives callbacks from the push SDK and turns opened notifications into page navigation. Alias
 * and tag results with certain error codes get one delayed retry, tracked by static flags. An
 * alias failure that is not retried shows a toast when the alias is non-empty. Opened
 * notifications that name a work order are queued on a stack. ShowPushNotificationPage drains that
 * stack, pushing one page per entry, but only when the user is logged in and has a PIN. A
 * semaphore keeps the draining and Reset from running at the same time.
 */
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using MeldaVo;
using QuadaFen.Util;
using QuadaFen.Views;
using Xamarin.Forms;

namespace QuadaFen.Services
{
    public class JiguangEventsHandler : IJiguangEvents
    {
        public static JiguangEventsHandler I
        {
            get
            {
                if (instance == null)
                {
                    instance = new JiguangEventsHandler();
                }
                return instance;
            }
        }
        private static JiguangEventsHandler instance;

        /// <summary>
        /// These flags are shared by all calls. Each is true while a retry is pending, so a second
        /// retryable failure is reported rather than retried again.
        /// </summary>
        private static bool isAliasRetry = false;
        private static bool isTagsRetry = false;

        /// <summary>
        /// Work-order pages waiting to be shown, newest on top. OnMessageOpened fills the stack,
        /// and ShowPushNotificationPage or Reset empties it.
        /// </summary>
        private readonly Stack<PushedPage> pushedPageStack = new Stack<PushedPage>();
        /// <summary>
        /// Has a count of 1, so only one of ShowPushNotificationPage and Reset works on the stack
        /// and notifications at a time.
        /// </summary>
        private readonly SemaphoreSlim loadingSemaphore = new SemaphoreSlim(1);

        private struct PushedPage
        {
            public string PushedPageType;
            public string PushedPageArgument;
        }

        private JiguangEventsHandler()
        { }


        /// <summary>
        /// Lists the result codes that earn a retry. Any other code, including 0, goes straight to
        /// the normal result handling.
        /// </summary>
        private bool shouldTryAgain(int resCode)
        {
            return resCode == 6002 ||
                    resCode == 6011 ||
                    resCode == 6012 ||
                    resCode == 6014 ||
                    resCode == 6020 ||
                    resCode == 6022;
        }

        public async void OnAliasResult(int resCode, string alias, int sequence)
        {
            string stringAlias = alias == null ? "null" : alias;
            Logger.o.Info($"JPush OnAliasResult ResCode ={resCode}, Alias={stringAlias}, sequence = {sequence}");

            // Sometimes test environment is slow. For non-production test environment, try a second time
            if (shouldTryAgain(resCode) && !isAliasRetry)
            {
                // Example: a first 6002 sets the flag and re-sends the same alias after 20
                // seconds. If that retry also returns 6002, the flag is already set, so the else
                // branch clears it and shows the toast for that code.
                isAliasRetry = true;

                Logger.o.Info($"JPush OnAliasResult wait 20 sec ");
                await Task.Run(() =>
                {
                    // The 20-second wait runs inside Task.Run on a pool thread, not on the thread
                    // that delivered the callback.
                    Thread.Sleep(20000);
                    // A null or empty alias is retried with DeleteAlias. Any other alias is
                    // retried with SetAlias and the same value.
                    if (alias == null || alias.Length == 0)
                    {
                        JPush.Service.DeleteAlias();
                    }
                    else
                    {
                        JPush.Service.SetAlias(alias);
                    }
                    Logger.o.Info($"JPush OnAliasResult try again");
                });
            }
            else
            {
                // Clearing the flag here lets the next, independent failure earn its own retry.
                isAliasRetry = false;
                // Results for a null or empty alias never show a message, even when resCode is
                // non-zero.
                if (alias == null || alias.Length == 0)
                {
                    return;
                }

                if (resCode != 0)
                {
                    string errorMessage;
                    // Codes 6002 and 6027 get their own messages. Any other non-zero code gets a
                    // generic message that includes the code.
                    switch (resCode)
                    {
                        case 6002:
                            errorMessage = $"初始化推送服务超时。您将无法收到推送消息。请确认网络信号后尝试重新登录。";
                            break;
                        case 6027:
                            errorMessage = $"超过推送最大设备数限制。您将无法收到推送消息。请与管理员联系。";
                            break;
                        default:
                            errorMessage = $"初始化推送服务发生错误{resCode}。您将无法收到推送消息。请与管理员联系。";
                            break;
                    }
                    // The toast is shown through the main thread, whichever thread delivered this
                    // callback.
                    Device.BeginInvokeOnMainThread(async () =>
                     {
                         await PopupToast.Display(errorMessage, null);
                     });
                }
            }
        }

        /// <summary>
        /// Uses the same one-retry scheme as OnAliasResult, tracked by isTagsRetry. Tag failures
        /// are only logged, never shown to the user.
        /// </summary>
        public async void OnTagResult(int resCode, string[] tags, int sequence)
        {
            Logger.o.Info($"JPush OnTagResult ResCode ={resCode}, sequence = {sequence}");
            // Sometimes test environment is slow. For non-production test environment, try a second time
            if (shouldTryAgain(resCode) && !isTagsRetry)
            {
                isTagsRetry = true;
                await Task.Run(() =>
                {
                    Thread.Sleep(20000);
                    // A null tag array is retried with CleanTags. An empty array still goes to
                    // SetTags.
                    if (tags == null)
                    {
                        JPush.Service.CleanTags();
                    }
                    else
                    {
                        JPush.Service.SetTags(tags);
                    }
                    Logger.o.Info($"JPush OnTagResult try again");
                });
            }
            else
            {
                isTagsRetry = false;
            }
        }

        /// <summary>
        /// Clears the badge, then queues a page only when extras hold both OpenPage and
        /// WorkOrderID. extras must not be null, because its Count is logged first.
        /// </summary>
        public async void OnMessageOpened(string title, string body, int badgeNumber, Dictionary<string, string> extras)
        {
            Logger.o.Info($"JPush OnMessageOpened Push Notification opened title ={title}, body={body}, badgeNumber = {badgeNumber}, " +
                $"extras count = {extras.Count}");
            JPush.Service.ClearAppIconBadge();
            if (extras.ContainsKey("OpenPage") && extras.TryGetValue("WorkOrderID", out string woNumbler))
            {
                string openPage = extras["OpenPage"];

                // OpenPage is matched case-insensitively and mapped to the page-type string that
                // ShowPushNotificationPage checks. An unknown value is logged and nothing is
                // queued, but the show step below still runs.
                if (openPage.Equals("WOBeforeExecutionDetail", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    pushedPageStack.Push(new PushedPage
                    {
                        PushedPageType = "待出发",
                        PushedPageArgument = woNumbler
                    });
                }
                else if (openPage.Equals("WOBeforeDispatchDetail", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    pushedPageStack.Push(new PushedPage
                    {
                        PushedPageType = "待派工",
                        PushedPageArgument = woNumbler
                    });
                }
                else
                {
                    Logger.o.Warn($"Push notification: OpenPage {openPage} is not recognized");
                }

                // If the app is not awake or the home page is not loaded yet, the entry stays on
                // the stack for a later ShowPushNotificationPage call.
                var app = (Application.Current as App);
                if (app.IsAwake && app.IsHomePageLoaded)
                {
                    await ShowPushNotificationPage();
                }
            }
        }

        /// <summary>
        /// Only logs. A received notification that has not been opened causes no navigation.
        /// </summary>
        public void OnReceivedMessage(string title, string body, int badgeNumber, Dictionary<string, string> extras)
        {
            Logger.o.Info($"JPush OnReceivedMessage Push Notification received title ={title}, body={body}, badgeNumber = {badgeNumber}, " +
                $"extras count = {extras.Count}");
        }

        public void OnRegister(string registrationId)
        {
            Logger.o.Info($"JPush OnRegister RegID = {registrationId}");
        }

        /// <summary>
        /// Does nothing, and leaves the stack intact, unless the user is logged in and has a PIN.
        /// </summary>
        public async Task  ShowPushNotificationPage()
        {
            Logger.o.Info($"ShowPushNotificationPage");
            if (AuthService.I.IsLoggedIn)
            {
                // Show notification only when authenticated
                if (await PINService.HasPIN())
                {
                    try
                    {
                        // Make sure this code doesn't run twice due to onMessageOpened triggered twice
                        // when user clicked on notification on Android
                        await loadingSemaphore.WaitAsync();
                        // Pops newest first and pushes each page, so the oldest ends on top. For
                        // example, notifications A then B queued give page B pushed, then page A
                        // over it.
                        while (pushedPageStack.Count > 0)
                        {
                            PushedPage pushedPage = pushedPageStack.Pop();
                            Logger.o.Info($"Notification to " + pushedPage.PushedPageType);
                            // A failed navigation is logged and skipped, so one bad entry does not
                            // stop the rest. That entry is already popped and is not tried again.
                            try
                            {
                                if ("待派工".Equals(pushedPage.PushedPageType))
                                {
                                    await Shell.Current.Navigation.PushAsync(new DispatchingDetailPage(pushedPage.PushedPageType, pushedPage.PushedPageArgument));
                                    continue;
                                }
                                else if ("待出发".Equals(pushedPage.PushedPageType))
                                {
                                    await Shell.Current.Navigation.PushAsync(new DeparturingPage(pushedPage.PushedPageType, pushedPage.PushedPageArgument));
                                    continue;
                                }
                                else
                                {
                                    Logger.o.Warn($"Push notification: OpenPage {pushedPage.PushedPageType} is not recognized");
                                    continue;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Logger.o.Error(ex);
                                continue;
                            }
                        }
                    }
                    finally
                    {
                        // Released in finally, so an exception cannot leave the semaphore held and
                        // block later drains or Reset.
                        loadingSemaphore.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Waits for any drain in progress, then drops the queued pages and clears shown
        /// notifications and the app icon badge.
        /// </summary>
        public async Task Reset()
        {
            await loadingSemaphore.WaitAsync();
            try
            {
                pushedPageStack.Clear();
                JPush.Service.ClearAllNotifications();
                JPush.Service.ClearAppIconBadge();
            }
            finally
            {
                loadingSemaphore.Release();
            }
        }
    }
}
