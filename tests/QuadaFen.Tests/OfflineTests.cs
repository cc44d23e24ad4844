/*
 * Drives one technician visit through offline mode and back. The visit is finished while the phone
 * has no network, and then uploaded once the connection returns. The server's stored status of the
 * visit is read before and after the upload, so the test shows that the offline completion reaches
 * the server only through the upload.
 */
using System.Linq;
using QuadaFen.Stubs;
using QuadaFen.Views;
using Xunit;

namespace QuadaFen.Tests
{
    /// <summary>Working without network: offline mode, the queue and its upload.</summary>
    public class OfflineTests
    {
        /// <summary>
        /// Splits a visit number such as "WO20250606008-1" at the first '-' to get its order
        /// "WO20250606008". It reads the server's copy of that order, picks the one segment whose
        /// orderSegNo equals the full visit number, and returns its workStatusId. Single throws
        /// when no segment or more than one segment matches.
        /// </summary>
        static int Status(AppSession s, string orderSegNo) => (int)s.Order(orderSegNo.Split('-')[0])["worD_OrderSegmentDto"].AsArray()
            .Single(v => J.S(v["orderSegNo"]) == orderSegNo)["workStatusId"];

        [Fact]
        public void AVisitEndedOfflineIsUploadedOnceTheConnectionIsRestored()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap(Ui.R("Service"));
            s.Tap(Ui.R("MyWorkOrder"));
            Assert.True(s.On<WorkOrderListPage>("WO20250606008-1"), s.Phone.Show());
            s.Phone.Network(false);
            s.Expect(() => s.Phone.Refresh("WorkOrderListView"), Ui.R("EnableOffline"));
            s.Tap(Ui.R("StartOffline"));
            s.Tap(Ui.R("Executing"));
            s.Tap("WO20250606008-1");
            Assert.True(s.On<FinishedPage>(Ui.R("InOfflineMode")), s.Phone.Show());
            s.Expect(() => s.Tap(Ui.R("Complete")), Ui.R("Completed"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(Ui.R("RestoreConnection")), s.Phone.Show());
            // While still offline the server copy reads 8. After the upload it must read 9, so the
            // upload alone changes it.
            Assert.Equal(8, Status(s, "WO20250606008-1"));

            s.Phone.Network(true);
            s.Expect(() => s.Tap(Ui.R("RestoreConnection2")), Ui.R("UploadDataConfirmation"));
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("UploadOk"));
            s.Tap("AcceptButton");
            Assert.Equal(9, Status(s, "WO20250606008-1"));
        }
    }
}
