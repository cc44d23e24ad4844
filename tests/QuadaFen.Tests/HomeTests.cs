/*
 * Drives the home dashboard through an AppSession against a local server store, and checks what
 * the dashboard shows and where its taps lead. Ui.Home gives a session already on the home page
 * for the named user. Shows polls the phone until the index page text contains every expected
 * fragment. Refused checks a tile's refusal popup and that closing it leaves the user on the index
 * page. Several tests edit the store under Store.Lock, then refresh or restart the phone so the
 * app reads the change.
 */
using System.Linq;
using System.Text.Json.Nodes;
using QuadaFen.Views;
using Xunit;

namespace QuadaFen.Tests
{
    public class HomeTests
    {
        /// <summary>
        /// Polls through Phone.WaitFor rather than checking once, because the dashboard fills in
        /// after the page appears. It is true only when the current page is IndexPage and the
        /// Show() dump contains every fragment, so an empty texts array just waits for the index
        /// page.
        /// </summary>
        static bool Shows(AppSession s, params string[] texts) => s.Phone.WaitFor(p => p.CurrentPage is IndexPage && texts.All(p.Show().Contains));

        /// <summary>
        /// The message is a resource key passed through Ui.R. After AcceptButton closes the popup,
        /// the page type is asserted at once, with no wait.
        /// </summary>
        static void Refused(AppSession s, string tile, string message)
        {
            s.Expect(() => s.Tap(tile), Ui.R(message));
            s.Tap("AcceptButton");
            Assert.IsType<IndexPage>(s.Phone.CurrentPage);
        }

        [Fact]
        public void DashboardCountsTheOrdersOfEachRoleAndRefreshes()
        {
            using var s = Ui.Home("D000_demouser");
            // The three role counts add up to the pending total: 2 + 1 + 3 = 6.
            Assert.True(Shows(s, "DispatchingCountLabel \"2\"", "DeparturingCountLabel \"1\"", "ExecutingCountLabel \"3\"", Ui.R("ToBeCompleted") + " (6)",
                "WorkOrderNoLabel \"WO20250606008-1\"", "\"WO20250610013\"", "\"WO20250609012\""), s.Phone.Show());
            // Editing under Store.Lock keeps this change from interleaving with anything else that
            // takes the same lock.
            lock (s.Server.Store.Lock)
            {
                // DeepClone is needed because a JsonNode can belong to only one parent, so adding
                // the stored order to the array a second time would throw. The copy gets a new
                // number and new timestamps so it is a distinct order.
                var order = (JsonObject)s.Server.Store.All("workOrders").First().DeepClone();
                order["workOrderNo"] = "WO20250611014";
                order["createDate"] = "2025-06-11T08:00:00";
                order["lastModifyDate"] = "2025-06-11T12:00:00";
                s.Server.Store.Arr("workOrders").Add(order);
            }
            s.Phone.Refresh("HomepageRefreshView");
            // Only the dispatching count and the total rise, 2 to 3 and 6 to 7, so the cloned
            // first order is counted as dispatching.
            Assert.True(Shows(s, "DispatchingCountLabel \"3\"", Ui.R("ToBeCompleted") + " (7)", "\"WO20250611014\""), s.Phone.Show());
        }

        [Fact]
        public void HomeCardsOpenTheOrderTheyShow()
        {
            using var s = Ui.Home("D000_demouser");
            // The first card, tapped by its order number, opens the finishing page. The
            // WorkOrderNoLabel card opens the finished page. Each page is identified by text from
            // its order.
            s.Tap("WO20250610013");
            Assert.True(s.On<FinishingPage>("新机交付"), s.Phone.Show());
            s.Phone.Back();
            Assert.True(s.On<IndexPage>(), s.Phone.Show());
            s.Tap("WorkOrderNoLabel");
            Assert.True(s.On<FinishedPage>("刹车无力"), s.Phone.Show());
        }

