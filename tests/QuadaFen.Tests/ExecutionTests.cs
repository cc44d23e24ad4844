/*
 * Tests a technician's work-order visits end to end against the stub server. The phone's camera is
 * fed prepared JPEG frames: a rotated-EXIF photo, or QR codes for part numbers. Each step is
 * checked in three ways: the popup it raises, the segment's workStatusId on the server, and the
 * pictures the server received. Across the tests the status moves from 3 before departing to 4
 * after Depart, 5 after arriving, 6 on temporary leave and 7 on temporary close. Finish brings it
 * to 8 and Complete to 9. Helpers open a visit from My Work Orders, take photos slot by slot, and
 * read the status and the uploaded picture types.
 */
using System.IO;
using System.Linq;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using QuadaFen.Stubs;
using QuadaFen.Views;
using SkiaSharp;
using Xunit;
using ZXing;

namespace QuadaFen.Tests
{
    /// <summary>A technician's steps on a visit: depart, arrive, finish, leave, close, complete, parts, sync.</summary>
    public class ExecutionTests
    {
        /// <summary>A 64x48 camera JPEG whose EXIF says "turn 90° clockwise to view" (orientation 6).</summary>
        static byte[] Photo()
        {
            // The image is 64 wide and 48 high; ArriveNeeds later expects the resized copy to be
            // 48 by 64.
            using var bitmap = new SKBitmap(64, 48);
            bitmap.Erase(SKColors.SteelBlue);
            using var jpeg = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 90);
            byte[] exif = { 0xFF, 0xE1, 0x00, 0x22, 0x45, 0x78, 0x69, 0x66, 0, 0, 0x4D, 0x4D, 0, 0x2A, 0, 0, 0, 8,
                0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, 6, 0, 0, 0, 0, 0, 0 };
            var bytes = jpeg.ToArray();
            // The header is placed right after the first two bytes of the encoded JPEG, ahead of
            // the encoder's own segments.
            return bytes.Take(2).Concat(exif).Concat(bytes.Skip(2)).ToArray();
        }

