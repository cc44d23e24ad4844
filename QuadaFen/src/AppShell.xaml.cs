/*
 * Sets up the app's Shell navigation: it registers every page type as a named route, then
 * intercepts back navigation for two cases. While a popup is open, a ".." back request is
 * cancelled, and if the topmost popup is a PopupToast it is closed through its background-tap
 * handler instead. Otherwise, if a page has set the static PageClosing callback, any cancellable
 * pop or pop-to-root is halted until that callback settles a TaskCompletionSource. The navigation
 * is replayed only when the result is false. The popup count is kept by PopupNavigation events
 * subscribed once in the constructor.
 */
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Services;
using QuadaFen.Util;
using QuadaFen.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuadaFen
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Routes must be registered before any GoToAsync call that uses these names. Subscribing
        /// to the popup events here ties the popup count to this Shell instance's lifetime.
        /// </summary>
        public AppShell()
        {
            Logger.o.Info("AppShell");
            InitializeComponent();

            // Each route name is the page's type name, so callers navigate with
            // GoToAsync(nameof(SomePage)) and Shell creates a new instance of the mapped type.
            Routing.RegisterRoute(nameof(NotificationDetailPage), typeof(NotificationDetailPage));
            Routing.RegisterRoute(nameof(NotificationsListPage), typeof(NotificationsListPage));
            Routing.RegisterRoute(nameof(NotificationsPage), typeof(NotificationsPage));

            Routing.RegisterRoute(nameof(WarrantyCardMainPage), typeof(WarrantyCardMainPage));
            Routing.RegisterRoute(nameof(WarrantyCardDetailPage), typeof(WarrantyCardDetailPage));

            Routing.RegisterRoute(nameof(MyWorkOrderPage), typeof(MyWorkOrderPage));
            Routing.RegisterRoute(nameof(AllWorkOrderPage), typeof(AllWorkOrderPage));
            Routing.RegisterRoute(nameof(WorkOrderApplicationPage), typeof(WorkOrderApplicationPage));
            Routing.RegisterRoute(nameof(MyApplicationDetailPage), typeof(MyApplicationDetailPage));

            Routing.RegisterRoute(nameof(DispatchingPage), typeof(DispatchingPage));
            Routing.RegisterRoute(nameof(DispatchingDetailPage), typeof(DispatchingDetailPage));

            Routing.RegisterRoute(nameof(DeparturingPage), typeof(DeparturingPage));
            Routing.RegisterRoute(nameof(DeparturingDetailPage), typeof(DeparturingDetailPage));

            Routing.RegisterRoute(nameof(ArrivingPage), typeof(ArrivingPage));
            Routing.RegisterRoute(nameof(ArrivingDetailPage), typeof(ArrivingDetailPage));

            Routing.RegisterRoute(nameof(FinishingPage), typeof(FinishingPage));
            Routing.RegisterRoute(nameof(FinishingDetailPage), typeof(FinishingDetailPage));

            Routing.RegisterRoute(nameof(FinishedPage), typeof(FinishedPage));
            Routing.RegisterRoute(nameof(FinishedDetailPage), typeof(FinishedDetailPage));

            Routing.RegisterRoute(nameof(CompletedDetailPage), typeof(CompletedDetailPage));
            Routing.RegisterRoute(nameof(RejectedDetailPage), typeof(RejectedDetailPage));

            Routing.RegisterRoute(nameof(TemporaryLeftPage), typeof(TemporaryLeftPage));
            Routing.RegisterRoute(nameof(TemporaryFinishedPage), typeof(TemporaryFinishedPage));
            Routing.RegisterRoute(nameof(TemporaryFinishedDetailPage), typeof(TemporaryFinishedDetailPage));

            Routing.RegisterRoute(nameof(WorkOrderFilterPage), typeof(WorkOrderFilterPage));

            Routing.RegisterRoute(nameof(SearchNotificationDetailPage), typeof(SearchNotificationDetailPage));

            #region 機台
            Routing.RegisterRoute(nameof(EquipmentManagementPage), typeof(EquipmentManagementPage));

            Routing.RegisterRoute(nameof(EquipmentListTabbedPage), typeof(EquipmentListTabbedPage));
            Routing.RegisterRoute(nameof(EquipmentListPage), typeof(EquipmentListPage));

            Routing.RegisterRoute(nameof(EquipmentDetailTabbedPage), typeof(EquipmentDetailTabbedPage));
            Routing.RegisterRoute(nameof(BasicInfoPage), typeof(BasicInfoPage));
            Routing.RegisterRoute(nameof(ConfigurationInfoPage), typeof(ConfigurationInfoPage));
            Routing.RegisterRoute(nameof(RealTimeDataPage), typeof(RealTimeDataPage));
            Routing.RegisterRoute(nameof(UsageDataPage), typeof(UsageDataPage));
            Routing.RegisterRoute(nameof(EquipmentFilterPage), typeof(EquipmentFilterPage));

            Routing.RegisterRoute(nameof(BindRequestTabbedPage), typeof(BindRequestTabbedPage));
            Routing.RegisterRoute(nameof(BindRequestListPage), typeof(BindRequestListPage));
            Routing.RegisterRoute(nameof(BindRequestDetailPage), typeof(BindRequestDetailPage));

            Routing.RegisterRoute(nameof(UnbindListPage), typeof(UnbindListPage));
            #endregion

            Routing.RegisterRoute(nameof(EBookPage), typeof(EBookPage));
            Routing.RegisterRoute(nameof(MachineEBookQueryPage), typeof(MachineEBookQueryPage));
            Routing.RegisterRoute(nameof(PartsEBookQueryPage), typeof(PartsEBookQueryPage));
            Routing.RegisterRoute(nameof(PeriodMaintenancePartsQueryPage), typeof(PeriodMaintenancePartsQueryPage));
            Routing.RegisterRoute(nameof(ServiceManualQueryPage), typeof(ServiceManualQueryPage));
            Routing.RegisterRoute(nameof(ServiceManualMediaIOSPlayerPage), typeof(ServiceManualMediaIOSPlayerPage));
            Routing.RegisterRoute(nameof(ServiceManualMediaAndroidPlayerPage), typeof(ServiceManualMediaAndroidPlayerPage));
            Routing.RegisterRoute(nameof(MachineEBookQueryResultPage), typeof(MachineEBookQueryResultPage));
            Routing.RegisterRoute(nameof(TermsOfUsePage), typeof(TermsOfUsePage));
            Routing.RegisterRoute(nameof(ServiceManualPdfPreviewPage), typeof(ServiceManualPdfPreviewPage));


            Routing.RegisterRoute(nameof(FeedbackPage), typeof(FeedbackPage));
            Routing.RegisterRoute(nameof(FeedbackSubPage), typeof(FeedbackSubPage));
            Routing.RegisterRoute(nameof(FeedbackDetailPage), typeof(FeedbackDetailPage));

            #region 服務聯絡單
            Routing.RegisterRoute(nameof(ServiceLetterListPage), typeof(ServiceLetterListPage));

            Routing.RegisterRoute(nameof(ServiceLetterQueryPage), typeof(ServiceLetterQueryPage));
            Routing.RegisterRoute(nameof(ServiceLetterQueryResultPage), typeof(ServiceLetterQueryResultPage));
            Routing.RegisterRoute(nameof(ServiceLetterPdfPreviewPage), typeof(ServiceLetterPdfPreviewPage));
            #endregion
            // Popping fires when a popup starts to close, so the count drops at that point rather
            // than after the close finishes.
            PopupNavigation.Instance.Popping += OnPopupClosing;
            PopupNavigation.Instance.Pushed += OnPopupOpened;
        }

        /// <summary>
        /// Number of popups open, as counted by these two handlers. For example, two pushes then
        /// one pop leaves 1, so back navigation is still intercepted.
        /// </summary>
        int popupCount = 0;
        /// <summary>
        /// The page receiving the source completes it with true to keep the navigation cancelled,
        /// or false to let it go ahead.
        /// </summary>
        public delegate void PageClosingDelegate(TaskCompletionSource<bool> shouldCancelWaiter);

        /// <summary>
        /// Static, so at most one callback is active across the app, and whichever page set it last
        /// is asked.
        /// </summary>
        public static PageClosingDelegate PageClosing { get; set; }

        private void OnPopupOpened(object sender, PopupNavigationEventArgs e)
        {
            popupCount++;
        }

        private void OnPopupClosing(object sender, PopupNavigationEventArgs e)
        {
            popupCount--;
        }

        /// <summary>
        /// async void, so Shell reads args only up to the first await. Each args.Cancel() therefore
        /// runs before awaiting, or it would come too late to stop the navigation.
        /// </summary>
        protected override async void OnNavigating(ShellNavigatingEventArgs args)
        {
            // Only a relative back request ("..") is caught here. Pushes to named routes go
            // through even while a popup is open.
            if (popupCount > 0 && args.Target.Location.OriginalString == ".." && args.CanCancel is true)
            {
                args.Cancel();

                // The last entry in PopupStack is the topmost popup. If it is not a PopupToast,
                // the back request is still cancelled and no popup is closed.
                var _popuptoast = PopupNavigation.Instance.PopupStack[PopupNavigation.Instance.PopupStack.Count - 1] as PopupToast;
                if (_popuptoast != null)
                {
                    _popuptoast.Background_Tapped(this, new EventArgs());
                }
            }
            else if (PageClosing != null)
            {
                // Pushes and other sources pass through untouched even when PageClosing is set.
                if (args.Source == ShellNavigationSource.Pop || args.Source == ShellNavigationSource.PopToRoot)
                {
                    if (args.CanCancel is true)
                    {
                        // Cancelled first, so the page stays in place while the callback decides,
                        // possibly after user input.
                        args.Cancel();

                        TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

                        // The callback may complete the source at any time. Until it does, the
                        // await below stays suspended and the original navigation stays cancelled.
                        PageClosing?.Invoke(taskCompletionSource);
                        var ret = await TaskWaiter(taskCompletionSource);

                        // true keeps the navigation cancelled and leaves PageClosing set, so the
                        // next back press asks again.
                        if (ret is false)
                        {
                            // Cleared before navigating again so the navigation replayed below is
                            // not intercepted by this same handler, which would otherwise cancel it
                            // and ask again in a loop.
                            PageClosing = null;

                            try
                            {
                                // Replays the same kind of navigation that was cancelled: a full
                                // pop-to-root or a single step back.
                                if (args.Source == ShellNavigationSource.PopToRoot)
                                {
                                    await Navigation.PopToRootAsync();
                                }
                                else
                                {
                                    await GoToAsync("..");
                                }
                            }
                            catch (Exception xe)
                            {
                                // A failed replay is only logged, and PageClosing has already been
                                // cleared, so the page stays open and later back presses are no
                                // longer intercepted.
                                Logger.o.Error(xe);
                            }
                        }
                    }
                }
            }
            // On the intercepted paths this runs after the cancel and, in the PageClosing case,
            // only after the callback has answered.
            base.OnNavigating(args);
        }



        /// <summary>
        /// Returns whatever value the callback set on the source. If the source is never completed,
        /// the caller in OnNavigating waits indefinitely.
        /// </summary>
        async Task<bool> TaskWaiter(TaskCompletionSource<bool> taskCompletionSource)
        {
            return await taskCompletionSource.Task;
        }
    }
}
