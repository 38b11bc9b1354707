/*
 * Drives the running app from its dashboard and checks the tiles, the progress ring, the What's
 * New card and the bottom bar for seeded tenants. Each test starts with ToDashboardAsync and reads
 * state from the dashboard view model or the rendered texts. It then taps a tile or bar item and
 * waits for the expected page before asserting. Ticking a tile is checked across
 * RestartToDashboardAsync, so completion has to be stored and not held only in the view model.
 * Expected dates and day counts are built from DateTime.Today.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Platform;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace GaldeVia.Tests
{
    /// <summary>
    /// The dashboard, ticking a section, the moving and prepare companies, key return and bond refund.
    /// </summary>
    public class DashboardTests : AppTest
    {
        /// <summary>Noah (seed data): moved out 5 days ago, keys returned, inspection done, refund confirmed.</summary>
        const string MovedOut = "0445678901";

        /// <summary>
        /// This is evaluated on every access rather than cached. After RestartToDashboardAsync it
        /// is read again, so it does not keep the view model of the page shown before the restart.
        /// </summary>
        static DashboardViewModel Board => ViewModel<DashboardViewModel>();

        /// <summary>
        /// Single throws when no tile, or more than one tile, carries the name, so a renamed or
        /// duplicated section fails the test here.
        /// </summary>
        static DashboardCategoryViewModelBase Tile(string name) => Board.CategoryList.Single(c => c.CategoryName == name);

        /// <summary>Taps a tile, as a row selection in the dashboard's list.</summary>
        static void Open(string tile) => Select("CategoryList", Tile(tile));

        /// <summary>
        /// True only while the What's New frame is visible. The tests poll it with Until because
        /// the card can appear after the dashboard has loaded.
        /// </summary>
        static bool CardShown => On(() => Current.FindByName<Frame>("whatsNew").IsVisible);

        /// <summary>
        /// Takes one snapshot of the page's texts and requires each given text to be a whole
        /// element of it, not a substring of one.
        /// </summary>
        static void Shown(params string[] texts)
        {
            var shown = Texts();
            Assert.All(texts, text => Assert.Contains(text, shown));
        }

        [Fact]
        public async Task DashboardShowsTilesRingMoveOutAndWhatsNewAndItsBarOpensPages()
        {
            await ToDashboardAsync();
            // The tiles come in this fixed order, each name joined to its days-left text by one
            // space. For example, the bond refund tile reads 23 days left, which matches the bond
            // page's date of today plus 23.
            Assert.Equal(new[] { "MOVING 7 days left", "PREPARE PROPERTY 7 days left", "CHANGE ADDRESS 16 days left", "DISCONNECTIONS 14 days left", "KEY RETURN 21 days left", "BOND REFUND 23 days left" },
                Board.CategoryList.Select(c => c.CategoryName + " " + c.DaysLeftText));
            Assert.Equal("Before the vacate inspection is conducted by your agent", Tile("BOND REFUND").OrganiseText);
            // 0% because no section is ticked yet. The move-out line is split over several labels,
            // so each piece is checked on its own.
            Shown("0%", "You move out of", "4/27 Church Street", "in 21 Days");
            // Polls both the view model count and the rendered badge, since the count arrives from
            // the server after the page is shown.
            await Until(() => Board.UnreadMessageCount == 2 && Texts().Contains("2"), "the unread badge from GetMessages");

            await Until(() => CardShown, "the What's New card");
            Click("tellMeMoreButton");
            // Pressing the button has to do two things: open the video link and hide the card.
            await Until(() => !CardShown && PhonePlatform.OpenedUris.Contains("https://youtu.be/j_4DYkBKgQU"), "the video opened and the card gone");
            // The current version is stored in the saved user as the last What's New version
            // actioned, and that keeps the card hidden afterwards.
            Assert.Equal(AppManager.GetInstance().VersionName, User.Deserialize(Settings.GetString(SettingsKey.LoggedInUser, "")).LastWhatsNewVersionActioned);

            // Each bar item opens its page, and Dashboard brings the dashboard back. The card must
            // not return on any of these trips.
            foreach (var (item, page) in new[] { ("Messages", typeof(Views.MessagesPage)), ("Contacts", typeof(Views.ContactsPage)), ("Settings", typeof(Views.SettingsPage)) })
            {
                Press(item);
                await Until(() => Current?.GetType() == page, page.Name);
                Press("Dashboard");
                await Shows<Views.Dashboard>();
            }
            Assert.False(CardShown);
            // No exception may have escaped the app's main-thread work during the test.
            Assert.Empty(PhonePlatform.Errors);
        }

        [Fact]
        public async Task TickMarksSectionCompletedAcrossRestartAndUntickUndoesIt()
        {
            await ToDashboardAsync();
            // The card is dismissed first so that it does not cover the tiles.
            await Until(() => CardShown, "the What's New card");
            Click("dismissButton");
            await Until(() => !CardShown, "the card gone");

            // Runs the tile's command directly instead of tapping the tile.
            Command(Tile("MOVING").CompleteCommand);
            Assert.Equal("Completed", Tile("MOVING").DaysLeftText);
            // One of six sections is done: 1/6 is 16.67%, which shows as 17.
            Assert.Equal(17, Board.PercentageCompleteInt);

            // After a restart, the tick and the percentage have to come back from storage.
            await RestartToDashboardAsync();
            Assert.True(Tile("MOVING").Completed);
            Assert.Contains("17%", Texts());
            // Gives the card time to appear if it would. Since it was dismissed earlier, it must
            // stay hidden after the restart.
            await Task.Delay(1500);
            Assert.False(CardShown);

            // The same command toggles. A second run clears Completed, restores the days-left text
            // and drops back to 0%.
            Command(Tile("MOVING").CompleteCommand);
            Assert.Equal("7 days left", Tile("MOVING").DaysLeftText);
            Assert.Equal(0, Board.PercentageCompleteInt);
        }

        [Fact]
        public async Task MovingTileShowsRecommendedPageThreeTimesThenCompaniesByType()
        {
            await ToDashboardAsync();
            // Visits 1 to 3 pass through the recommended-company page, while visit 4 goes straight
            // to the moving page. Every visit but the last then returns to the dashboard.
            for (var visit = 1; visit <= 4; visit++)
            {
                Open("MOVING");
                if (visit <= 3)
                {
                    await Shows<Views.RecommendedCompanyPage>();
                    Press("Ok got it");
                }
                await Shows<Views.MovingPage>();
                // The recommended page has to leave the navigation stack. Otherwise the back arrow
                // would return to it and not to the dashboard.
                await Until(() => !Current.Navigation.NavigationStack.OfType<Views.RecommendedCompanyPage>().Any(), "the recommended page out of the stack");
                if (visit < 4)
                {
                    Press("BackArrow.png");
                    await Shows<Views.Dashboard>();
                }
            }

            // Setting SelectedItem to the first item stands in for a row tap and opens the
            // removalist company list.
            On(() => ViewModel<MovingPageViewModel>().SelectedItem = ViewModel<MovingPageViewModel>().Items[0]);
            await Shows<Views.CompanyListPage>();
            await Until(() => ViewModel<CompanyListPageViewModel>().Companies?.Count > 0, "the removalists");
            // The first five texts are the page heading followed by the tab labels in order.
            Assert.Equal(new[] { "Moving", "Removalist", "Boxes", "Vehicle", "Trailer" }, Texts().Take(5));
            // Each company is shown as name, recommended flag and selected cost. Here the
            // recommended company comes first.
            Assert.Equal(new[] { "Bayside Movers True $125p/hr", "Swift Removals False $110p/hr" },
                ViewModel<CompanyListPageViewModel>().Companies.Select(c => $"{c.Name} {c.Recommended} {c.SelectedCost}"));

            Press("Boxes");
            // Switching tab reloads Companies with the single company of the Boxes type.
            await Until(() => ViewModel<CompanyListPageViewModel>().Companies.Single().Name == "BoxCo Packing Supplies", "the Boxes tab");
            // The company list's back arrow is a different image from the moving page's.
            Press("BackArrowGray.png");
            await Shows<Views.MovingPage>();
            Press("BackArrow.png");
            await Shows<Views.Dashboard>();
        }

        [Fact]
        public async Task PrepareTileOpensCleanerTradeOtherListsAndChecklist()
        {
            await ToDashboardAsync();
            Open("PREPARE PROPERTY");
            await Shows<Views.RecommendedCompanyPage>();
            Press("Ok got it");
            await Shows<Views.PreparePage>();
            var prepare = ViewModel<PreparePageViewModel>();
            var items = prepare.Items;
            Assert.Equal(new[] { "Find a cleaner", "Find a trade", "Find other providers", "Cleaning checklist" }, items.Select(i => i.Description));

            // Each row gives the item index, the expected heading and tab labels, and the first
            // company's name. Labels that contain a newline are matched with the line break
            // included.
            foreach (var (item, tabs, first) in new[]
            {
                (0, new[] { "Prepare - Cleaning", "General", "Carpet", "Window", "Tile", "Oven" }, "Bayside Bond Cleans"),
                (1, new[] { "Prepare - Trade", "Plasterer", "Painter", "Electrician", "Plumber", "Glazier" }, "Smooth Wall Plastering"),
                (2, new[] { "Prepare - Other", "Gardening", "Handyman", "Pest\nControl", "Rubbish", "Gas\nBottle", "Pool\nService" }, "Green Thumb Gardens"),
            })
            {
                // Items was read once before the loop, so indices 0 to 3 always refer to the four
                // entries checked above.
                On(() => prepare.SelectedItem = items[item]);
                await Shows<Views.CompanyListPage>();
                await Until(() => ViewModel<CompanyListPageViewModel>().Companies?.Count > 0, "the companies");
                Assert.Equal(tabs, Texts().Take(tabs.Length));
                Assert.Equal(first, ViewModel<CompanyListPageViewModel>().Companies[0].Name);
                Press("BackArrowGray.png");
                await Shows<Views.PreparePage>();
            }

            // The fourth item opens the checklist help page instead of a company list.
            On(() => prepare.SelectedItem = items[3]);
            await Shows<Views.CleaningListHelpPage>();
        }

        [Fact]
        public async Task KeyReturnTileShowsDateAndOffice()
        {
            await ToDashboardAsync();
            // OrganiseText is read from the tile before the tile is opened.
            Assert.Equal("Before you return the keys to your agent", Tile("KEY RETURN").OrganiseText);
            Open("KEY RETURN");
            await Shows<Views.KeyReturnPage>();
            // The key return date is today plus 21, matching the tile's 21 days left, and is
            // printed with the full month name.
            Shown("Hand back your keys on", DateTime.Today.AddDays(21).ToString("dd MMMM yyyy"), "12 Bay Street, Brighton VIC 3186");
        }

        [Fact]
        public async Task BondRefundTileShowsInspectionDateBondAndRefundToBeDetermined()
        {
            await ToDashboardAsync();
            Open("BOND REFUND");
            await Shows<Views.BondRefundPage>();
            // This date uses the abbreviated month and is today plus 23, as on the tile. The
            // refund amount is not known yet.
            Shown(DateTime.Today.AddDays(23).ToString("dd MMM yyyy"), "Contact your agent", "$2400", "Still to be determined");
        }

        [Fact]
        public async Task InspectionDateNotSharedShowsAgentsMessage()
        {
            // Signs in as a tenant whose inspection date has not been shared.
            await ToDashboardAsync(James);
            // With no inspection date, the tile's days-left text is empty and its organise text
            // becomes the confirmation message. Both values are compared in one tuple.
            Assert.Equal(("", "Your bond refund amount is still to be confirmed by your agent"), (Tile("BOND REFUND").DaysLeftText, Tile("BOND REFUND").OrganiseText));
            Open("BOND REFUND");
            await Shows<Views.BondRefundPage>();
            // The bond page shows the agent's message in place of a date.
            Shown("Your final inspection will be booked once your keys are back with us. We will message you the date.", "$3200", "Still to be determined");
        }

        [Fact]
        public async Task AfterMoveOutKeysReturnedCompleteTheTileAndRefundIsConfirmed()
        {
            // Signs in as the seeded tenant who has already moved out.
            await ToDashboardAsync(MovedOut);
            // A past move-out is worded with "moved out" and "Days ago". The ring stands at 17%
            // because one of the six tiles is completed.
            Shown("You moved out of", "9 Ormond Esplanade", "5 Days ago", "17%");
            // Sections past their dates read as overdue. The key return tile reads Completed and
            // the bond refund tile Confirmed, with no day count.
            Assert.Equal(new[] { "19 days overdue", "19 days overdue", "10 days overdue", "12 days overdue", "Completed", "Confirmed" }, Board.CategoryList.Select(c => c.DaysLeftText));
            Assert.True(Tile("KEY RETURN").Completed);
            Assert.Equal("Your bond refund amount has been confirmed by your agent", Tile("BOND REFUND").OrganiseText);

            Open("BOND REFUND");
            await Shows<Views.BondRefundPage>();
            // The inspection was three days ago, and both the bond amount and the confirmed refund
            // amount are shown.
            Shown(DateTime.Today.AddDays(-3).ToString("dd MMM yyyy"), "$2000", "$1850");
        }
    }
}
