/*
 * Each test opens its own AppSession and signs in as Login. It then runs ApiHelper calls through
 * Call, which passes the call to s.Phone.Invoke and blocks the test thread on the task that comes
 * back. What the server kept is read from s.Server.Store while holding store.Lock. What the app
 * showed is read from the phone: its current page, the Show() text and the Log. The tests cover
 * token renewal by the app's clock and after a 401, signing in again after a refused refresh, the
 * offline flag, creating and searching a work order, and segment status changes.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using QuadaFen.Api;
using QuadaFen.Api.Dto;
using QuadaFen.Services;
using QuadaFen.Stubs;
using QuadaFen.Util;
using QuadaFen.Views;
using Xamarin.Essentials;
using Xunit;

namespace QuadaFen.Tests
{
    /// <summary>The rules of the app's REST client against the stand-in backend, called on the phone's UI thread.</summary>
    public class ApiHelperTests
    {
        /// <summary>
        /// Every test signs in as this user, and the stored tokens and work orders are checked
        /// against it.
        /// </summary>
        const string Login = "D000_demouser";

        /// <summary>
        /// GetAwaiter().GetResult() rethrows an exception from the call itself rather than wrapping
        /// it in an AggregateException, so a failing call shows its own error.
        /// </summary>
        static T Call<T>(AppSession s, Func<Task<T>> call) => s.Phone.Invoke(call).GetAwaiter().GetResult();

        /// <summary>
        /// Read through Invoke, like the other app state here; the value changes whenever the app
        /// renews the token, which is how the first test tells renewals apart.
        /// </summary>
        static string Token(AppSession s) => s.Phone.Invoke(() => AuthService.I.UserProfile.Token);

        [Fact]
        public void SignedInCallsCarryTheTokenAndAnExpiredTokenIsRenewed()
        {
            using var s = new AppSession();
            s.SignIn(Login);
            var store = s.Server.Store;
            var token = Token(s);
            // The server maps each access token to the login it was issued for; store.Lock is held
            // around every read or change of the store's tables.
            lock (store.Lock)
            {
                Assert.Equal(Login, store.AccessTokens[token].Login);
            }
            Assert.Equal(Login, Call(s, ApiHelper.GetUserDealerInfoAsync).UserLoginName);

            // Expired by the app's own clock: renewed before the call, and kept for the next start.
            s.Phone.Invoke(() => AuthService.I.UserProfile.LastTokenTime = DateTime.Now.AddHours(-2));
            // A non-null result shows the call still succeeded, and the changed token below shows
            // a renewal happened first.
            Assert.NotNull(Call(s, ApiHelper.GetUserDealerInfoAsync));
            var renewed = Token(s);
            Assert.NotEqual(token, renewed);
            // The Token preference, which the stub keeps in preferences.json, now holds the
            // renewed value and not the first one.
            Assert.Equal(renewed, s.Phone.Invoke(() => Preferences.Get("Token", "")));

            // Expired on the server: the 401 renews it and the call is repeated.
            lock (store.Lock)
            {
                // The token stays mapped to Login but now carries a time one minute ago, while the
                // app's LastTokenTime is fresh from the renewal above, so the app sends it as it
                // is.
                store.AccessTokens[renewed] = (Login, DateTime.Now.AddMinutes(-1));
            }
            Assert.Equal(Login, Call(s, ApiHelper.GetUserDealerInfoAsync).UserLoginName);
            // A token that differs from renewed shows the 401 led to one more renewal.
            Assert.NotEqual(renewed, Token(s));
        }

        [Fact]
        public void RefusedRefreshSendsTheUserBackToSignIn()
        {
            using var s = new AppSession();
            s.SignIn(Login);
            lock (s.Server.Store.Lock)
            {
                // With both tables empty, the server knows neither the access token nor the
                // refresh token.
                s.Server.Store.AccessTokens.Clear();
                s.Server.Store.RefreshTokens.Clear();
            }
            // The refused refresh makes the call return null rather than throw.
            Assert.Null(Call(s, ApiHelper.GetUserDealerInfoAsync));
            // The message argument is evaluated after WaitFor returns, so a failed assert prints
            // the screen as it was when waiting stopped.
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is LoginPage), s.Phone.Show());

            // Waits until Show() lists the cwsUID entry before typing into it.
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("cwsUID")), s.Phone.Show());
            s.Phone.Type("cwsUID", Login);
            s.Phone.Type("password", AppSession.Password);
            s.Phone.Tap("signin");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
            // After signing in through the page, the same call that returned null before now
            // returns a result.
            Assert.NotNull(Call(s, ApiHelper.GetUserDealerInfoAsync));
        }

        [Fact]
        public void NoAnswerAtAllMeansOffline()
        {
            using var s = new AppSession();
            s.SignIn(Login);
            s.Phone.Network(false);
            // The refusal callback is handed the error, and the lambda returns it so the test can
            // inspect it on its own thread.
            var error = Call(s, async () =>
            {
                Exception refused = null;
                await ApiHelper.RefreshTokenFromApiAsync(false, e => refused = e);
                return refused;
            });
            // No response means no status: the HTTPException carries default(HttpStatusCode),
            // which is 0, instead of a code from the server.
            Assert.Equal(default(HttpStatusCode), Assert.IsType<HTTPException>(error).StatusCode);
            // Offline is checked three ways: Utility.IsOffline, the isOffline field of a
            // work-order page, and GetIsOfflineFlag.
            Assert.True(Call(s, Utility.IsOffline));
            Assert.True(Call(s, () => ApiHelper.GetWorkOrders(new PagedWOResultRequestDto { limit = 10 })).isOffline);
            Assert.True(s.Phone.Invoke(Utility.GetIsOfflineFlag));

            // Once the network is back on, the same request returns data and clears the flag.
            s.Phone.Network(true);
            var online = Call(s, () => ApiHelper.GetWorkOrders(new PagedWOResultRequestDto { limit = 10 }));
            Assert.False(online.isOffline);
            Assert.NotEmpty(online.data);
            Assert.False(s.Phone.Invoke(Utility.GetIsOfflineFlag));
        }

        [Fact]
        public void CreatedWorkOrderIsStoredAndFoundBySearch()
        {
            using var s = new AppSession();
            s.SignIn(Login);
            var form = Call(s, ApiHelper.GetWorkOrderCreate);
            // The department values are strings, so the first one is parsed to the long id that
            // MaintenanceDept takes; a non-numeric value would throw here.
            var department = long.Parse(form.Departments.First().Value);
            var created = Call(s, () => ApiHelper.CreateWorkOrder(new WorkOrderSegmentDto
            {
                MachineNo = "GHI34567",
                MachineModel = "TT-6",
                MaintenanceDept = department,
                WorkOrderDescription = "Hydraulic leak",
                ContactTel = "13900139000",
            }));
            // The new number starts with WO, like WO20250603003, which the next test finds already
            // in the store.
            Assert.StartsWith("WO", created.WorkOrderNo);
            lock (s.Server.Store.Lock)
            {
                // Single fails unless exactly one stored order has this number, so a duplicate
                // record would fail the test too.
                var stored = s.Server.Store.All("workOrders").Single(w => J.S(w["workOrderNo"]) == created.WorkOrderNo);
                // The DTO above names no user, yet the stored createByUser must still be Login.
                Assert.Equal(Login, J.S(stored["createByUser"]));
                Assert.Equal("Hydraulic leak", J.S(stored["workOrderDescription"]));
                Assert.Equal(department, J.L(stored["maintenanceDept"]));
            }

            // A search by the machine number GHI34567 must find only this order.
            var found = Call(s, () => ApiHelper.GetWorkOrders(new PagedWOResultRequestDto { limit = 10, WorkOrderNoOrMachineNo = "GHI34567" }));
            Assert.Equal(1, found.amount);
            Assert.Equal(created.WorkOrderNo, found.data.Single().WorkOrderNo);
            // A new order starts at status id 1.
            Assert.Equal(1, found.data.Single().WorkOrderStatusId);
        }

        [Fact]
        public void StatusChangeIsStoredAndAStaleOneShowsTheStatusChangedToast()
        {
            using var s = new AppSession();
            s.SignIn(Login);
            // Each Step is one status change of segment WO20250603003-1, which belongs to an order
            // already in the store, stamped with the current time.
            WORD_OrderSegmentChangeHistoryDto Step(int status) => new()
            {
                OrderSegNo = "WO20250603003-1",
                WorkOrderNo = "WO20250603003",
                ServiceMember = "EC_testj",
                WorkStatus = status,
                CreateDate = DateTime.Now,
            };
            // Status 4 is accepted: the segment and the order both take status id 4, and the last
            // history entry names EC_testj.
            Assert.True(Call(s, () => ApiHelper.UpdateSegmentItem(Step(4))));
            lock (s.Server.Store.Lock)
            {
                var order = s.Server.Store.All("workOrders").Single(w => J.S(w["workOrderNo"]) == "WO20250603003");
                // Element 0 of the order's segments is taken to be WO20250603003-1.
                var segment = (JsonObject)order["worD_OrderSegmentDto"][0];
                Assert.Equal(4, J.L(segment["workStatusId"]));
                Assert.Equal(4, J.L(order["workOrderStatusId"]));
                Assert.Equal("EC_testj", J.S(((JsonArray)segment["worD_OrderSegmentChangeHistoryDto"]).Last()["serviceMember"]));
            }

            // Finished straight from "to arrive": the server refuses it as a stale status.
            Assert.False(Call(s, () => ApiHelper.UpdateSegmentItem(Step(8))));
            // The refusal surfaces as a PopupToast line in the phone's Log. WaitFor polls for it
            // because the popup may be logged after the call returns, and a failure prints the
            // whole Log.
            Assert.True(s.Phone.WaitFor(p => p.Log.Any(l => l.StartsWith("popup: PopupToast") && l.Contains("The work order status has changed"))), string.Join("\n", s.Phone.Log));
            lock (s.Server.Store.Lock)
            {
                var order = s.Server.Store.All("workOrders").Single(w => J.S(w["workOrderNo"]) == "WO20250603003");
                // The refused change leaves the order at status 4.
                Assert.Equal(4, J.L(order["workOrderStatusId"]));
            }
        }
    }
}