        [Fact]
        public void TilesRefuseTheRolesAUserLacks()
        {
            using (var s = Ui.Home("d1_tech"))
            {
                // A technician sees the personal work order title, and the single departuring
                // order makes the pending total 1.
                Assert.True(Shows(s, "WorkOrderTitleLabel \"" + Ui.R("MyWorkOrder"), "DeparturingCountLabel \"1\"", Ui.R("ToBeCompleted") + " (1)"), s.Phone.Show());
                Refused(s, "WorkOrderApplicationButton", "NoAccessWorkOrder");
                Refused(s, "WarrantyCardButton", "NoAccessWarrantyCard");
                Refused(s, "EqptMgmtButton", "NoAccessEquipmentManagement");
                Refused(s, "ServiceLetterButton", "NoAccessServiceLetter");
                s.Tap(Ui.R("QueryAll"));
                // The opened page sits inside a MyWorkOrderPage, so the check is on the current
                // page's Parent rather than on the page itself.
                Assert.True(s.Phone.WaitFor(p => p.CurrentPage.Parent is MyWorkOrderPage), s.Phone.Show());
            }
            // Each user gets a separate session, and the using block disposes it before the next
            // one starts.
            using (var s = Ui.Home("d1_dispatcher"))
            {
                Refused(s, "EBookButton", "NoAccessEBook");
                Refused(s, "ServiceManualButton", "NoAccessServiceManual");
            }
        }

        [Fact]
        public void HeadOfficeUsersGetTheirOwnRefusalsButOpenEBooks()
        {
            using var s = Ui.Home("cql_user");
            // Head-office users get no notice button at all, and their refusals use CQL-prefixed
            // message keys.
            Assert.DoesNotContain("NoticeButton", s.Phone.Show());
            Refused(s, "WorkOrderApplicationButton", "CQLNoAccessWorkOrder");
            Refused(s, "WarrantyCardButton", "CQLNoAccessWarrantyCard");
            s.Tap("EBookButton");
            Assert.True(s.On<EBookPage>(Ui.R("MachineEBook")), s.Phone.Show());
            Assert.Contains(Ui.R("PartsEBook"), s.Phone.Show());
        }

        [Fact]
        public void TopBarOpensTheNewestUnreadNotice()
        {
            using var s = Ui.Home("D000_demouser");
            var notice = Ui.R("SystemNotice") + ": App update";
            Assert.True(Shows(s, notice), s.Phone.Show());
            s.Tap(notice);
            Assert.True(s.On<NotificationDetailPage>("A new version of the app is available"), s.Phone.Show());
        }

        [Fact]
        public void DismissedNoticeStaysHiddenAfterARefresh()
        {
            using var s = Ui.Home("D000_demouser");
            var notice = Ui.R("SystemNotice") + ": App update";
            Assert.True(Shows(s, notice), s.Phone.Show());
            s.Tap("global_dismiss");
            // Waits until the bar is gone, confirming the dismissal took effect before the
            // refresh.
            Assert.True(s.Phone.WaitFor(p => !p.Show().Contains(notice)), s.Phone.Show());
            s.Phone.Refresh("HomepageRefreshView");
            // The refreshed count is awaited first because DoesNotContain checks only once and
            // could otherwise read the page before the refresh finished.
            Assert.True(Shows(s, "DispatchingCountLabel \"2\""), s.Phone.Show());
            Assert.DoesNotContain(notice, s.Phone.Show());
        }

        [Fact]
        public void NewerServerVersionLocksTheDashboardAndOpensTheDownload()
        {
            using var s = Ui.Home("D000_demouser");
            lock (s.Server.Store.Lock)
            {
                // Raises the server's published version. The phone is then disposed and started
                // again so the new start reads the value, which brings back the PIN prompt.
                s.Server.Store.Db["settings"]["appVersions"]["DealerAndroid"] = "3.0.0.1";
            }
            s.Phone.Dispose();
            s.StartPhone();
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            foreach (var digit in AppSession.Pin)
            {
                s.Phone.Tap(digit.ToString());
            }
            // With an update pending, the total shows a dash and the dispatching count reads 0.
            Assert.True(Shows(s, Ui.R("VersionUpdateAndroid"), Ui.R("ToBeCompleted") + " - ", "DispatchingCountLabel \"0\""), s.Phone.Show());
            // Tap returns a description of what happened. A disabled control yields text ending
            // with this phrase, and the page must stay the index page.
            Assert.EndsWith("is disabled: nothing happens", s.Phone.Tap(Ui.R("Dispatching")));
            Assert.IsType<IndexPage>(s.Phone.CurrentPage);
            s.Tap(Ui.R("VersionUpdateAndroid"));
            // The download goes to the device launcher with a URL on the local server's loopback
            // address, whatever port it uses.
            Assert.Contains(s.Phone.DeviceRequests, r => r.StartsWith("launcher: http://127.0.0.1:") && r.EndsWith("/downloads/app.apk"));
        }
    }
}
