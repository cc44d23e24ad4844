/*
 * Ui gathers the steps a person takes on the work-order screens, and WorkOrderTests uses them to
 * drive lists, search, filters, creating, editing, dispatching, rejecting, withdrawing and
 * resubmitting orders. Button presses go through Ui.Tap, which pauses first, while typing and
 * picks go straight to the phone. Expect ties each action to the popup it must raise. After a flow
 * ends, Order reads a snapshot of the server's order to check what was stored.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using QuadaFen.Stubs;
using QuadaFen.Views;
using Xunit;

namespace QuadaFen.Tests
{
    /// <summary>What a person does on the work-order screens, shared by the home and work-order tests.</summary>
    static class Ui
    {
        /// <summary>Signs in and waits for the home page.</summary>
        public static AppSession Home(string login)
        {
            // A phone starts the app in a new process: no page of an earlier session still guards the back button.
            AppShell.PageClosing = null;
            var s = new AppSession();
            s.SignIn(login);
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
            return s;
        }

        /// <summary>A tap a little after the last one: the app drops taps within 500 ms of each other.</summary>
        public static void Tap(this AppSession s, string target)
        {
            // 550 ms clears the 500 ms window by 50 ms, so back-to-back taps are not dropped.
            Thread.Sleep(550);
            s.Phone.Tap(target);
        }

        /// <summary>Does the action and waits for a popup (alert, toast, prompt) that shows the text.</summary>
        public static void Expect(this AppSession s, Action action, string text)
        {
            // Only log lines written after the action count, so a popup from an earlier step
            // cannot satisfy the wait. The failure message lists just those new lines.
            var from = s.Phone.Log.Count;
            action();
            Assert.True(s.Phone.WaitFor(p => p.Log.Skip(from).Any(l => l.StartsWith("popup: Popup") && l.Contains(text)), 10000),
                $"no popup with \"{text}\":\n" + string.Join("\n", s.Phone.Log.Skip(from)));
        }

        /// <summary>Waits until no popup covers the screen (a toast closes by itself).</summary>
        public static void NoPopup(this AppSession s) => Assert.True(s.Phone.WaitFor(p => p.TopPopup == null), s.Phone.Show());

        /// <summary>
        /// Waits for a page of type T. When text is given the screen must also contain it, and a
        /// null text accepts any screen of that type.
        /// </summary>
        public static bool On<T>(this AppSession s, string text = null) =>
            s.Phone.WaitFor(p => p.CurrentPage is T && (text == null || p.Show().Contains(text)));

        /// <summary>The app's text for a resource key.</summary>
        public static string R(string key) => (string)typeof(App).Assembly.GetType("QuadaFen.Resources.AppResources")
            .GetProperty(key, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);

        /// <summary>
        /// Returns a deep clone taken under the Lock, so the caller reads a snapshot without
        /// holding it. It returns null when no order has that number, which the withdraw test
        /// relies on.
        /// </summary>
        public static JsonObject Order(this AppSession s, string no)
        {
            lock (s.Server.Store.Lock)
            {
                return (JsonObject)s.Server.Store.All("workOrders").FirstOrDefault(w => J.S(w["workOrderNo"]) == no)?.DeepClone();
            }
        }

        /// <summary>Opens the home page's "View all" (all work orders for a dispatcher) and a row of the current tab.</summary>
        public static void OpenFromAllOrders(this AppSession s, string workOrderNo)
        {
            // The list must show the wanted order before it is tapped, or the tap could miss the
            // row.
            s.Tap(Ui.R("QueryAll"));
            Assert.True(s.On<WorkOrderListPage>(workOrderNo), s.Phone.Show());
            s.Tap(workOrderNo);
        }
    }

    public class WorkOrderTests
    {
        /// <summary>
        /// Waits until the list page shows exactly as many rows as orders given and contains each
        /// number. Rows(s) with no orders waits for an empty list.
        /// </summary>
        static bool Rows(AppSession s, params string[] orders) => s.Phone.WaitFor(p =>
        {
            var screen = p.Show();
            return p.CurrentPage is WorkOrderListPage && screen.Contains($"list WorkOrderListView {orders.Length} rows") && orders.All(screen.Contains);
        });

        [Fact]
        public void AllWorkOrdersCountTabsAndLoadTheNextPage()
        {
            using var s = Ui.Home("D000_demouser");
            // Adds 11 copies of the first order. For i = 7 the copy gets "WO20250501007" and
            // createDate "2025-05-01T08:07:00". With the two orders already waiting, the
            // Dispatching tab counts 13.
            lock (s.Server.Store.Lock)
            {
                var first = s.Server.Store.All("workOrders").First();
                for (int i = 1; i <= 11; i++)
                {
                    var copy = (JsonObject)first.DeepClone();
                    copy["workOrderNo"] = $"WO20250501{i:D3}";
                    copy["createDate"] = $"2025-05-01T08:{i:D2}:00";
                    s.Server.Store.Arr("workOrders").Add(copy);
                }
            }
            s.Tap(Ui.R("QueryAll"));
            // The first page holds 10 of the 13 rows, and scrolling loads the other 3.
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("*Dispatching\n (13)*") && p.Show().Contains("list WorkOrderListView 10 rows")), s.Phone.Show());
            s.Phone.Scroll("WorkOrderListView");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("list WorkOrderListView 13 rows")), s.Phone.Show());
            s.Tap(Ui.R("ReceiveOrder"));
            Assert.True(Rows(s, "WO20250603003", "WO20250609012"), s.Phone.Show());
            Assert.Contains("Accept order\n(9)", s.Phone.Show());
            s.Tap(Ui.R("Executing"));
            Assert.True(Rows(s, "WO20250604004", "WO20250605005", "WO20250605006", "WO20250606008", "WO20250608011", "WO20250610013"), s.Phone.Show());
            s.Tap(Ui.R("ToBeArrived"));
            Assert.True(Rows(s, "WO20250604004"), s.Phone.Show());
        }

        [Fact]
        public void SearchByOrderOrSerialNumberFiltersEveryTab()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("QueryAll"));
            Assert.True(Rows(s, "WO20250602001", "WO20250602002"), s.Phone.Show());
            // Searching by serial number ABC12345 keeps only WO20250602001. The search text stays
            // when the tab changes, and clearing it brings every row of the tab back.
            s.Phone.Type("searchBar", "ABC12345");
            Assert.True(Rows(s, "WO20250602001"), s.Phone.Show());
            s.Tap(Ui.R("ReceiveOrder"));
            Assert.True(Rows(s, "WO20250603003"), s.Phone.Show());
            s.Phone.Type("searchBar", "WO20250609012");
            Assert.True(Rows(s, "WO20250609012"), s.Phone.Show());
            s.Phone.Type("searchBar", "");
            Assert.True(Rows(s, "WO20250603003", "WO20250609012"), s.Phone.Show());
        }

        [Fact]
        public void FilterBySourceAndSiteReloadsTheTabsAndMarksTheIcon()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("QueryAll"));
            Assert.True(Rows(s, "WO20250602001", "WO20250602002"), s.Phone.Show());
            // toolbar_filter0 is the icon with no filter and toolbar_filter1 the icon with one
            // set. Confirming the agency source leaves only WO20250602002.
            s.Tap("toolbar_filter0");
            s.Tap("FromAgency");
            s.Tap(Ui.R("Confirm"));
            Assert.True(Rows(s, "WO20250602002"), s.Phone.Show());
            s.Tap("toolbar_filter1");
            s.Tap("FromAll");
            s.Tap("No");
            // Cancel closes the filter without changing the rows, and the icon stays
            // toolbar_filter1.
            s.Tap(Ui.R("Cancel"));
            Assert.True(Rows(s, "WO20250602002"), s.Phone.Show());
            Assert.Contains("toolbar FilterIcon \"toolbar_filter1\"", s.Phone.Show());
            s.Tap("toolbar_filter1");
            s.Tap(Ui.R("Confirm"));
            s.Tap(Ui.R("ReceiveOrder"));
            Assert.True(Rows(s, "WO20250609012"), s.Phone.Show());
            s.Tap("toolbar_filter1");
            // Clear then Confirm removes the filter: both waiting orders return and the icon goes
            // back to toolbar_filter0.
            s.Tap(Ui.R("Clear"));
            s.Tap(Ui.R("Confirm"));
            Assert.True(Rows(s, "WO20250603003", "WO20250609012"), s.Phone.Show());
            Assert.Contains("toolbar FilterIcon \"toolbar_filter0\"", s.Phone.Show());
        }

        [Fact]
        public void MyWorkOrdersListMyVisitsByStatus()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("Service"));
            s.Tap(Ui.R("MyWorkOrder"));
            // This list shows visits, each order number with a "-1" suffix, and offers no plus
            // button.
            Assert.True(Rows(s, "WO20250603003-1", "WO20250604004-1", "WO20250605005-1", "WO20250606008-1"), s.Phone.Show());
            Assert.DoesNotContain("toolbar_plus", s.Phone.Show());
            s.Tap(Ui.R("Executing"));
            Assert.True(Rows(s, "WO20250604004-1", "WO20250605005-1", "WO20250606008-1"), s.Phone.Show());
            s.Tap("WO20250605005-1");
            Assert.True(s.On<FinishingPage>("WO20250605005-1"), s.Phone.Show());
        }

        [Fact]
        public void MyApplicationsListMyOwnWaitingOrders()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("Service"));
            s.Tap(Ui.R("MyApplication"));
            Assert.True(Rows(s, "WO20250602002"), s.Phone.Show());
            // On this page the search bar is named "SearchBar". Serial ABC12345 matches none of
            // these orders, so the list goes empty.
            s.Phone.Type("SearchBar", "ABC12345");
            Assert.True(Rows(s), s.Phone.Show());
            s.Phone.Type("SearchBar", "");
            Assert.True(Rows(s, "WO20250602002"), s.Phone.Show());
            s.Tap("WO20250602002");
            Assert.True(s.On<MyApplicationDetailPage>("液压系统漏油"), s.Phone.Show());
        }

        [Fact]
        public void CreateWorkOrderFillsTheMachineFromItsCardAndListsIt()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("Service"));
            s.Tap(Ui.R("MyApplication"));
            s.Tap("toolbar_plus");
            Assert.True(s.On<WorkOrderApplicationPage>(), s.Phone.Show());
            // Typing a known machine number fills its model MG-140 and its service department from
            // the machine's card.
            s.Phone.Type("MachineNoEntry", "ABC12345");
            Assert.True(s.On<WorkOrderApplicationPage>("MG-140"), s.Phone.Show());
            Assert.Contains("\"East Service 1\" of", s.Phone.Show());
            s.Phone.Type(Ui.R("ClickToEnterRequired"), "Bucket cylinder leaks");
            s.Phone.Type("ReportedByEntry", "Mr Zhou");
            s.Expect(() => s.Tap(Ui.R("Submit")), Ui.R("Created"));
            s.Tap("AcceptButton");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WorkOrderListPage && p.Show().Contains("list WorkOrderListView 2 rows")), s.Phone.Show());

            JsonObject created;
            lock (s.Server.Store.Lock)
            {
                // The server's stored order must carry the machine, model, department 101,
                // reporter, source and creating user.
                created = s.Server.Store.All("workOrders").Single(w => J.S(w["workOrderDescription"]) == "Bucket cylinder leaks");
            }
            Assert.Equal("ABC12345", J.S(created["machineNo"]));
            Assert.Equal("MG-140", J.S(created["machineModel"]));
            Assert.Equal(101, (int)created["maintenanceDept"]);
            Assert.Equal("Mr Zhou", J.S(created["reportedBy"]));
            Assert.Equal("代理提报", J.S(created["workOrderSource"]));
            Assert.Equal("D000_demouser", J.S(created["createByUser"]));
        }

        [Fact]
        public void CreateWorkOrderChecksTheMachineNumberItsDepartmentAndRequiredFields()
        {
            // Runs as d1_dispatcher and counts the stored orders first. Each refused step must
            // leave that count unchanged: a short number, an unknown machine, a machine of another
            // department, missing fields, and finally quitting.
            using var s = Ui.Home("d1_dispatcher");
            var before = s.Server.Store.All("workOrders").Count();
            s.Tap("WorkOrderApplicationButton");
            Assert.True(s.On<WorkOrderApplicationPage>(), s.Phone.Show());
            s.Phone.Type("MachineNoEntry", "ABC1");
            Assert.Contains(Ui.R("MachineNoEntryTips"), s.Phone.Show());
            // NoPopup waits for each toast to close before the next step.
            s.Expect(() => s.Tap(Ui.R("Submit")), Ui.R("MachineNoSubmitTips"));
            s.NoPopup();
            s.Expect(() => s.Phone.Type("MachineNoEntry", "ZZZ99999"), Ui.R("CannotFind"));
            s.Tap("AcceptButton");
            s.Expect(() => s.Tap(Ui.R("Submit")), Ui.R("CannotFind"));
            s.NoPopup();
            s.Expect(() => s.Phone.Type("MachineNoEntry", "DEF23456"), Ui.R("MachineBelongTips"));
            s.NoPopup();
            s.Expect(() => s.Tap(Ui.R("Submit")), Ui.R("MachineBelongTips"));
            s.NoPopup();
            s.Phone.Type("MachineNoEntry", "ABC12345");
            s.Expect(() => s.Tap(Ui.R("Submit")), Ui.R("FillAll"));
            s.Tap("AcceptButton");
            // Back with unsaved data asks first. ContinueEdit stays on the form, and Quit leaves
            // for home without saving.
            s.Expect(() => s.Phone.Back(), Ui.R("UnsavedDataWarning"));
            s.Tap(Ui.R("ContinueEdit"));
            Assert.True(s.On<WorkOrderApplicationPage>(), s.Phone.Show());
            s.Expect(() => s.Phone.Back(), Ui.R("UnsavedDataWarning"));
            s.Tap(Ui.R("Quit"));
            Assert.True(s.On<IndexPage>(), s.Phone.Show());
            Assert.Equal(before, s.Server.Store.All("workOrders").Count());
        }

        [Fact]
        public void EditMyApplicationSavesTheChangesOnceComplete()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("Service"));
            s.Tap(Ui.R("MyApplication"));
            s.Tap("WO20250602002");
            Assert.True(s.On<MyApplicationDetailPage>("液压系统漏油"), s.Phone.Show());
            // Type finds the description entry by its current text and empties it, so updating
            // fails until a new text is entered.
            s.Phone.Type("液压系统漏油", "");
            s.Expect(() => s.Tap(Ui.R("UpdateSubmission")), Ui.R("FillAll"));
            s.Tap("AcceptButton");
            s.Phone.Type(Ui.R("ClickToEnterRequired"), "Oil leaks from the boom");
            s.Expect(() => s.Tap(Ui.R("UpdateSubmission")), Ui.R("OrderUpdateSucceeded"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            Assert.Equal("Oil leaks from the boom", J.S(s.Order("WO20250602002")["workOrderDescription"]));
        }

        [Fact]
        public void DispatchAssignsTechniciansToANewVisit()
        {
            using var s = Ui.Home("D000_demouser");
            s.OpenFromAllOrders("WO20250602001");
            Assert.True(s.On<DispatchingPage>("WO20250602001"), s.Phone.Show());
            // Adds a visit, picks its type and description, and searches members by one name and
            // then another before choosing 张工.
            s.Tap("global_yellowplus");
            s.Phone.Pick(Ui.R("ClickToSelect"), "Repair");
            s.Phone.Type(Ui.R("EnterWorkingDescription"), "Check the engine");
            s.Tap(Ui.R("ServiceMember"));
            Assert.True(s.On<ServiceMemberPage>(), s.Phone.Show());
            s.Phone.Type("SearchNameBar", "李");
            s.Phone.Type("SearchNameBar", "张");
            s.Tap("张工");
            s.Phone.Back();
            Assert.True(s.On<DispatchingPage>("张工"), s.Phone.Show());
            // Assigning asks for dispatch feedback. On success the order leaves the list, and the
            // order and its single visit both reach status 3 with member EC_tech1.
            s.Expect(() => s.Tap(Ui.R("AssignOrderTask")), Ui.R("DispatchingFeedback"));
            s.Phone.Type("InputEditor", "Zhang goes tomorrow");
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("OrderDispatchSucceeded"));
            s.Tap("AcceptButton");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WorkOrderListPage && !p.Show().Contains("WO20250602001")), s.Phone.Show());

            var order = s.Order("WO20250602001");
            Assert.Equal(3, (int)order["workOrderStatusId"]);
            Assert.Equal("Zhang goes tomorrow", J.S(order["dispatchFeedback"]));
            var visit = order["worD_OrderSegmentDto"].AsArray().Single();
            Assert.Equal(new[] { "EC_tech1" }, J.List(visit["serviceMember"]));
            Assert.Equal("Check the engine", J.S(visit["workDescription"]));
            Assert.Equal(3, (int)visit["workStatusId"]);
        }

        [Fact]
        public void DispatchRefusesIncompleteVisitsAndFeedback()
        {
            using var s = Ui.Home("D000_demouser");
            s.OpenFromAllOrders("WO20250602001");
            Assert.True(s.On<DispatchingPage>("WO20250602001"), s.Phone.Show());
            // With no visit yet, assigning is refused. A visit with empty fields is refused with
            // FillAll.
            s.Expect(() => s.Tap(Ui.R("AssignOrderTask")), Ui.R("AssignWarrant"));
            s.Tap("AcceptButton");
            s.Tap("global_yellowplus");
            s.Expect(() => s.Tap(Ui.R("AssignOrderTask")), Ui.R("FillAll"));
            s.Tap("AcceptButton");
            s.Phone.Pick(Ui.R("ClickToSelect"), "Repair");
            s.Phone.Type(Ui.R("EnterWorkingDescription"), "Check the engine");
            s.Tap(Ui.R("ServiceMember"));
            s.Tap("张工");
            s.Phone.Back();
            s.Expect(() => s.Tap(Ui.R("AssignOrderTask")), Ui.R("DispatchingFeedback"));
            // An empty feedback is refused, and so is one of 51 characters.
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("DispatchingFeedbackRequiredMsg"));
            s.NoPopup();
            s.Expect(() => s.Tap(Ui.R("AssignOrderTask")), Ui.R("DispatchingFeedback"));
            s.Phone.Type("InputEditor", new string('x', 51));
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("DispatchFeedbackResultTips"));
            s.Tap("AcceptButton");
            s.Expect(() => s.Tap(Ui.R("AssignOrderTask")), Ui.R("DispatchingFeedback"));
            s.Tap(Ui.R("Cancel"));
            s.NoPopup();
            s.Expect(() => s.Phone.Back(), Ui.R("UnsavedDataWarning"));
            s.Tap(Ui.R("Quit"));
            Assert.True(s.On<WorkOrderListPage>("WO20250602001"), s.Phone.Show());
            // After quitting, the server order keeps status 1 and has no visits.
            Assert.Equal(1, (int)s.Order("WO20250602001")["workOrderStatusId"]);
            Assert.Empty(s.Order("WO20250602001")["worD_OrderSegmentDto"].AsArray());
        }

        [Fact]
        public void RejectAsksForAReasonUntilOneIsGiven()
        {
            using var s = Ui.Home("D000_demouser");
            s.OpenFromAllOrders("WO20250602001");
            // Accepting with no reason shows a warning and then asks again. A given reason rejects
            // the order with status 2 and stores that reason.
            s.Expect(() => s.Tap(Ui.R("RejectWorkOrder")), Ui.R("ConfirmReject"));
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("Warning"));
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("ConfirmReject"));
            s.Phone.Type("InputEditor", "Not our machine");
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("OrderHasBeenRejected"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            var order = s.Order("WO20250602001");
            Assert.Equal(2, (int)order["workOrderStatusId"]);
            Assert.Equal("Not our machine", J.S(order["rejectReason"]));
        }

        [Fact]
        public void WithdrawRemovesMyOwnOrderAfterConfirming()
        {
            using var s = Ui.Home("D000_demouser");
            s.OpenFromAllOrders("WO20250602002");
            s.Expect(() => s.Tap(Ui.R("Withdraw")), Ui.R("OrderRemove"));
            // After confirming, the order leaves both the list and the store, so Order returns
            // null.
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("OrderWithdrawSucceeded"));
            s.Tap("AcceptButton");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WorkOrderListPage && !p.Show().Contains("WO20250602002")), s.Phone.Show());
            Assert.Null(s.Order("WO20250602002"));
        }

        [Fact]
        public void ResubmitSavesATakenOrder()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("QueryAll"));
            s.Tap(Ui.R("ReceiveOrder"));
            Assert.True(s.On<WorkOrderListPage>("WO20250603003"), s.Phone.Show());
            s.Tap("WO20250603003");
            // Editing the description of a taken order and updating saves the text. The status
            // stays 3 and the first visit keeps its two members.
            Assert.True(s.On<DeparturingPage>("转向异响"), s.Phone.Show());
            s.Phone.Type("转向异响", "Steering noise at low speed");
            s.Expect(() => s.Tap(Ui.R("UpdateSubmission")), Ui.R("Renew"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            var order = s.Order("WO20250603003");
            Assert.Equal("Steering noise at low speed", J.S(order["workOrderDescription"]));
            Assert.Equal(3, (int)order["workOrderStatusId"]);
            Assert.Equal(new[] { "EC_tech1", "EC_testj" }, J.List(order["worD_OrderSegmentDto"][0]["serviceMember"]));
        }
    }
}