        static byte[] QrCode(string text)
        {
            // ZXing writes 4-byte BGRA pixel data. A Bgra8888 bitmap of the same size has the same
            // byte count, so Marshal.Copy fills it exactly before the JPEG encode.
            var pixels = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = { Width = 200, Height = 200 } }.Write(text);
            using var bitmap = new SKBitmap(new SKImageInfo(pixels.Width, pixels.Height, SKColorType.Bgra8888));
            System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, 0, bitmap.GetPixels(), pixels.Pixels.Length);
            using var jpeg = SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Jpeg, 95);
            return jpeg.ToArray();
        }

        /// <summary>What the camera sees next.</summary>
        static void Camera(AppSession s, byte[] frame)
        {
            // Old frames are removed first, so the folder holds only frame.jpg and the next
            // capture reads this frame.
            foreach (var file in Directory.GetFiles(s.CameraFolder))
            {
                File.Delete(file);
            }
            File.WriteAllBytes(Path.Combine(s.CameraFolder, "frame.jpg"), frame);
        }

        /// <summary>
        /// The order number is the text before the first '-': "WO20250603003-1" gives
        /// "WO20250603003". Within that order, the segment with the matching orderSegNo supplies
        /// workStatusId.
        /// </summary>
        static int Status(AppSession s, string orderSegNo) => (int)s.Order(orderSegNo.Split('-')[0])["worD_OrderSegmentDto"].AsArray()
            .Single(v => J.S(v["orderSegNo"]) == orderSegNo)["workStatusId"];

        static string[] Pictures(AppSession s, string orderSegNo)
        {
            lock (s.Server.Store.Lock)
            {
                // The picture keys are read under the store's Lock. They are sorted so tests can
                // list the expected slot types alphabetically.
                return s.Server.Store.Pictures.Keys.Where(k => k.Seg == orderSegNo).Select(k => k.Type).OrderBy(t => t).ToArray();
            }
        }

        /// <summary>
        /// Builds consecutive label lines in the dump format. Labels("P300-001", "Track pin") gives
        /// two lines, each "  label" plus the quoted text, so a match proves the values sit next to
        /// each other in that order.
        /// </summary>
        static string Labels(params string[] texts) => string.Join("\n", texts.Select(t => $"  label \"{t}\""));

        static void OpenMyVisit(AppSession s, string orderSegNo)
        {
            s.Tap(Ui.R("Service"));
            s.Tap(Ui.R("MyWorkOrder"));
            Assert.True(s.On<WorkOrderListPage>(orderSegNo), s.Phone.Show());
            s.Tap(orderSegNo);
        }

        static void TakePhotos(AppSession s, params string[] slots)
        {
            foreach (var slot in slots)
            {
                s.Tap(slot + "ImageButton");
                // The wait ends once the button's dump shows an image path, which begins with the
                // directory separator inside parentheses.
                Assert.True(s.Phone.WaitFor(p => p.Show().Contains($"imagebutton {slot}ImageButton ({Path.DirectorySeparatorChar}")), s.Phone.Show());
            }
        }

        [Fact]
        public void DepartRecordsTheVisitThenRefusesAnotherWhileOneRuns()
        {
            using var s = Ui.Home("d1_tech");
            OpenMyVisit(s, "WO20250603003-1");
            Assert.True(s.On<DeparturingPage>("WO20250603003-1"), s.Phone.Show());
            s.Expect(() => s.Tap(Ui.R("Depart")), Ui.R("DepartOK"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(Ui.R("ToBeArrived")), s.Phone.Show());
            // Depart moves both the segment and its order to status 4.
            Assert.Equal(4, Status(s, "WO20250603003-1"));
            Assert.Equal(4, (int)s.Order("WO20250603003")["workOrderStatusId"]);

            s.Tap("WO20250606007-1");
            Assert.True(s.On<TemporaryFinishedPage>(), s.Phone.Show());
            // Another visit is already under way, so Depart on this order is refused and its
            // status stays 7.
            s.Expect(() => s.Tap(Ui.R("Depart")), Ui.R("HaveUnfinishedWorkOrder"));
            s.Tap("AcceptButton");
            Assert.Equal(7, Status(s, "WO20250606007-1"));
        }

        [Fact]
        public void ArriveNeedsTheMachinePlatePhotoAndUploadsIt()
        {
            using var s = Ui.Home("D000_demouser");
            OpenMyVisit(s, "WO20250604004-1");
            Assert.True(s.On<ArrivingPage>("WO20250604004-1"), s.Phone.Show());
            var photo = Photo();
            Camera(s, photo);
            TakePhotos(s, "WholeMachine");
            s.Tap("WholeMachineImageButton");
            Assert.True(s.On<PictureViewer>(), s.Phone.Show());
            s.Phone.Back();
            // Deleting the only photo makes the next Arrive fail the required-photo check, and the
            // status stays 4.
            s.Tap("PicDeleteImageButton");
            s.Expect(() => s.Tap("ArrivingButton"), Ui.R("PhotoMachinePlateRequired"));
            s.Tap("AcceptButton");
            Assert.Equal(4, Status(s, "WO20250604004-1"));

            TakePhotos(s, "WholeMachine");
            s.Phone.Network(false);
            // With the network off the upload fails, and the dialog offers offline mode; the test
            // dismisses it and retries online.
            s.Expect(() => s.Tap("ArrivingButton"), Ui.R("UploadFaultPictureFaild"));
            Assert.True(s.Phone.WaitFor(p => p.Show().Contains(Ui.R("EnableOffline"))), s.Phone.Show());
            s.Tap(Ui.R("CheckSetting"));
            s.Tap("AcceptButton");
            s.Phone.Network(true);
            s.Expect(() => s.Tap("ArrivingButton"), Ui.R("ArriveOK"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            Assert.Equal(5, Status(s, "WO20250604004-1"));
            // The server receives the exact bytes of the camera file, under picture type
            // "MachinePlate".
            Assert.Equal(photo, s.Server.Store.Pictures[("WO20250604004-1", "MachinePlate")].Data);
            using var shown = SKBitmap.Decode(Directory.GetFiles(s.DataFolder, "WO20250604004-1MachinePlateResized.jpg", SearchOption.AllDirectories).Single());
            // The resized copy on the phone is 48 by 64, width and height swapped from the source,
            // so the header's rotation was applied.
            Assert.Equal((48, 64), (shown.Width, shown.Height));
        }

        [Fact]
        public void FinishChecksThePhotosGoesOnToTheNextVisitAndCompleteClosesBoth()
        {
            using var s = Ui.Home("d1_tech2");
            Camera(s, Photo());
            OpenMyVisit(s, "WO20250608011-1");
            Assert.True(s.On<FinishingPage>("WO20250608011-1"), s.Phone.Show());
            TakePhotos(s, "WorkingHour", "RepairingSpot", "RepairingPartsOverview");
            // Three of the four photos this visit needs are not enough to finish.
            s.Expect(() => s.Tap("FinishButton"), Ui.R("PhotosRequired"));
            s.Tap("AcceptButton");
            TakePhotos(s, "OldPartsTag");
            s.Expect(() => s.Tap("FinishButton"), Ui.R("Finished"));
            // Finishing this segment prompts for the order's other segment, and accepting opens
            // segment -2's finishing page.
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("OtherWarrant"));
            s.Tap("AcceptButton");
            Assert.True(s.On<FinishingPage>("WO20250608011-2"), s.Phone.Show());
            Assert.Equal(new[] { "OldPartsTag", "RepairingPartsOverview", "RepairingSpot", "WorkingHour" }, Pictures(s, "WO20250608011-1"));
            Assert.Equal(8, Status(s, "WO20250608011-1"));
            // Segment -1 is finished (8) while -2 is still at 5, so each segment's status is
            // tracked separately.
            Assert.Equal(5, Status(s, "WO20250608011-2"));

            TakePhotos(s, "WorkingHour", "RepairingSpot", "RepairingPartsOverview", "OldPartsTag");
            s.Expect(() => s.Tap("FinishButton"), Ui.R("Finished"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            s.Tap("WO20250608011-2");
            Assert.True(s.On<FinishedPage>("WO20250608011-2"), s.Phone.Show());
            // Complete on the last segment sets 9 on both segments and on the order, and the order
            // leaves the list.
            s.Expect(() => s.Tap(Ui.R("Complete")), Ui.R("Completed"));
            s.Tap("AcceptButton");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WorkOrderListPage && !p.Show().Contains("WO20250608011")), s.Phone.Show());
            Assert.Equal(9, Status(s, "WO20250608011-1"));
            Assert.Equal(9, Status(s, "WO20250608011-2"));
            Assert.Equal(9, (int)s.Order("WO20250608011")["workOrderStatusId"]);
        }

        [Fact]
        public void FinishAZeroHourOrderNeedsItsOwnPhotos()
        {
            using var s = Ui.Home("d1_tech2");
            Camera(s, Photo());
            OpenMyVisit(s, "WO20250610013-1");
            Assert.True(s.On<FinishingPage>("WO20250610013-1"), s.Phone.Show());
            // This order's required photos differ from the other finishing test: ScenePhoto
            // completes its set.
            TakePhotos(s, "WorkingHour", "EnginePlate", "CustomerWithWarrantyCard");
            s.Expect(() => s.Tap("FinishButton"), Ui.R("PhotosRequired"));
            s.Tap("AcceptButton");
            TakePhotos(s, "ScenePhoto");
            s.Expect(() => s.Tap("FinishButton"), Ui.R("Finished"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            Assert.Equal(8, Status(s, "WO20250610013-1"));
            Assert.Equal(new[] { "CustomerWithWarrantyCard", "EnginePlate", "ScenePhoto", "WorkingHour" }, Pictures(s, "WO20250610013-1"));
        }

        [Fact]
        public void TemporaryLeaveUploadsThePhotosSoFarThenTemporaryCloseEndsTheDay()
        {
            using var s = Ui.Home("d1_tech2");
            Camera(s, Photo());
            OpenMyVisit(s, "WO20250608011-1");
            TakePhotos(s, "RepairingSpot");
            // Temporary leave uploads what was taken so far, one photo here, and sets status 6.
            s.Expect(() => s.Tap("TempLeaveButton"), Ui.R("TemporaryLeft"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            Assert.Equal(6, Status(s, "WO20250608011-1"));
            Assert.Equal(new[] { "RepairingSpot" }, Pictures(s, "WO20250608011-1"));

            s.Tap("WO20250608011-1");
            Assert.True(s.On<TemporaryLeftPage>("WO20250608011-1"), s.Phone.Show());
            // The button label and the confirmation popup use the same resource text.
            s.Expect(() => s.Tap(Ui.R("TemporaryCompleted")), Ui.R("TemporaryCompleted"));
            s.Tap("AcceptButton");
            Assert.True(s.On<WorkOrderListPage>(), s.Phone.Show());
            Assert.Equal(7, Status(s, "WO20250608011-1"));
        }

        [Fact]
        public void EndAnOffSiteOrderAsksForTheFeedbackUntilGiven()
        {
            using var s = Ui.Home("D000_demouser");
            s.Tap("View all");
            s.Tap(Ui.R("ReceiveOrder"));
            Assert.True(s.On<WorkOrderListPage>("WO20250609012"), s.Phone.Show());
            s.Tap("WO20250609012");
            Assert.True(s.On<DeparturingPage>("电话指导排除故障"), s.Phone.Show());
            // The off-site order is completed without Depart, but first asks for end feedback.
            s.Expect(() => s.Tap(Ui.R("Complete")), Ui.R("FeedbackEnd"));
            // Accepting with an empty box raises a reminder, and accepting that returns to the
            // feedback prompt.
            s.Expect(() => s.Tap("AcceptButton"), "请填写结束反馈");
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("FeedbackEnd"));
            s.Phone.Type("InputEditor", "Solved on the phone");
            s.Expect(() => s.Tap("AcceptButton"), Ui.R("FeedbackOk"));
            s.Tap("AcceptButton");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WorkOrderListPage && !p.Show().Contains("WO20250609012")), s.Phone.Show());
            var order = s.Order("WO20250609012");
            Assert.Equal(9, (int)order["workOrderStatusId"]);
            // The typed feedback is stored on the order, and the order and its only segment both
            // end at 9.
            Assert.Equal("Solved on the phone", J.S(order["completeFeedback"]));
            Assert.Equal(9, Status(s, "WO20250609012-1"));
        }

        [Fact]
        public void PartScanAddsAPartOrUpdatesItsQuantity()
        {
            using var s = Ui.Home("D000_demouser");
            OpenMyVisit(s, "WO20250605005-1");
            Assert.True(s.On<FinishingPage>("P100-002"), s.Phone.Show());
            // With camera permission denied, the scan only shows the permission prompt. The status
            // is set back to Granted because it is a static setting that later scans read.
            CrossPermissions.Status = PermissionStatus.Denied;
            s.Expect(() => s.Tap("workorderplus"), Ui.R("CameraPermissionRequestTitle"));
            s.Tap("AcceptButton");
            CrossPermissions.Status = PermissionStatus.Granted;

            Camera(s, QrCode("P100-001*5"));
            s.Tap("workorderplus");
            // The quantity after '*' is used; "P100-001*5" gives quantity 5.
            Assert.True(s.On<FinishingPage>(Labels("P100-001", "机油滤清器", "5")), s.Phone.Show());
            Camera(s, QrCode("P300-001"));
            s.Tap("workorderplus");
            Assert.True(s.On<FinishingPage>(Labels("P300-001", "Track pin", "4")), s.Phone.Show());
            Camera(s, QrCode("ZZ-0001*2"));
            // A code the server has no description for is still added after Confirm, shown with
            // its code and quantity only.
            s.Expect(() => s.Tap("workorderplus"), Ui.R("NoPartDescriptionFound"));
            s.Tap(Ui.R("Confirm"));
            Assert.True(s.On<FinishingPage>(Labels("ZZ-0001", "2")), s.Phone.Show());
            // Exactly one line holds P100-001, so scanning it left one row for that part.
            Assert.Single(s.Phone.Show().Split('\n'), l => l.Contains("P100-001"));
        }

        [Fact]
        public void CompletedOrderShowsItsDetailsJourneyAndPhotosAndDialsTheContact()
        {
            using var s = Ui.Home("D000_demouser");
            lock (s.Server.Store.Lock)
            {
                // A MachinePlate picture is seeded for the completed segment, keyed by segment and
                // type with its bytes and content type.
                s.Server.Store.Pictures[("WO20250607009-1", "MachinePlate")] = (Photo(), "image/jpeg");
            }
            s.Tap("View all");
            s.Tap(Ui.R("Completed"));
            Assert.True(s.On<WorkOrderListPage>("WO20250607009"), s.Phone.Show());
            s.Tap("WO20250607009");
            Assert.True(s.On<CompletedPage>("P200-001"), s.Phone.Show());
            s.Tap("13500135000");
            // Tapping the contact's number sends a "phone: " request to the device instead of
            // opening a page.
            Assert.Contains("phone: 13500135000", s.Phone.DeviceRequests);

            s.Tap(Ui.R("WorkOrderJourney"));
            Assert.True(s.On<WorkOrderLogPage>(Ui.R("WorkOrderLogArrived")), s.Phone.Show());
            Assert.Contains(Ui.R("WorkOrderLogFinished"), s.Phone.Show());
            s.Tap(Ui.R("WorkOrderPhotos"));
            // The photos page lists the phone's resized copy of the seeded picture by file name.
            Assert.True(s.On<FaultPicPage>("WO20250607009-1MachinePlateResized.jpg"), s.Phone.Show());
            Assert.Contains(Ui.R("MachinePlate"), s.Phone.Show());

            s.Phone.Back();
            s.Tap(Ui.R("RejectedOrder"));
            s.Tap("WO20250607010");
            Assert.True(s.On<RejectedPage>("机器不在服务范围"), s.Phone.Show());
        }

        [Fact]
        public void WithoutNetworkDepartFailsAndTheCloudIconFindsNothingToUpload()
        {
            using var s = Ui.Home("d1_tech");
            OpenMyVisit(s, "WO20250603003-1");
            Assert.True(s.On<DeparturingPage>("WO20250603003-1"), s.Phone.Show());
            s.Phone.Network(false);
            s.Expect(() => s.Tap(Ui.R("Depart")), Ui.R("TryAgain"));
            s.Tap("AcceptButton");
            // The failed Depart leaves the segment at status 3.
            Assert.Equal(3, Status(s, "WO20250603003-1"));
            s.Phone.Back();
            s.Expect(() => s.Tap("OfflineIcon"), Ui.R("NoNetwork"));
            // After the NoNetwork popup, the list shows the network retry banner.
            Assert.True(s.On<WorkOrderListPage>(Ui.R("NoticeLabelNetworkConnectReRetry1")), s.Phone.Show());

            s.NoPopup();
            s.Phone.Network(true);
            // With the network back, tapping the retry text removes the banner; the offline upload
            // then reports NoOfflineData.
            s.Tap(Ui.R("NoticeLabelNetworkConnectReRetry2"));
            Assert.True(s.Phone.WaitFor(p => !p.Show().Contains(Ui.R("NoticeLabelNetworkConnectReRetry1"))), s.Phone.Show());
            s.Expect(() => s.Tap("OfflineIcon"), Ui.R("NoOfflineData"));
        }
    }
}
