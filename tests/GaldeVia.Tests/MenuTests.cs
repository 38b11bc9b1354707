/*
 * Exercises the menu pages reached from the dashboard: the cleaning checklist, cleaning videos,
 * agent messages, contacts and settings. Tests move between pages by running view-model commands
 * or tapping, and wait with Shows and Until. They then check what is saved on the phone, what the
 * backend has received and which URIs the phone was asked to open. FailOnly puts a local HTTP
 * front in place that forwards everything to the test backend except one endpoint, so a test can
 * see the app's fallback when a single service fails. Dispose runs after every test and fails it
 * if an exception escaped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using GaldeVia.Data;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Platform;
using GaldeVia.ViewModels;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xunit;

namespace GaldeVia.Tests
{
    /// <summary>Cleaning checklist, cleaning videos, messages, contacts and the settings menu.</summary>
    public class MenuTests : AppTest, IDisposable
    {
        /// <summary>No exception escaped the app's main-thread work (a crash on the phone).</summary>
        public void Dispose() => Assert.Empty(PhonePlatform.Errors);

        /// <summary>
        /// Points the app at a front of the backend that answers 500 to the one endpoint, as a server
        /// does when one of its services fails, and passes every other request on.
        /// </summary>
        static void FailOnly(string endpoint)
        {
            // Binding port 0 lets the system pick a free port. This listener is stopped straight
            // away because it is used only to learn that port number for the HttpListener.
            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            // HttpListener prefixes have to end with a slash.
            var front = $"http://127.0.0.1:{((IPEndPoint)portFinder.LocalEndpoint).Port}/";
            portFinder.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(front);
            listener.Start();
            var http = new HttpClient();
            // The loop runs for the rest of the process and serves one request at a time. Nothing
            // stops the loop or the listener.
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    // Backend.Url loses its trailing slash because RawUrl starts with one, so the
                    // path and query reach the backend unchanged.
                    var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), Backend.Url.TrimEnd('/') + context.Request.RawUrl);
                    if (context.Request.HasEntityBody)
                        request.Content = new StringContent(new StreamReader(context.Request.InputStream).ReadToEnd(), null, "application/json");
                    // The Token header is copied so the backend still sees the signed-in user.
                    request.Headers.TryAddWithoutValidation("Token", context.Request.Headers["Token"]);
                    // Any request whose path or query contains the endpoint text gets a 500 and
                    // never reaches the backend. All other requests return the backend's own
                    // status and body.
                    var response = context.Request.RawUrl.Contains(endpoint) ? new HttpResponseMessage(HttpStatusCode.InternalServerError) : await http.SendAsync(request);
                    context.Response.StatusCode = (int)response.StatusCode;
                    await response.Content.CopyToAsync(context.Response.OutputStream);
                    context.Response.Close();
                }
            });
            // Set only once the listener is running, so no request is sent to the front before it
            // can answer.
            Environment.SetEnvironmentVariable("GALDEVIA_SERVER", front);
        }

        /// <summary>
        /// Looks tiles up by section rather than by their displayed name.
        /// </summary>
        static DashboardCategoryViewModelBase Tile(ProgramSection section) => ViewModel<DashboardViewModel>().CategoryList.First(c => c.ProgramSection == section);

        /// <summary>The Prepare tile's checklist icon, the help page's button, then the categories once they are counted.</summary>
        static async Task<CleaningListGroupPageViewModel> ToChecklistAsync()
        {
            // The checklist icon opens the help page first, and the help page's button leads on to
            // the categories.
            Command(Tile(ProgramSection.Prepare).ShowChecklistPageCommand);
            await Shows<Views.CleaningListHelpPage>();
            Press("Lets get started");
            await Shows<Views.CleaningListGroupPage>();
            var groups = ViewModel<CleaningListGroupPageViewModel>();
            // Categories load after the page appears, so the list stays null until they are
            // counted.
            await Until(() => groups.CleaningListGroups != null, "the categories");
            return groups;
        }

        /// <summary>
        /// First throws if the category is missing from the loaded groups.
        /// </summary>
        static CleaningListGroup Category(CleaningListGroupPageViewModel groups, CleaningCategory category) => groups.CleaningListGroups.First(g => g.Category == category);

        [Fact]
        public async Task ChecklistTicksCycleAreCountedSavedPostedAndKeptAfterRestart()
        {
            await ToDashboardAsync();
            var groups = await ToChecklistAsync();
            var kitchen = Category(groups, CleaningCategory.Kitchen);
            // The kitchen holds four tasks in the seeded checklist.
            Assert.Equal(("0/4 Tasks", "NOT COMPLETED"), (kitchen.TasksComplete, kitchen.CompletedComment));
            Assert.Contains("0%", Texts());
            // Only the dashboard and the category page remain in the stack, so the help page was
            // replaced rather than stacked.
            Assert.Equal(new[] { "Dashboard", "CleaningListGroupPage" }, On(() => Current.Navigation.NavigationStack.Select(p => p.GetType().Name).ToArray()));

            Tap(kitchen);
            await Shows<Views.CleaningListPage>();
            var list = ViewModel<CleaningListPageViewModel>();
            Assert.Equal("0/4 Tasks Completed", list.TasksComplete);
            // Each run of CompleteCommand moves an item one step along the cycle No, Yes, NA and
            // back to No.
            Command(list.CleaningListItems[0].CompleteCommand);
            await Until(() => list.TasksComplete == "1/4 Tasks Completed", "one ticked");
            Command(list.CleaningListItems[1].CompleteCommand);
            await Until(() => list.TasksComplete == "2/4 Tasks Completed", "two ticked");
            Command(list.CleaningListItems[1].CompleteCommand);
            // With the second item now NA, it drops out of the denominator: one of three
            // applicable tasks, not one of four.
            await Until(() => list.TasksComplete == "1/3 Tasks Completed", "the second not applicable");
            // The NA item shows its NA marker and not its tick, while the first item still shows
            // its tick.
            Assert.Equal((1, 0, 1), (list.CleaningListItems[1].NAOpacity, list.CleaningListItems[1].TickedOpacity, list.CleaningListItems[0].TickedOpacity));

            // Saved on the phone and posted to SaveUserChecklist.
            var saved = JsonConvert.DeserializeObject<CleaningCategoryData[]>(Settings.GetString(SettingsKey.CleaningCategories, "")).First(c => c.Category == CleaningCategory.Kitchen);
            // The stored states by position are: first ticked, second not applicable, last two
            // untouched.
            Assert.Equal(new[] { Tristate.Yes, Tristate.NA, Tristate.No, Tristate.No }, saved.CleaningItems.Select(i => i.Complete));
            // Polls the backend's stored checklist under 5001 until the kitchen's second item
            // carries NA as a number. The null check covers the time before any checklist has been
            // posted.
            await Until(() => Backend.State(5001)["Checklist"]?.AsArray().First(c => (int)c["Category"] == (int)CleaningCategory.Kitchen)["CleaningItems"][1]["Complete"].GetValue<int>() == (int)Tristate.NA, "the checklist posted");

            // Back returns to the category page, which has to update its counts from the changes
            // made on the list page.
            Command(list.NavigateCommand, "Back");
            await Shows<Views.CleaningListGroupPage>();
            await Until(() => Category(groups, CleaningCategory.Kitchen).TasksComplete == "1/3 Tasks", "the counts follow");
            // One of three applicable kitchen tasks is 33.3%, shown as 33%.
            Assert.Equal("33%", Category(groups, CleaningCategory.Kitchen).PercentageCompleteLabel);
            Assert.Contains("6%", Texts());     // 1 of the 16 applicable tasks
            // The ring holds the same share as the 6% label, compared to three decimal places.
            Assert.Equal(0.06, On(() => Descendants(Current).OfType<ProgressRingControl.Forms.Plugin.ProgressRing>().Single().Progress), 3);
            // Accepts any whole number with "second" or "seconds", since the exact age depends on
            // timing.
            Assert.Matches(@"^Last updated \d+ seconds? ago$", groups.LastUpdated);

            // After a restart the checklist comes from the phone, here through PreparePage.
            await RestartToDashboardAsync();
            // After the restart, the checklist is reached through the Prepare tile, the
            // recommended-company page and the prepare page's item, not through the tile's
            // checklist icon.
            Tap(Tile(ProgramSection.Prepare));
            await Shows<Views.RecommendedCompanyPage>();
            Press("Ok got it");
            await Shows<Views.PreparePage>();
            var prepare = ViewModel<PreparePageViewModel>();
            Tap(prepare.Items.First(i => i.Description == "Cleaning checklist"));
            await Shows<Views.CleaningListHelpPage>();
            Press("Lets get started");
            await Shows<Views.CleaningListGroupPage>();
            groups = ViewModel<CleaningListGroupPageViewModel>();
            // The count has to match what was ticked before the restart: one of three.
            await Until(() => groups.CleaningListGroups != null && Category(groups, CleaningCategory.Kitchen).TasksComplete == "1/3 Tasks", "the saved ticks");
        }

        [Fact]
        public async Task CleaningVideosOfACategoryAndAllFromSettings()
        {
            await ToDashboardAsync();
            var groups = await ToChecklistAsync();
            // The entry category has no videos, so its video flag is off.
            Assert.False(Category(groups, CleaningCategory.Entry).CleaningVideosExist);
            // The command takes an empty string. The kitchen's videos open on their own page,
            // titled for the category.
            Command(Category(groups, CleaningCategory.Kitchen).OpenCleaningVideos, "");
            await Shows<Views.CleaningListVideosPage>();
            Assert.Contains("Kitchen Cleaning Videos", Texts());
            var videos = ViewModel<CleaningListVideosPageViewModel>().CleaningVideos;
            Assert.Equal(new[] { "How to clean the oven & stove", "How to clean the rangehood" }, videos.Select(v => v.Description));
            // The second video's HTML embeds its MP4 file as a source element.
            Assert.Contains("<source src='https://media.example/mmovideos/Rangehood.mp4' type='video/mp4' />", videos[1].HtmlContent);
            Command(videos[1].OpenVideoCommand, "");
            // Opening a video adds player query parameters to the same file address.
            Assert.Equal("https://media.example/mmovideos/Rangehood.mp4?rel=0&modestbranding=1&showInfo=0&autoplay=1", PhonePlatform.OpenedUris.Last());

            Command(ViewModel<BaseViewModel>().NavigateCommand, "Back");
            await Shows<Views.CleaningListGroupPage>();
            // From the category page, the Settings menu leads to the full video list.
            Command(ViewModel<BaseViewModel>().NavigateCommand, "Settings");
            await Shows<Views.SettingsPage>();
            Tap("Cleaning Videos");
            await Shows<Views.CleaningListVideosPage>();
            Assert.Contains("Cleaning Videos", Texts());
            // Settings lists all six videos, not only those of one category.
            Assert.Equal(6, ViewModel<CleaningListVideosPageViewModel>().CleaningVideos.Count);
        }

        [Fact]
        public async Task CleaningVideosAreTheFiveBuiltInOnesWhenTheServerFailsThem()
        {
            // Set before the app starts, so every GetCleaningVideos call in this run fails with a
            // 500.
            FailOnly("GetCleaningVideos");
            await ToDashboardAsync();
            Command(ViewModel<DashboardViewModel>().NavigateCommand, "Settings");
            await Shows<Views.SettingsPage>();
            Tap("Cleaning Videos");
            await Shows<Views.CleaningListVideosPage>();
            // When the server fails that request, the app falls back to five built-in videos in
            // this order.
            Assert.Equal(new[] { "How to clean the shower", "How to clean the oven & stove", "How to clean the rangehood", "How to clean the windows", "How to clean the window sills & skirting boards" },
                ViewModel<CleaningListVideosPageViewModel>().CleaningVideos.Select(v => v.Description));
        }

        [Fact]
        public async Task AgentMessagesAreListedReadAndTheirAttachmentOpened()
        {
            await ToDashboardAsync();
            var dashboard = ViewModel<DashboardViewModel>();
            // The badge counts two unread messages before the list is opened.
            await Until(() => dashboard.UnreadMessageCount == 2, "the unread badge");
            Command(dashboard.NavigateCommand, "Messages");
            await Shows<Views.MessagesPage>();
            var messages = ViewModel<MessagesPageViewModel>();
            // Messages load after the page appears, so the test waits until both are in.
            await Until(() => messages.Messages?.Count == 2, "the messages");
            Assert.Equal(new[] { "Key return", "Your vacate checklist" }, messages.Messages.Select(m => m.Title));
            // The second message is linked to the agent's contact.
            Assert.Equal("Sarah Mitchell", messages.Messages[1].Contact.FullName.Trim());

            Tap(messages.Messages[1]);
            await Shows<Views.MessageDetailPage>();
            var texts = Texts();
            Assert.Contains("Bayside Realty", texts);
            Assert.Contains("Your vacate checklist", texts);
            // Checks that the title label is visible, not just present in the page tree.
            Assert.True(On(() => Descendants(Current).OfType<Label>().Single(l => l.Text == "Your vacate checklist").IsVisible), "the title shown");
            var detail = ViewModel<MessageDetailPageViewModel>();
            Assert.Contains("Attached is our vacate checklist", detail.Contents);
            Tap(detail.Attachments[0]);
            // An attachment link is the backend's address joined to the file's relative path.
            await Until(() => PhonePlatform.OpenedUris.Contains(Backend.Url + "files/vacate-checklist.html"), "the attachment link opened");

            Command(detail.NavigateCommand, "Back");
            await Shows<Views.MessagesPage>();
            // Opening the detail marks that message read, leaving one unread.
            await Until(() => messages.UnreadMessageCount == 1 && messages.Messages.Count(m => m.Read) == 1, "one message read");
        }

        [Fact]
        public async Task ContactsShowTheAgentAndBookedCompaniesByPhoneMailSiteAndMap()
        {
            // Onboards and saves a PIN so that the restart below can end on the dashboard.
            await OnboardAsync();
            AppManager.SavePIN("1234");
            // A booking as CompanyBookPage's Confirm makes it, kept for the restart.
            On(() => ServiceHireManager.Load().BookCompany(AppManager.GetInstance().CompanyData.GetCompanies(CompanyType.Removalist).First(c => c.Name == "Bayside Movers"), ProgramSection.Moving, DateTime.Today.AddDays(20), 150, ""));
            // The restart makes the contacts page load the booking from storage.
            await RestartToDashboardAsync();
            Command(ViewModel<DashboardViewModel>().NavigateCommand, "Contacts");
            await Shows<Views.ContactsPage>();
            var contacts = ViewModel<ContactsPageViewModel>();
            // Each contact is shown as section, name and company name, falling back to the contact
            // type when there is no company name. The booked removalist has no company name, so
            // its type shows instead.
            Assert.Equal(new[] { "AGENT: Sarah Mitchell (Bayside Realty)", "MOVING: Bayside Movers (REMOVALIST)" },
                contacts.ContactGroups.SelectMany(g => g.Select(c => $"{g.ProgramSectionString}: {c.FullName.Trim()} ({c.CompanyName ?? c.ContactType})")));

            // The agent is the first entry of the first group.
            Tap(contacts.ContactGroups[0][0]);
            await Shows<Views.ContactDetailPage>();
            Assert.Contains("Bayside Realty", Texts());
            var agent = ViewModel<ContactViewModel>();
            // Every contact method is tapped in turn, and each one opens a single URI.
            foreach (var method in agent.ContactMethods.ToList())
                Tap(method);
            // The five URIs are two phone numbers, then mail, the web site, and a map query with
            // the office address URL-encoded.
            Assert.Equal(new[] { "tel:0411222333", "tel:0395550101", "mailto:sarah.mitchell@baysiderealty.example", "http://www.baysiderealty.example", "geo:0,0?q=12%20Bay%20Street,%20Brighton%20VIC%203186" },
                PhonePlatform.OpenedUris.TakeLast(5));

            Command(agent.NavigateCommand, "Back");
            await Shows<Views.ContactsPage>();
            // A booked company opens the company detail page instead of the contact page.
            Tap(contacts.ContactGroups[1][0]);
            await Shows<Views.CompanyDetailPage>();
            Assert.Contains("Bayside Movers", Texts());
        }

        [Fact]
        public async Task ContactSearchByNameOrCompanyAndOneThatMatchesNothing()
        {
            await ToDashboardAsync();
            Command(ViewModel<DashboardViewModel>().NavigateCommand, "Contacts");
            await Shows<Views.ContactsPage>();
            var contacts = ViewModel<ContactsPageViewModel>();
            var search = On(() => Descendants(Current).OfType<SearchBar>().First());
            // Each pair gives the search text and how many contacts must remain. An upper-case
            // company name and a lower-case surname both match, so matching ignores case, and an
            // empty text brings the whole list back.
            foreach (var (text, found) in new[] { ("zzz", 0), ("mitchell", 1), ("BAYSIDE REALTY", 1), ("", 1) })
            {
                On(() => search.Text = text);
                // The text is part of the compared tuple so that a failure names the search that
                // went wrong.
                Assert.Equal((text, found), (text, contacts.ContactGroups.Sum(g => g.Count)));
            }
        }

        [Fact]
        public async Task SettingsShowVersionOpenLegalLinksAndBringBackWhatsNew()
        {
            await ToDashboardAsync();
            var page = await Shows<Views.Dashboard>();
            // While the card is shown, the page's main layout is disabled, so nothing behind the
            // card can be tapped.
            await Until(() => On(() => Named<Frame>("whatsNew").IsVisible && !Named<StackLayout>("pageStackLayout").IsEnabled), "the What's New card");
            // Presses the button through IButtonController, as a real tap would.
            On(() => ((IButtonController)Named<Button>("dismissButton")).SendPressed());
            // The version as displayed is the first three parts of the assembly version.
            var version = typeof(App).Assembly.GetName().Version.ToString(3);
            // Dismissing stores this version in the saved user, and that is what stops the card
            // from reappearing.
            await Until(() => !On(() => Named<Frame>("whatsNew").IsVisible) && User.Deserialize(Settings.GetString(SettingsKey.LoggedInUser, "")).LastWhatsNewVersionActioned == version, "the card dismissed for this version");

            Command(ViewModel<DashboardViewModel>().NavigateCommand, "Settings");
            await Shows<Views.SettingsPage>();
            // The settings page shows the same three-part version.
            Assert.Contains(version, Texts());
            Tap("Terms Of Use");
            Tap("Privacy Policy");
            // Each legal item opens its page with type, logo and title parameters.
            Assert.Equal(new[] { "https://legal.example/Legal/Legal.aspx?type=userinterfaceterms&logo=true&title=true", "https://legal.example/Legal/Legal.aspx?type=privacy&logo=true&title=true" },
                PhonePlatform.OpenedUris.TakeLast(2));

            // What's New returns to the dashboard and shows the card again, even though it was
            // dismissed for this version.
            Tap("What's New");
            await Until(() => Current == page, "back on the dashboard");
            await Until(() => On(() => Named<Frame>("whatsNew").IsVisible), "the What's New card again");
        }
    }
}
