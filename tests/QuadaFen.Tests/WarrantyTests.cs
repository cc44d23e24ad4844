/*
 * Tests the warranty card list and detail pages. Machines reads the machine numbers of the rows
 * currently loaded, through EquipmentTests.Rows, and OpenWarrantyCards signs in and opens the
 * list. The list test checks tab counts, paging, search and the offline warning. The detail test
 * walks the warranty, machine and customer pages of one card.
 */
using System.Linq;
using System.Text.Json.Nodes;
using QuadaFen.Api.Dto;
using QuadaFen.Stubs;
using QuadaFen.Views;
using Xunit;

namespace QuadaFen.Tests
{
    public class WarrantyTests
    {
        static string[] Machines(AppSession s) =>
            EquipmentTests.Rows<WarrantyCardListItem>(s, "WarrantyCardListView").Select(w => w.MachineNo).ToArray();

        static void OpenWarrantyCards(AppSession s)
        {
            s.SignIn();
            s.Phone.Tap("WarrantyCardButton");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WarrantyCardListPage), s.Phone.Show());
        }

        [Fact]
        public void WarrantyCardListHasStatusTabsPagesSearchesAndWarnsWhenOffline()
        {
            using var s = new AppSession();
            lock (s.Server.Store.Lock)
            {
                var first = s.Server.Store.All("warrantyCards").First();
                // Adds eight clones of the first stored card, each with its own id, registration
                // number and machine number. Their machine numbers run PAG00001 to PAG00008.
                for (int i = 1; i <= 8; i++)
                {
                    var card = (JsonObject)first.DeepClone();
                    card["warrantyCard"]["id"] = 100 + i;
                    card["warrantyCard"]["warrantyRegNo"] = "WRPAG0000" + i;
                    card["machine"]["machineNo"] = "PAG0000" + i;
                    s.Server.Store.Arr("warrantyCards").Add(card);
                }
            }
            OpenWarrantyCards(s);
            // The All tab counts 13 cards, so the store held five before the clones were added.
            Assert.Contains("tabs: *All (13)* [Approved (11)] [Rejected (1)] [Pending (1)]", s.Phone.Show());
            // The first page holds 10 rows. Scrolling loads the rest, and Distinct guards against
            // a page being added twice.
            Assert.Equal(10, Machines(s).Length);
            s.Phone.Scroll("WarrantyCardListView");
            Assert.Equal(13, Machines(s).Distinct().Count());

            s.Phone.Tap("Rejected (1)");
            Assert.Equal(new[] { "DEF23456" }, Machines(s));
            // A search recounts every tab, so the Rejected tab drops to 0 and the All tab's label
            // becomes "All (1)". That label is the tap target used next.
            s.Phone.Type("searchBar", "ABC");
            Assert.Contains("tabs: [All (1)] [Approved (1)] *Rejected (0)* [Pending (0)]", s.Phone.Show());
            Assert.Empty(Machines(s));
            s.Phone.Tap("All (1)");
            Assert.Equal(new[] { "ABC12345" }, Machines(s));

            // Refreshing with the network off raises a toast saying the server cannot be reached.
            s.Phone.Network(false);
            s.Phone.Refresh("WarrantyCardListView");
            Assert.True(EquipmentTests.Logged(s, "popup: PopupToast", "Cannot connect to the server"), s.Phone.Show());
        }

        [Fact]
        public void WarrantyCardDetailShowsWarrantyMachineAndCustomerInformation()
        {
            using var s = new AppSession();
            OpenWarrantyCards(s);
            // The search leaves one row, ABC12345, which is opened. Its detail shows the service
            // email, and the machine and customer sub-pages each show their own data.
            s.Phone.Type("searchBar", "ABC");
            s.Phone.Tap("WarrantyCardListView#0");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WarrantyInfoPage), s.Phone.Show());
            Assert.Contains("\"service@d001.example\"", s.Phone.Show());

            s.Phone.Tap("Machine information");
            Assert.IsType<WarrantyMachineInfoPage>(s.Phone.CurrentPage);
            Assert.Contains("\"FFABC12345\"", s.Phone.Show());

            s.Phone.Tap("Customer information");
            Assert.IsType<WarrantyCustomerInfoPage>(s.Phone.CurrentPage);
            var customer = s.Phone.Show();
            Assert.Contains("\"周先生\"", customer);
            Assert.Contains("\"13500135000\"", customer);
        }
    }
}
