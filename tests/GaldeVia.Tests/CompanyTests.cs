/*
 * These tests cover the company screens: disconnection groups and their search, change of address
 * by hand, contact methods, bookings, and the user's own companies. Rows, Pick and Row all act on
 * ShownList, the first visible ListView. They therefore follow whichever list a page is showing,
 * such as the groups or the search results on CompanyGroupsPage. Booked and OwnCompanies flatten
 * what the backend holds for user 5001 into strings that are compared exactly, so field order and
 * spacing matter. MovingListAsync and BookPageAsync are steps that chain: the first ends on a
 * filled CompanyListPage, and the second needs a list page or a detail page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Platform;
using GaldeVia.ViewModels;
using GaldeVia.Views;
using Plugin.Calendars;
using Xamarin.Forms;
using Xunit;

namespace GaldeVia.Tests
{
    /// <summary>Company groups, lists, details, bookings and the user's own companies.</summary>
    public class CompanyTests : AppTest
    {
        /// <summary>
        /// Where a page holds several lists and hides all but one, this picks the visible one; it
        /// fails if none is visible.
        /// </summary>
        static ListView ShownList() => Descendants(Current).OfType<ListView>().First(l => l.IsVisible);

        /// <summary>The rows of the list shown on the current page.</summary>
        static List<T> Rows<T>() => On(() => ShownList().ItemsSource?.Cast<T>().ToList() ?? new List<T>());

        /// <summary>Taps the first row of the shown list that matches.</summary>
        static void Pick<T>(Func<T, bool> which) => On(() => { var list = ShownList(); list.SelectedItem = list.ItemsSource.Cast<T>().First(which); });

        /// <summary>
        /// The wait ends once any row matches; what names the wait.
        /// </summary>
        static Task Row<T>(Func<T, bool> which, string what) => Until(() => Rows<T>().Any(which), what);

        /// <summary>
        /// Searching fills the page's first SearchBar.
        /// </summary>
        static void Search(string text) => On(() => Descendants(Current).OfType<SearchBar>().First().Text = text);

        /// <summary>Date, notes and cost on CompanyBookPage or CompanyAddPage.</summary>
        static void Fill(DateTime date, string notes = null, string cost = null) => On(() =>
        {
            // Each field is the first of its kind on the page. Notes and cost left null keep the
            // fields as they are, so a booking with only a date posts cost 0 and empty notes.
            Descendants(Current).OfType<DatePicker>().First().Date = date;
            if (notes != null)
                Descendants(Current).OfType<Editor>().First().Text = notes;
            if (cost != null)
                Descendants(Current).OfType<CustomRenderers.NumericEntry>().First().Text = cost;
        });

        /// <summary>The phone leaves the app (dialer, browser, mail) and comes back to the page.</summary>
        static void LeaveAndComeBack() => On(() => { Current.SendDisappearing(); Current.SendAppearing(); });

        /// <summary>The bookings (name, cost, notes) the app last posted to SaveUserServices.</summary>
        static string Booked() => string.Join(",", (Backend.State(5001)["Services"]?["servicesHired"]?.AsArray() ?? new JsonArray()).Select(s => $"{s["serviceProvider"]["Name"]} {s["cost"]} {s["notes"]}"));

        /// <summary>The user's own companies (id, name) the app last posted to SaveUserServiceProviders.</summary>
        static string OwnCompanies() => string.Join(",", (Backend.State(5001)["ServiceProviders"]?.AsArray() ?? new JsonArray()).Select(s => $"{s["ID"]} {s["Name"]}"));

        /// <summary>
        /// Tiles are picked by CategoryName on the dashboard's visible list.
        /// </summary>
        static void OpenTile(string name) => Pick<DashboardCategoryViewModelBase>(c => c.CategoryName == name);

        static async Task<CompanyListPage> MovingListAsync(string type = "Find a removalist")
        {
            OpenTile("MOVING");
            await Shows<RecommendedCompanyPage>();
            // "Ok got it" leaves RecommendedCompanyPage, and MovingPage follows.
            Press("Ok got it");
            await Shows<MovingPage>();
            // MovingPage takes the recommended page out of the stack once its messages have loaded.
            await Until(() => On(() => !Current.Navigation.NavigationStack.OfType<RecommendedCompanyPage>().Any()), "the recommended page out of the stack");
            // The type decides which company list opens: "Find a removalist" by default, and "Hire
            // a vehicle" after the restart in the own-company test.
            Pick<CompanyTypeItem>(c => c.Description == type);
            var page = await Shows<CompanyListPage>();
            // The condition true waits for any row at all, so callers can pick a company at once.
            await Row<CompanyViewModel>(c => true, "the companies");
            return page;
        }

        /// <summary>From a company list or a detail page (name null) to the booking page through the detail's button.</summary>
        static async Task BookPageAsync(string company, string button)
        {
            // A null company means the detail page is already open, as after ContactOnDashboard,
            // so nothing is picked.
            if (company != null)
                Pick<CompanyViewModel>(c => c.Name == company);
            await Shows<CompanyDetailPage>();
            Press(button);
            await Shows<CompanyBookPage>();
        }

        /// <summary>The label texts of a dashboard tile, in its cell as the list makes it.</summary>
        static List<Label> TileLabels(string tile) => On(() =>
        {
            var list = ShownList();
            // The tile's position in ItemsSource selects its cell in TemplatedItems; this relies
            // on the cells following the source's order.
            var index = list.ItemsSource.Cast<DashboardCategoryViewModelBase>().ToList().FindIndex(c => c.CategoryName == tile);
            return Descendants(list.TemplatedItems[index]).OfType<Label>().ToList();
        });

        /// <summary>Taps the Contact link of the tile's first booked company.</summary>
        static void ContactOnDashboard(string tile)
        {
            // The first label reading "Contact" in the tile is the link for its first booked
            // company.
            var contact = TileLabels(tile).First(l => l.Text == "Contact");
            On(() => contact.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(contact));
        }

        [Fact]
        public async Task DisconnectionsShowTheGroupsThenTheBookedSupplier()
        {
            await ToDashboardAsync();
            OpenTile("DISCONNECTIONS");
            await Shows<CompanyGroupsPage>();
            // Before anything is booked, the six groups come in alphabetical order and each asks
            // the user to select a supplier.
            Assert.Equal(new[] { "GAS", "INTERNET", "PAY TV", "PHONE", "POWER", "WATER" }, Rows<CompanyGroupItem>().Select(g => g.Title));
            Assert.All(Rows<CompanyGroupItem>(), g => Assert.Equal("SELECT YOUR SUPPLIER", g.Comment));
            // A search swaps the group rows for company rows, and "gas" matches only Southern Gas
            // Co; clearing the search brings the groups back.
            Search("gas");
            Assert.Equal(new[] { "Southern Gas Co" }, Rows<CompanyViewModel>().Select(c => c.Name));
            Search("");

            Pick<CompanyGroupItem>(g => g.Title == "POWER");
            await Shows<CompanyListPage>();
            await Row<CompanyViewModel>(c => c.Name == "VicPower Energy", "VicPower Energy listed");
            await BookPageAsync("VicPower Energy", "Add");
            // Only the date is set. Cost posts as 0 and notes as empty, so Booked reads "VicPower
            // Energy 0 " with a trailing space.
            Fill(new DateTime(2027, 1, 2));
            Press("Confirm");
            await Shows<CompanyListPage>();
            // The list writes the date as "02 January 2027".
            await Row<CompanyViewModel>(c => c.SelectedComment == "DISCONNECTION" && c.SelectedDate == "02 January 2027", "the DISCONNECTION badge");
            Press("BackArrowGray.png");
            await Shows<CompanyGroupsPage>();
            // The group takes the supplier's name, turns COMPLETED and carries the date in its
            // comment.
            await Row<CompanyGroupItem>(g => (g.Title, g.SelectedCompanyName, g.Comment, g.SelectedComment) == ("POWER", "VicPower Energy", "COMPLETED", "Disconnection date: 02 January 2027"), "POWER COMPLETED with the date");
            await Until(() => Booked() == "VicPower Energy 0 ", "the booking posted to SaveUserServices");

            Press("FilterGrey.png");
            // After FilterGrey.png, only the booked company remains in the list.
            Assert.Equal(new[] { "VicPower Energy" }, Rows<CompanyViewModel>().Select(c => c.Name));
        }

        [Fact]
        public async Task DisconnectionSearchThatMatchesNothingShowsAnEmptyList()
        {
            await ToDashboardAsync();
            OpenTile("DISCONNECTIONS");
            await Shows<CompanyGroupsPage>();
            Search("zzz");
            Assert.Empty(Rows<CompanyViewModel>());
            // A search with no match still leaves exactly one list visible, so Rows finds it and
            // returns no rows.
            Assert.Equal(1, On(() => Descendants(Current).OfType<ListView>().Count(l => l.IsVisible)));
            Search("");
            Assert.Equal(6, Rows<CompanyGroupItem>().Count);
        }

        [Fact]
        public async Task ChangeOfAddressByHandCountsTheContactedCompanies()
        {
            await ToDashboardAsync();
            // The lead-in page is shown on each of three visits: the first two leave by the back
            // arrow, the third by Continue.
            for (var visit = 1; visit <= 3; visit++)
            {
                OpenTile("CHANGE ADDRESS");
                await Shows<ChangeOfAddressLeadinPage>();
                Press(visit < 3 ? "BackArrow.png" : "Continue");
                // The two buttons lead to different pages, so the wait only checks that the
                // lead-in is no longer current.
                await Until(() => !(Current is ChangeOfAddressLeadinPage), "the lead-in left");
            }
            await Shows<CompanyGroupsPage>();
            // After Continue, the lead-in must not stay in the navigation stack beneath the
            // groups.
            await Until(() => !Application.Current.MainPage.Navigation.NavigationStack.OfType<ChangeOfAddressLeadinPage>().Any(), "the lead-in page left out of the stack");
            Assert.Equal(new[] { "COMMUNICATIONS", "FINANCIAL", "GOVERNMENT", "HEALTH", "INSURANCE", "MAIL", "MEMBERSHIPS" }, Rows<CompanyGroupItem>().Select(g => g.Title));
            // MAIL shows a fixed redirection note instead of a supplier.
            Assert.Equal("Sign up to a redirection service by Australia Post", Rows<CompanyGroupItem>().Single(g => g.Title == "MAIL").SelectedComment);

            Pick<CompanyGroupItem>(g => g.Title == "FINANCIAL");
            await Shows<CompanyListPage>();
            await Row<CompanyViewModel>(c => c.Name == "Southern Cross Bank", "the bank listed");
            // The FINANCIAL list offers a "Super" tab among its texts.
            Assert.Contains("Super", Texts());
            await BookPageAsync("Southern Cross Bank", "Add");
            // Confirm without filling anything records the bank as CONTACTED, not BOOKED.
            Press("Confirm");
            await Shows<CompanyListPage>();
            await Row<CompanyViewModel>(c => c.SelectedComment == "CONTACTED", "the CONTACTED badge");
            Press("BackArrowGray.png");
            await Shows<CompanyGroupsPage>();
            // The count text is matched exactly, "COMPANIES" included, even for one company.
            await Row<CompanyGroupItem>(g => g.Title == "FINANCIAL" && g.Comment == "1 COMPANIES CONTACTED", "1 COMPANIES CONTACTED");

            // The fourth visit goes straight to the groups.
            Press("BackArrowGray.png");
            await Shows<Dashboard>();
            OpenTile("CHANGE ADDRESS");
            await Shows<CompanyGroupsPage>();
        }

        [Fact]
        public async Task ContactingACompanyOpensDialerMailAndSiteThenOffersTheBooking()
        {
            await ToDashboardAsync();
            await MovingListAsync();
            Pick<CompanyViewModel>(c => c.Name == "Swift Removals");
            await Shows<CompanyDetailPage>();
            // The detail page lists three contact methods: the phone number first, then website
            // and email.
            Assert.Equal(new[] { "1300555101", "Visit company website", "Email company" }, Rows<ContactMethodViewModel>().Select(m => m.ContactDetail));

            Pick<ContactMethodViewModel>(m => m.ContactMethod == ContactMethod.Email);
            Pick<ContactMethodViewModel>(m => m.ContactMethod == ContactMethod.Website);
            Pick<ContactMethodViewModel>(m => m.ContactMethod == ContactMethod.Work);
            // The opened URIs keep the order of picking: mailto, then http, then tel.
            Assert.Equal(new[] { "mailto:quotes@swiftremovals.example", "http://www.swiftremovals.example", "tel:1300555101" }, PhonePlatform.OpenedUris);
            // No question comes while the app is left; it is asked only when the page appears
            // again.
            Assert.DoesNotContain(PhonePlatform.Alerts, a => a.Title == "Company Contacted");

            PhonePlatform.QueueAnswer("Yes, I did");
            Assert.Equal("Company Contacted | You called Swift Removals, did you hire them?", await AlertAfter(LeaveAndComeBack));
            await Shows<CompanyBookPage>();
            Assert.Contains("Swift Removals", Texts());
        }

        [Fact]
        public async Task BookingShowsOnListDetailDashboardAndCalendarThenSaveUpdatesAndRemoveCancels()
        {
            // Calendar events on: they go to "Work".
            await ToCalendarPageAsync();
            PhonePlatform.QueueAnswer("Work");
            Press("Yes Please");
            await Shows<WelcomePage>();
            Press("Skip");
            await Shows<EnterNewPinPage>();
            // The PIN is saved directly rather than typed, and the restart then lands on the
            // dashboard.
            AppManager.SavePIN("1234");
            await RestartToDashboardAsync();
            // Each event of Swift Removals is flattened to "calendar id, name, dd/MM/yyyy start,
            // description". For example, "2 Swift Removals - removalist 03/01/2027 Two movers
            // $450" has a double space between notes and cost in the description.
            Func<IEnumerable<string>> events = () => CrossCalendars.Current.Events.Where(e => e.Event.Name.StartsWith("Swift")).Select(e => $"{e.CalendarID} {e.Event.Name} {e.Event.Start:dd/MM/yyyy} {e.Event.Description}");

            await MovingListAsync();
            await BookPageAsync("Swift Removals", "Enter Service Details");
            // The cost is typed as "450" and shown as "$450".
            Fill(new DateTime(2027, 1, 3), "Two movers", "450");
            Press("Confirm");
            await Shows<CompanyListPage>();
            await Row<CompanyViewModel>(c => (c.Name, c.SelectedComment, c.SelectedDate, c.SelectedCost) == ("Swift Removals", "BOOKED", "03 January 2027", "$450"), "BOOKED, date and cost");
            await Until(() => events().SequenceEqual(new[] { "2 Swift Removals - removalist 03/01/2027 Two movers  $450" }), "the calendar event");
            await Until(() => Booked() == "Swift Removals 450 Two movers", "the booking posted");

            Press("BackArrowGray.png");
            await Shows<MovingPage>();
            Press("BackArrow.png");
            await Shows<Dashboard>();
            // The tile's labels must include the count, company, type and the date in short form,
            // "03 Jan 2027".
            Assert.Subset(TileLabels("MOVING").Select(l => l.Text).ToHashSet(), new HashSet<string> { "1 SUPPLIER BOOKED", "Swift Removals", "Removalist", "03 Jan 2027" });
            ContactOnDashboard("MOVING");
            // ContactOnDashboard opens the detail page, so BookPageAsync is given null.
            await BookPageAsync(null, "Edit or Remove Service");
            Assert.Contains("Two movers", On(() => Descendants(Current).OfType<Editor>().Select(e => e.Text).ToList()));
            // The date and notes stay the same and only the cost changes to 500. Save here returns
            // to the dashboard, not to a list.
            Fill(new DateTime(2027, 1, 3), "Two movers", "500");
            Press("Save");
            await Shows<Dashboard>();
            await Until(() => events().SequenceEqual(new[] { "2 Swift Removals - removalist 03/01/2027 Two movers  $500" }), "the calendar event updated");
            await Until(() => Booked() == "Swift Removals 500 Two movers", "the update posted");

            ContactOnDashboard("MOVING");
            await Shows<CompanyDetailPage>();
            // The detail line matches with its exact spacing: "BOOKED · date", five spaces, then
            // the cost.
            Assert.Contains("BOOKED · 03 January 2027     $500", Texts());
            await BookPageAsync(null, "Edit or Remove Service");
            Press("Remove");
            await Shows<Dashboard>();
            // Remove clears the booking in three places: the tile's count label, the calendar
            // event, and the posted bookings, which become an empty string.
            await Until(() => !TileLabels("MOVING").Any(l => l.Text == "1 SUPPLIER BOOKED"), "the tile without the booking");
            await Until(() => !events().Any(), "the calendar event removed");
            await Until(() => Booked() == "", "the removal posted");
        }

        [Fact]
        public async Task OwnCompanyIsAddedBookedOnItsTabKeptAcrossARestartThenEditedAndDeleted()
        {
            await ToDashboardAsync();
            var list = await MovingListAsync();
            Press("AddIcon.png");
            await Shows<CompanyAddPage>();
            On(() =>
            {
                // The third entry in the type picker is chosen; afterwards the list's selected
                // type is checked as Vehicle.
                Descendants(Current).OfType<Picker>().First().SelectedIndex = 2;
                var entries = Descendants(Current).OfType<Entry>().ToList();
                (entries[0].Text, entries[1].Text, entries[2].Text) = ("Uncle Bob's Ute", "0400111222", "www.bobsute.example");
            });
            // The booking's date, notes and cost are filled on the same add page as the company
            // itself.
            Fill(new DateTime(2027, 1, 2), "Ute for the couch", "80");
            Press("Add");
            await Shows<CompanyListPage>();
            // A company the user adds gets ServiceProvider.ID -1, and Add books it at once.
            await Row<CompanyViewModel>(c => (c.Name, c.ServiceProvider.ID, c.SelectedComment, c.SelectedCost) == ("Uncle Bob's Ute", -1, "BOOKED", "$80"), "the new company booked");
            Assert.Equal(CompanyType.Vehicle, On(() => list.SelectedCompanyType));
            // The new company joins the vehicle list beside Metro Van Hire rather than replacing
            // it.
            Assert.Contains("Metro Van Hire", Rows<CompanyViewModel>().Select(c => c.Name));
            await Until(() => OwnCompanies() == "-1 Uncle Bob's Ute", "the company posted to SaveUserServiceProviders");

            // After the restart, the company and its booking must come back under "Hire a
            // vehicle".
            await RestartToDashboardAsync();
            await MovingListAsync("Hire a vehicle");
            await Row<CompanyViewModel>(c => c.Name == "Uncle Bob's Ute" && c.SelectedComment == "BOOKED", "the company kept");
            await BookPageAsync("Uncle Bob's Ute", "Edit or Remove Service");
            // The first Entry on the booking page of an own company is its name; the rename
            // reaches the list and the server.
            On(() => Descendants(Current).OfType<Entry>().First().Text = "Bob's Ute Hire");
            Press("Save");
            await Shows<CompanyListPage>();
            await Row<CompanyViewModel>(c => c.Name == "Bob's Ute Hire" && c.SelectedComment == "BOOKED", "the new name");
            await Until(() => OwnCompanies() == "-1 Bob's Ute Hire", "the new name posted");

            await BookPageAsync("Bob's Ute Hire", "Edit or Remove Service");
            PhonePlatform.QueueAnswer("Yes");
            // Remove on an own company asks to delete it, and "Yes" was queued. The message breaks
            // lines around the quoted name.
            Assert.Equal("Delete Company ? | Would you like to delete\n'Bob's Ute Hire'\nfrom your company list ?", await AlertAfter(() => Press("Remove")));
            await Shows<CompanyListPage>();
            // Deleting leaves only Metro Van Hire, and the posted own companies become an empty
            // string.
            await Until(() => Rows<CompanyViewModel>().Select(c => c.Name).SequenceEqual(new[] { "Metro Van Hire" }), "the company deleted");
            await Until(() => OwnCompanies() == "", "the deletion posted");
        }
    }
}
