/*
 * Tests how the app handles push notifications: alias registration at sign-in, opening a push from
 * home, while asleep and before sign-in, and the reminder to allow notifications. Each test starts
 * a fresh AppSession, usually signs in and waits for Home, then acts through the phone host's push
 * stub. It checks the page or popup that results.
 */
using System.Linq;
using System.Text.Json.Nodes;
using QuadaFen.Consts;
using QuadaFen.Host;
using QuadaFen.Stubs;
using QuadaFen.Views;
using Xunit;

namespace QuadaFen.Tests
{
    public class PushTests
    {
        const string Reminder = "Turn on notifications to receive new work orders.";

        /// <summary>
        /// True only when the index page is current and no popup covers it, so a toast or PIN
        /// prompt still showing keeps the wait going.
        /// </summary>
        static bool Home(PhoneHost p) => p.CurrentPage is IndexPage && p.TopPopup == null;

        [Fact]
        public void SignInRegistersTheUsersAliasAndClearsTheBadge()
        {
            using var s = new AppSession();
            // The new user is a deep clone of d1_tech whose login holds a hyphen, a space and a
            // question mark. The alias check below therefore shows how such characters are mapped.
            lock (s.Server.Store.Lock)
            {
                var user = (JsonObject)s.Server.Store.User("d1_tech").DeepClone();
                user["login"] = "d1-tech 2?";
                user["cwsid"] = "EC_tech1b";
                s.Server.Store.Arr("users").Add(user);
            }
            s.SignIn("d1-tech 2?");
            Assert.True(s.Phone.WaitFor(Home), s.Phone.Show());
            // Login "d1-tech 2?" becomes alias "P_d1_tech_2_": the prefix "P_" is added, and '-',
            // ' ' and '?' each turn into '_'.
            Assert.Equal("P_d1_tech_2_", s.Phone.Push.Alias);
            // The line right after the first "push: SetAlias" entry in the log must be the badge
            // clear, so the badge is cleared directly after the alias is set.
            Assert.Equal("push: ClearAppIconBadge", s.Phone.Log.SkipWhile(l => !l.StartsWith("push: SetAlias")).Skip(1).First());
        }

        [Fact]
        public void OpeningADispatchPushAtHomeShowsTheOrder()
        {
            using var s = new AppSession();
            s.SignIn("d1_dispatcher");
            Assert.True(s.Phone.WaitFor(Home), s.Phone.Show());
            // A push naming a page the app does not know leaves the phone on home.
            s.Phone.OpenPush("WOUnknownPage", "WO20250602001");
            Assert.True(s.Phone.WaitFor(Home), s.Phone.Show());
            s.Phone.OpenPush(PushOpenPage.WorkOrderBeforeDispatchDetail, "WO20250602001");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DispatchingPage && p.Show().Contains("WO20250602001")), s.Phone.Show());
            Assert.Equal(0, s.Phone.Push.Badge);

            s.Phone.Back();
            Assert.True(s.Phone.WaitFor(Home), s.Phone.Show());
            // An order number the store does not hold still opens the dispatching page. NoPopup
            // then waits until any popup raised for it has closed.
            s.Phone.OpenPush(PushOpenPage.WorkOrderBeforeDispatchDetail, "WO20250699999");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DispatchingPage), s.Phone.Show());
            s.NoPopup();
        }

        [Fact]
        public void APushOpenedWhileAsleepWaitsForThePin()
        {
            using var s = new AppSession();
            s.SignIn("d1_tech");
            Assert.True(s.Phone.WaitFor(Home), s.Phone.Show());
            s.Phone.Sleep();
            s.Phone.OpenPush(PushOpenPage.WorkOrdeBeforeExecutionDetail, "WO20250603003");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DeparturingPage && p.Show().Contains("WO20250603003-1")), s.Phone.Show());
            s.Phone.Back();
            Assert.True(s.Phone.WaitFor(Home), s.Phone.Show());
            // The PIN limit is global, so its old value is saved here and restored in finally even
            // if OpenPush throws. With 0 seconds, the second sleep expires the PIN at once.
            var limit = Config.PINExpiredSeconds;
            try
            {
                Config.PINExpiredSeconds = 0;
                s.Phone.Sleep();
                s.Phone.OpenPush(PushOpenPage.WorkOrdeBeforeExecutionDetail, "WO20250603003");
            }
            finally
            {
                Config.PINExpiredSeconds = limit;
            }
            // The PIN prompt covers the index page, and the order's page opens only after each
            // digit of AppSession.Pin is tapped.
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PINInputPage), s.Phone.Show());
            Assert.IsType<IndexPage>(s.Phone.CurrentPage);
            foreach (var digit in AppSession.Pin)
            {
                s.Phone.Tap(digit.ToString());
            }
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DeparturingPage && p.TopPopup == null), s.Phone.Show());
        }

        [Fact]
        public void APushOpenedBeforeSignInShowsAfterIt()
        {
            using var s = new AppSession();
            // A push opened before sign-in keeps the first-start page. The order is shown only
            // once SignIn finishes.
            s.Phone.OpenPush(PushOpenPage.WorkOrderBeforeDispatchDetail, "WO20250602001");
            Assert.IsType<FirstTimePage>(s.Phone.CurrentPage);
            s.SignIn("d1_dispatcher");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is DispatchingPage && p.Show().Contains("WO20250602001")), s.Phone.Show());
        }

        [Fact]
        public void HomeRemindsToAllowNotificationsUntilDismissed()
        {
            using var s = new AppSession();
            // With notifications off, home shows the reminder. Tapping it asks the device for the
            // app's settings, and a refresh brings it back. Only global_dismiss removes it for
            // good, even across the next refresh.
            s.Phone.Push.NotificationsAllowed = false;
            s.SignIn("d1_tech");
            Assert.True(s.Phone.WaitFor(p => Home(p) && p.Show().Contains(Reminder)), s.Phone.Show());
            s.Phone.Tap(Reminder);
            Assert.Contains("settings: app", s.Phone.DeviceRequests);
            s.Phone.Refresh("HomepageRefreshView");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains(Reminder)), s.Phone.Show());
            s.Phone.Tap("global_dismiss");
            Assert.DoesNotContain(Reminder, s.Phone.Show());
            s.Phone.Refresh("HomepageRefreshView");
            Assert.DoesNotContain(Reminder, s.Phone.Show());
        }
    }
}
