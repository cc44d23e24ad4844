/*
 * Tests the document features (service letters, service manuals, machine e-books and notices) by
 * tapping through a signed-in phone. Results are checked in four places: the screen dump, the
 * device request log, files on disk and the stub server's store. Each test builds its own
 * AppSession and signs in through the local SignIn, which first removes any pending app update.
 * The helpers wait for a toast to appear and then close, pull the path of the last shared file,
 * and count the current page's toolbar items on the UI thread.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using QuadaFen.Views;
using Xamarin.Essentials;
using Xunit;

namespace QuadaFen.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// The first wait matches the exact log entry "popup: PopupToast " plus the text, within
        /// 5000 ms. The second waits until no popup is on top, so the next tap reaches the page and
        /// not the toast.
        /// </summary>
        static void Toast(AppSession s, string text)
        {
            Assert.True(s.Phone.WaitFor(p => p.Log.ToArray().Contains("popup: PopupToast " + text), 5000), s.Phone.Show());
            Assert.True(s.Phone.WaitFor(p => p.TopPopup == null, 5000));
        }

        /// <summary>
        /// Takes the last share request with that title and returns what follows "title; ". For
        /// "share: Download e-book; /x/MG-140_ABC12345.pdf" it returns "/x/MG-140_ABC12345.pdf". If
        /// nothing was shared it returns null.
        /// </summary>
        static string SharedFile(AppSession s, string title) =>
            s.Phone.DeviceRequests.Where(r => r.StartsWith("share: " + title + "; ")).Select(r => r.Substring(("share: " + title + "; ").Length)).LastOrDefault();

        /// <summary>
        /// The count is read inside Invoke, on the phone's UI thread; the PDF download button is
        /// the one item the letter tests expect while a PDF is open.
        /// </summary>
        static int Toolbar(AppSession s) => s.Phone.Invoke(() => s.Phone.CurrentPage.ToolbarItems.Count);

        /// <summary>
        /// Unlike AppSession.SignIn, this also waits for IndexPage, so callers start on the landing
        /// page.
        /// </summary>
        static void SignIn(AppSession s)
        {
            // No newer app on the server, so no update locks the menus.
            s.Server.Store.Db["settings"]["appVersions"]["DealerAndroid"] = "1.0.0.0";
            s.SignIn();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
        }

        [Fact]
        public void ServiceLetterQuerySignsInToTheH5PagesAndSharesTheLetterPdf()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("ServiceLetterButton");
            Assert.Contains("#2 2024/09/15 | global_noticed | SL-2024-015", s.Phone.Show());

            s.Phone.Tap("Search");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is ServiceLetterQueryPage && p.Show().Contains("web link \"SL-2025-002 Software update")), s.Phone.Show());
            s.Phone.Tap("SL-2025-002");
            s.Phone.Tap("SL-2025-002.pdf");
            // The toolbar button appears only once a PDF link is open; after Back, the count
            // returns to 0.
            Assert.Equal(1, Toolbar(s));
            s.Phone.Tap("DownloadPdfToolbar");
            // Cancelling the storage choice must not share anything, which the next assertion
            // proves before the real download.
            s.Phone.Tap("Cancel");
            Assert.DoesNotContain(s.Phone.DeviceRequests, r => r.StartsWith("share:"));
            s.Phone.Tap("DownloadPdfToolbar");
            // External Storage goes out as a share request, and its path is read back from
            // DeviceRequests.
            s.Phone.Tap("External Storage");
            var file = SharedFile(s, "Download service letter");
            Assert.EndsWith("SL-2025-002.pdf", file);
            // The shared file must be real PDF bytes, not an error page, so its text must begin
            // with "%PDF".
            Assert.StartsWith("%PDF", File.ReadAllText(file));

            // Back steps back inside the H5 pages and drops the shared copy.
            s.Phone.Back();
            Assert.IsType<ServiceLetterQueryPage>(s.Phone.CurrentPage);
            Assert.Contains("web link \"SL-2025-002.pdf\"", s.Phone.Show());
            Assert.Equal(0, Toolbar(s));
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void ServiceLetterDetailSavesToInternalStorageAndReportsAMissingFile()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("ServiceLetterButton");
            s.Phone.Tap("ItemsListView#1");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is ServiceLetterQueryResultPage && p.Show().Contains("SL-2025-001-parts.pdf")), s.Phone.Show());
            s.Phone.Tap("SL-2025-001-parts.pdf");
            s.Phone.Tap("DownloadPdfToolbar");
            // Internal Storage does not share; the file is written under AppDataDirectory/Download
            // under the link's name.
            s.Phone.Tap("Internal Storage");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PopupProgress && p.Show().Contains("Download completed.")), s.Phone.Show());
            Assert.True(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "Download", "SL-2025-001-parts.pdf")));
            s.Phone.Tap("CloseButton");

            // The store is edited under its Lock. Emptying the letter's "files" array leaves the
            // server with nothing to send, so the same download now ends in the failure toast.
            lock (s.Server.Store.Lock)
            {
                s.Server.Store.All("letters").First(l => (string)l["publicationNo"] == "SL-2025-001")["files"] = new JsonArray();
            }
            s.Phone.Tap("DownloadPdfToolbar");
            s.Phone.Tap("Internal Storage");
            Toast(s, "Download Failed");
        }

        [Fact]
        public void ServiceManualOpensPdfPreviewAndVideoAndDownloadsToInternalStorage()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("ServiceManualButton");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is ServiceManualQueryPage && p.Show().Contains("WL-950 Daily Check Video")), s.Phone.Show());

            s.Phone.Tap("MG-140 Operation and Maintenance Manual [en]");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is ServiceManualPdfPreviewPage), s.Phone.Show());
            // The preview URL carries the signed-in login as cert. Its contentID and language make
            // the saved file's name, so contentID=1001 and language=en give "1001_en.pdf" below.
            Assert.Contains("ServiceManualDetail?contentID=1001&language=en&cert=D000_demouser,", s.Phone.Show());
            s.Phone.Tap("DownloadManualToobar");
            s.Phone.Tap("Internal Storage");
            Assert.True(s.Phone.WaitFor(p => p.TopPopup is PopupProgress && p.Show().Contains("The service manual has been downloaded.")), s.Phone.Show());
            Assert.True(File.Exists(Path.Combine(FileSystem.AppDataDirectory, "Download", "1001_en.pdf")));
            s.Phone.Tap("CloseButton");

            s.Phone.Back();
            // The "(video)" entry opens the Android player page, not the PDF preview, with the
            // media path in its dump.
            s.Phone.Tap("WL-950 Daily Check Video (video)");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is ServiceManualMediaAndroidPlayerPage && p.Show().Contains("/media/wl950-daily-check.mp4")), s.Phone.Show());
        }

        [Fact]
        public void ServiceManualDownloadShowsTheServersRefusals()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("ServiceManualButton");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("TT-6 Service Manual")), s.Phone.Show());
            // Each pair is a manual whose download the server refuses, and the toast that refusal
            // must show. The same steps run for both.
            foreach (var (manual, toast) in new[] { ("TT-6 Service Manual [en]", "No service manual is available."), ("WL-966 Service Manual [en]", "The service manual could not be downloaded.") })
            {
                s.Phone.Tap(manual);
                Assert.True(s.Phone.WaitFor(p => p.CurrentPage is ServiceManualPdfPreviewPage), s.Phone.Show());
                s.Phone.Tap("DownloadManualToobar");
                s.Phone.Tap("External Storage");
                Toast(s, toast);
                s.Phone.Back();
            }
            // Neither refused download may reach the share sheet.
            Assert.DoesNotContain(s.Phone.DeviceRequests, r => r.StartsWith("share:"));
        }

        [Fact]
        public void MachineEBookQueryDownloadsTheEBookForSharing()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("EBookButton");
            Assert.Contains("Periodic maintenance parts query", s.Phone.Show());
            s.Phone.Tap("Machine e-book");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is MachineEBookQueryPage && p.Show().Contains("web button ebooks")), s.Phone.Show());
            // "ABC" is a partial serial; the result list still shows the full "MG-140 ABC12345"
            // row.
            s.Phone.Type("serial", "ABC");
            s.Phone.Tap("ebooks");
            s.Phone.Tap("MG-140 ABC12345");
            s.Phone.Tap("download");
            s.Phone.Tap("External Storage");
            var file = SharedFile(s, "Download e-book");
            // The file name is the model and serial joined by an underscore.
            Assert.EndsWith("MG-140_ABC12345.pdf", file);
            Assert.Contains("MG-140 Machine E-Book", File.ReadAllText(file));
        }

        [Fact]
        public void EBookDownloadCodesAndLostNetworkShowToasts()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("EBookButton");
            s.Phone.Tap("Machine e-book");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("web button ebooks")), s.Phone.Show());
            // Each tuple is model, serial and expected toast: WL-950 gets the not-ready message
            // and TT-6 the plain failure.
            foreach (var (model, serial, toast) in new[] { ("WL-950", "DEF23456", "The e-book file is being prepared. Please try again later."), ("TT-6", "GHI34567", "Download failed.") })
            {
                s.Phone.Pick("model", model);
                s.Phone.Tap("ebooks");
                s.Phone.Tap(model + " " + serial);
                s.Phone.Tap("download");
                s.Phone.Tap("Internal Storage");
                Toast(s, toast);
                // Two Backs return to the query form, so the next pass can pick another model.
                s.Phone.Back();
                s.Phone.Back();
            }

            s.Phone.Back();
            Assert.IsType<EBookPage>(s.Phone.CurrentPage);
            // Cutting the network alone, with no tap, must raise the cannot-connect toast on
            // EBookPage.
            s.Phone.Network(false);
            Toast(s, "Cannot connect to the server. Please try again later.");
        }

        [Fact]
        public void NoticeListShowsTabsPagesAndExpiry()
        {
            using var s = new AppSession();
            lock (s.Server.Store.Lock)
            {
                // Ten extra notices are added before the phone starts, enough to fill a second
                // page. For the day, i % 9 + 1 stays in 1..9, so the "0" prefix always makes two
                // digits, and i = 9 wraps back to day 1.
                for (int i = 0; i < 10; i++)
                {
                    s.Server.Store.Arr("notices").Add(new JsonObject { ["id"] = 100 + i, ["noticeType"] = "01", ["subject"] = "Notice " + i, ["content"] = "Text", ["createDate"] = "2023-01-0" + (i % 9 + 1) + "T09:00:00", ["validTo"] = "2030-01-01T00:00:00" });
                }
            }
            SignIn(s);
            s.Phone.Tap("NoticeButton");
            // The first page holds 10 rows; scrolling the list loads the next page, which brings
            // it to 15.
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is NotificationsPage && p.Show().Contains("list ItemsListView 10 rows")), s.Phone.Show());
            // Row #4 is past its validTo, so its row ends with "Expired".
            Assert.Contains("#4 2024/01/20 | 春节服务安排 | " + "Expired", s.Phone.Show());
            s.Phone.Scroll("ItemsListView");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("list ItemsListView 15 rows")), s.Phone.Show());

            s.Phone.Tap("Product support");
            var screen = s.Phone.Show();
            // The "Product support" tab limits the list to that notice type, which is 2 rows in
            // the seed.
            Assert.Contains("list ItemsListView 2 rows", screen);
            Assert.Contains("WL-950 液压滤芯更换说明", screen);
        }

        [Fact]
        public void NoticeSearchNeedsAKeywordOrAConfirmedFilter()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("NoticeButton");
            // Submitting an empty search on NotificationsPage opens the separate search page, not
            // a search.
            s.Phone.Type("searchBar", "");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is SearchNotificationDetailPage), s.Phone.Show());

            // On the search page, an empty keyword with no confirmed filter is refused with the
            // NoticeTips toast.
            s.Phone.Type("searchBar", "");
            Toast(s, Ui.R("NoticeTips"));
            s.Phone.Tap("Notification type");
            s.Phone.Tap("System information");
            s.Phone.Tap("Confirm");
            // A notification type counts only after Confirm; choosing "System information" then
            // gives 3 rows.
            Assert.Contains("list ItemsListView 3 rows", s.Phone.Show());

            s.Phone.Tap("Notification type");
            s.Phone.Tap("Clear");
            // After Clear empties the type filter, a keyword alone runs the search and finds one
            // notice.
            s.Phone.Type("searchBar", "保修");
            var screen = s.Phone.Show();
            Assert.Contains("list ItemsListView 1 rows", screen);
            Assert.Contains("#0 2025/04/01 | global_notice | 新版保修政策", screen);
        }

        [Fact]
        public void NoticeDetailIsMarkedReadOnTheServer()
        {
            using var s = new AppSession();
            SignIn(s);
            s.Phone.Tap("NoticeButton");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("#1 2025/06/01 | global_notice | 系统维护通知")), s.Phone.Show());
            s.Phone.Tap("ItemsListView#1");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is NotificationDetailPage && p.Show().Contains("本系统将于周六 22:00 至 24:00 进行维护")), s.Phone.Show());
            lock (s.Server.Store.Lock)
            {
                // Opening the detail records the pair (login, notice id) on the server. The id is
                // written 1L so the tuple's second item is a long.
                Assert.Contains(("D000_demouser", 1L), s.Server.Store.NoticesRead);
            }

            s.Phone.Back();
            // The list shows the read state only after a refresh, and the row's marker changes
            // from global_notice to global_noticed.
            s.Phone.Refresh("ItemsListView");
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains("#1 2025/06/01 | global_noticed | 系统维护通知")), s.Phone.Show());
        }
    }
}
