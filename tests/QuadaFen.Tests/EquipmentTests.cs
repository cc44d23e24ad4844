/*
 * Tests the equipment management screens against the stub server's seed data: the equipment list
 * with its paging, connection tabs, search and filter popup, the machine detail pages, links from
 * a row to its e-book and service manual, and approving, rejecting and filtering bind and unbind
 * requests. Helpers read a ListView's items as typed rows on the UI thread and wait for log lines.
 * They also fetch one record from a store list by a field value, which lets a test seed data
 * before signing in and then check what the app wrote back. Each test signs in through
 * OpenManagement, which taps the equipment menu and then one of its entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using QuadaFen.Api.Dto;
using QuadaFen.Models;
using QuadaFen.Stubs;
using QuadaFen.ViewModels;
using QuadaFen.Views;
using Xamarin.Forms;
using Xunit;

namespace QuadaFen.Tests
{
    public class EquipmentTests
    {
        /// <summary>The items of a list on the current page (by its x:Name).</summary>
        internal static List<T> Rows<T>(AppSession s, string list) =>
            s.Phone.Invoke(() => ((IEnumerable<T>)((ListView)s.Phone.CurrentPage.FindByName(list)).ItemsSource).ToList());

        /// <summary>
        /// Matches any log line that starts with start and contains text, so a popup type and its
        /// message can be checked together.
        /// </summary>
        internal static bool Logged(AppSession s, string start, string text) =>
            s.Phone.WaitFor(p => p.Log.Any(l => l.StartsWith(start) && l.Contains(text)));

        /// <summary>
        /// Signs in with AppSession.SignIn, without the update override DocumentTests uses.
        /// </summary>
        static void OpenManagement(AppSession s, string entry)
        {
            s.SignIn();
            s.Phone.Tap("EqptMgmtButton");
            s.Phone.Tap(entry);
        }

        /// <summary>
        /// Only the serials are compared, in list order; the row type must be EquipmentList or the
        /// cast in Rows fails.
        /// </summary>
        static List<string> Serials(AppSession s) => Rows<EquipmentList>(s, "EquipmentListView").Select(e => e.SerialNumber).ToList();

        /// <summary>
        /// Single throws unless exactly one record matches, so the key and value must pick out one
        /// record.
        /// </summary>
        static JsonObject Record(AppSession s, string list, string key, string value) =>
            s.Server.Store.All(list).Single(r => J.S(r[key]) == value);

        [Fact]
        public void EquipmentListCountsPagesFiltersByConnectionAndSearches()
        {
            using var s = new AppSession();
            lock (s.Server.Store.Lock)
            {
                // Eight copies of ABC12345 get new serials PAG00001 to PAG00008. Even i gets
                // status "Y", so PAG00002, 4, 6 and 8 count as connected and the rest as not
                // connected.
                for (int i = 1; i <= 8; i++)
                {
                    // DeepClone gives the copy its own nodes; a JsonNode already attached to the
                    // list cannot be added again.
                    var machine = (JsonObject)Record(s, "equipment", "serialNumber", "ABC12345").DeepClone();
                    machine["serialNumber"] = "PAG0000" + i;
                    machine["status"] = i % 2 == 0 ? "Y" : "N";
                    s.Server.Store.Arr("equipment").Add(machine);
                }
            }
            OpenManagement(s, "Equipment list");
            Assert.IsType<EquipmentListPage>(s.Phone.CurrentPage);
            var vm = (EquipmentListViewModel)s.Phone.CurrentPage.BindingContext;
            // Six seed machines plus eight copies make 14. The first page shows 10 rows, so the
            // list is not fully loaded yet.
            Assert.Equal(10, Serials(s).Count);
            // Online 7 is the three connected seed machines plus the four even copies; offline is
            // the other 7.
            Assert.Equal((14, 7, 7), s.Phone.Invoke(() => (vm.Count, vm.OnlineCount, vm.OfflineCount)));
            Assert.False(s.Phone.Invoke(() => vm.IsFullyLoaded));
            Assert.Contains("ABC12345 | Bound | equipment_mg | Customer: | 华东建设集团 | Online |", s.Phone.Show());

            s.Phone.Scroll("EquipmentListView");
            // Distinct guards against the next page repeating rows already shown.
            Assert.Equal(14, Serials(s).Distinct().Count());
            Assert.True(s.Phone.Invoke(() => vm.IsFullyLoaded));

            s.Phone.Tap("Connected");
            Assert.Equal(new[] { "ABC12345", "GHI34567", "MNO56789", "PAG00002", "PAG00004", "PAG00006", "PAG00008" }, Serials(s));
            // On the Connected tab, Count follows the tab (7) and the offline count drops to 0.
            Assert.Equal((7, 7, 0), s.Phone.Invoke(() => (vm.Count, vm.OnlineCount, vm.OfflineCount)));
            s.Phone.Tap("NotConnected");
            Assert.Equal(new[] { "DEF23456", "JKL45678", "STU78901", "PAG00001", "PAG00003", "PAG00005", "PAG00007" }, Serials(s));

            s.Phone.Tap("All");
            s.Phone.Type("searchBar", "DEF");
            Assert.Equal(new[] { "DEF23456" }, Serials(s));
            // Clearing the search goes back to the first page of 10, not to all 14 rows loaded
            // before.
            s.Phone.Type("searchBar", "");
            Assert.Equal(10, Serials(s).Count);
        }

        [Fact]
        public void EquipmentFilterCombinesModelsBindingAndLocationAndClearResetsIt()
        {
            using var s = new AppSession();
            lock (s.Server.Store.Lock)
            {
                // Moves STU78901 to another province before the phone loads the data. STU78901 is
                // the one seed machine missing from the final list.
                Record(s, "equipment", "serialNumber", "STU78901")["provinceId"] = "440000";
            }
            OpenManagement(s, "Equipment list");
            s.Phone.Tap("FilterIcon");
            Assert.IsType<EquipmentFilterPage>(s.Phone.TopPopup);
            s.Phone.Tap("Enter a machine model");
            // Both models stay selected; after Confirm the popup shows them joined by a comma as
            // search2.
            s.Phone.Tap("WL-950");
            s.Phone.Tap("WL-966");
            s.Phone.Tap("Confirm");
            s.Phone.Tap("Bound");
            // The location pickers drop taps that follow each other within half a second.
            foreach (var place in new[] { "Tap to select", "China", "Jiangsu", "Suzhou", "Huqiu" })
            {
                Thread.Sleep(600);
                s.Phone.Tap(place);
            }
            s.Phone.Tap("Confirm");
            Assert.Contains("search2 = \"WL-950,WL-966\"", s.Phone.Show());
            s.Phone.Tap("Commit");
            Assert.Null(s.Phone.TopPopup);
            Assert.Equal(new[] { "DEF23456" }, Serials(s));
            // The filter icon's file is toolbar_filter1 while a filter is active and
            // toolbar_filter0 after Clear.
            Assert.Equal("toolbar_filter1", s.Phone.Invoke(() => ((FileImageSource)s.Phone.CurrentPage.ToolbarItems[0].IconImageSource).File));

            s.Phone.Tap("FilterIcon");
            s.Phone.Tap("Clear");
            s.Phone.Tap("Commit");
            // With the filter cleared, the list holds only the six seed machines.
            Assert.Equal(6, Serials(s).Count);
            Assert.Equal("toolbar_filter0", s.Phone.Invoke(() => ((FileImageSource)s.Phone.CurrentPage.ToolbarItems[0].IconImageSource).File));

            foreach (var place in new[] { "FilterIcon", "Tap to select", "China", "Select all", "Confirm" })
            {
                // No sleep is placed between these taps, unlike the loop above.
                s.Tap(place);
            }
            s.Phone.Tap("Commit");
            Assert.Equal(new[] { "ABC12345", "DEF23456", "GHI34567", "JKL45678", "MNO56789" }, Serials(s));
        }

        [Fact]
        public void EquipmentDetailShowsRealTimeUsageBasicInfoAndConfiguration()
        {
            using var s = new AppSession();
            OpenManagement(s, "Equipment list");
            s.Phone.Tap("EquipmentListView#0");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is RealTimeDataPage), s.Phone.Show());
            var realTime = s.Phone.Show();
            Assert.Contains("\"Connected\"", realTime);
            // The dump puts each caption on one line and its value on the next "  label" line, so
            // a pair is matched as a single string.
            Assert.Contains("\"Total hours\"\n  label \"1234.5\"", realTime);
            Assert.Contains("\"Today's total working hours\"\n  label \"6.5\"", realTime);
            Assert.Contains("\"64%\"", realTime);
            Assert.Contains("\"上海市浦东新区\"", realTime);

            s.Phone.Tap("Usage data");
            // The usage tab is a web page; the test checks the URL in the "web: " log, which
            // includes the machine's serial.
            Assert.True(Logged(s, "web: ", "/h5/#/charts?serialNumber=ABC12345"), s.Phone.Show());

            s.Phone.Tap("Basic information");
            Assert.IsType<BasicInfoPage>(s.Phone.CurrentPage);
            Assert.Contains("\"EC001\"", s.Phone.Show());
            Assert.Contains("\"Equipment type\"\n  label \"Motor Grader\"\n  label \"Binding status\"\n  label \"Bound\"", s.Phone.Show());
            s.Phone.Tap("Configuration information");
            Assert.IsType<ConfigurationInfoPage>(s.Phone.CurrentPage);
            var configuration = s.Phone.Show();
            Assert.Contains("\"E-200\"", configuration);
            Assert.Contains("\"B-3\"", configuration);

            // A machine that never reported has no real-time record.
            s.Phone.Back();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is BasicInfoPage), s.Phone.Show());
            s.Phone.Back();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is EquipmentListPage), s.Phone.Show());
            s.Phone.Tap("JKL45678");
            s.Phone.Tap("EquipmentListView#3");
            // A machine with no real-time record shows "-" for its total hours instead of a
            // number.
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is RealTimeDataPage && p.Show().Contains("\"Total hours\"\n  label \"-\"")), s.Phone.Show());
        }

        [Fact]
        public void EquipmentRowOpensItsEBookAndItsServiceManual()
        {
            using var s = new AppSession();
            OpenManagement(s, "Equipment list");
            // The row's "Photo" entry opens the e-book results for that machine, with model and
            // serial in the logged URL.
            s.Phone.Tap("Photo");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is MachineEBookQueryResultPage), s.Phone.Show());
            Assert.True(Logged(s, "web: ", "/machine/ebook/list?machineModel=MG-140&serialNumber=ABC12345"), s.Phone.Show());

            s.Phone.Back();
            s.Phone.Tap("Service manual");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is ServiceManualQueryPage), s.Phone.Show());
            // The manual query is opened with the machine and serial preselected in its URL, then
            // lists that model's manual.
            Assert.True(Logged(s, "web: ", "/main/ServiceManual?SelectMachine=MG-140-ABC&SelectSerialnumber=ABC12345"), s.Phone.Show());
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("MG-140 Operation and Maintenance Manual [en]")), s.Phone.Show());
        }

        [Fact]
        public void BindRequestApprovalNeedsACustomerAndBindsTheEquipment()
        {
            using var s = new AppSession();
            OpenManagement(s, "Bind requests");
            // The tab labels carry their counts: 4 in all, split 2, 1 and 1.
            Assert.Contains("tabs: *All (4)* [Awaiting approval (2)] [Approved (1)] [Rejected (1)]", s.Phone.Show());
            Assert.Equal("GHI34567", Rows<BindRequest>(s, "EquipmentListView")[1].SerialNumber);
            s.Phone.Tap("EquipmentListView#1");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is BindRequestDetailPage), s.Phone.Show());

            s.Phone.Tap("ApproveButton");
            // Approving without a customer is stopped by an alert, and "Return" closes it with the
            // request unchanged.
            Assert.True(Logged(s, "popup: PopupAlert", "Please select a customer."), s.Phone.Show());
            s.Phone.Tap("Return");
            s.Phone.Tap("Select customer");
            // Searching "Suzhou" leaves the wanted customer as row 0, and Back returns to the
            // detail with that customer's name filled in.
            s.Phone.Type("SearchNameBar", "Suzhou");
            s.Phone.Tap("customerList#0");
            s.Phone.Back();
            Assert.Contains("\"Suzhou Road and Bridge Co.\"", s.Phone.Show());
            s.Phone.Tap("ApproveButton");
            Assert.True(Logged(s, "popup: PopupAlert", "Submitted"), s.Phone.Show());
            s.Phone.Tap("Close");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is BindRequestListPage), s.Phone.Show());
            // After approval, one request moves from awaiting to approved, so the counts become 1
            // and 2.
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("[Awaiting approval (1)] [Approved (2)]")), s.Phone.Show());
            lock (s.Server.Store.Lock)
            {
                var request = Record(s, "bindRequests", "id", "1");
                // On the server the request gets approvalStatus "10" and the chosen customer's
                // code. The machine is marked bound to that same code.
                Assert.Equal(("10", "EC002"), (J.S(request["approvalStatus"]), J.S(request["customerCode"])));
                var machine = Record(s, "equipment", "serialNumber", "GHI34567");
                Assert.Equal((true, "EC002"), (J.B(machine["boundStatus"]), J.S(machine["customerBelonged"])));
            }
        }

        [Fact]
        public void BindRequestRejectionNeedsCommentsAndTheApproverPhone()
        {
            using var s = new AppSession();
            OpenManagement(s, "Bind requests");
            s.Phone.Tap("Awaiting approval (2)");
            // The awaiting tab lists only the two pending requests, STU78901 first.
            Assert.Equal(new[] { "STU78901", "GHI34567" }, Rows<BindRequest>(s, "EquipmentListView").Select(r => r.SerialNumber));
            s.Phone.Tap("EquipmentListView#0");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is BindRequestDetailPage), s.Phone.Show());

            s.Phone.Tap("Reject");
            Assert.True(Logged(s, "popup: PopupAlert", "Please enter a comment."), s.Phone.Show());
            s.Phone.Tap("Return");
            // The "#1" suffix picks the second element with that placeholder, here the comment
            // box; the phone field is the first.
            s.Phone.Type("Tap to enter#1", "Serial number does not match");
            s.Phone.Tap("Reject");
            // The comment is checked first and the phone number second; each missing value stops
            // Reject with its own alert.
            Assert.True(Logged(s, "popup: PopupAlert", "Please enter the approver's phone number."), s.Phone.Show());
            s.Phone.Tap("Return");
            s.Phone.Type("Tap to enter", "13800138009");
            s.Phone.Tap("Reject");
            Assert.True(Logged(s, "popup: PopupAlert", "Submitted"), s.Phone.Show());
            s.Phone.Tap("Close");
            lock (s.Server.Store.Lock)
            {
                var request = Record(s, "bindRequests", "id", "4");
                Assert.Equal(("20", "Serial number does not match", "13800138009"),
                    (J.S(request["approvalStatus"]), J.S(request["comments"]), J.S(request["approverTel"])));
                // Rejection sets approvalStatus "20" and stores both entries, while STU78901 stays
                // unbound.
                Assert.False(J.B(Record(s, "equipment", "serialNumber", "STU78901")["boundStatus"]));
            }
        }

        [Fact]
        public void UnbindListFiltersByDepartment()
        {
            using var s = new AppSession();
            OpenManagement(s, "Unbind requests");
            Assert.Equal(new[] { "XYZ11111", "XYZ22222" }, Rows<UnBindRequest>(s, "UnbindListView").Select(r => r.SerialNumber));
            s.Phone.Tap("FilterIcon");
            // The department filter keeps only the request whose department matches the typed
            // text.
            s.Phone.Type("Enter a department", "苏州");
            s.Phone.Tap("Commit");
            Assert.Equal(new[] { "XYZ11111" }, Rows<UnBindRequest>(s, "UnbindListView").Select(r => r.SerialNumber));

            Thread.Sleep(600); // the filter icon drops a second tap within half a second
            s.Phone.Tap("FilterIcon");
            // The entry is found by its current text, "苏州", and emptied, which restores both
            // requests.
            s.Phone.Type("苏州", "");
            s.Phone.Tap("Commit");
            Assert.Equal(2, Rows<UnBindRequest>(s, "UnbindListView").Count);
        }
    }
}
