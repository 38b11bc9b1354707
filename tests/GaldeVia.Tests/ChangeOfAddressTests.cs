/*
 * These tests drive the app through change of address from the dashboard. The user picks a group,
 * a company and its "Leave it to us" contact method. Then come the identification page's numbers
 * and service tickboxes, the help page, the profile and the email preview. Afterwards they check
 * the mail the backend received and the CONTACTED badges and counts. A second test walks the same
 * screens to check each validation message, and a third edits the profile from Settings and checks
 * both the locally stored user and the server's copy. LeaveItToUsAsync must start on
 * CompanyGroupsPage and ends on ChangeOfAddressIdentificationPage. FillProfileAsync must start on
 * ProfilePage, goes through AddressSearchPage, and returns there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DurianCode.PlacesSearchBar;
using GaldeVia.Controls;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.ViewModels;
using GaldeVia.Views;
using Xamarin.Forms;
using Xunit;

namespace GaldeVia.Tests
{
    /// <summary>The change-of-address email and the profile.</summary>
    public class ChangeOfAddressTests : AppTest
    {
        /// <summary>
        /// Backend.Mail is queried with these addresses, so they must match the companies' and the
        /// user's emails. The names must match the rows the company lists show.
        /// </summary>
        const string Bank = "Southern Cross Bank", BankMail = "customer.care@southerncrossbank.example", OliviaMail = "olivia.nguyen@mail.example";
        const string Council = "Riverside City Council", CouncilMail = "rates@riverside.vic.example";

        [Fact]
        public async Task LeaveItToUsEmailsTheCompanyAndItsOtherServicesThenMarksThemContacted()
        {
            await ToDashboardAsync();
            await Tap<DashboardCategoryViewModelBase>(c => c.ProgramSection == ProgramSection.ChangeAddress);
            await Shows<ChangeOfAddressLeadinPage>();
            Press("Continue");
            // A null tab leaves the FINANCIAL list on the tab it opens with.
            await LeaveItToUsAsync("FINANCIAL", null, Bank);
            // The Customer Number label sits in the identification page's list header, next to the
            // single Entry that TypeNumber fills.
            Assert.Contains("Customer Number", Labels());
            // The bank's house insurance (same name and email) is offered with its own number.
            var insurance = ViewModel<ChangeOfAddressIdentificationPageViewModel>().ChangeOfAddressGroups.Single();
            Assert.Equal(("House Insurance", "Policy Number"), (insurance.CompanyType, insurance.MembershipNumberLabel));
            TypeNumber("12345678");
            // Ticking the insurance group makes its Policy Number required; the second test shows
            // Confirm failing while it is empty.
            Command(insurance.TickboxCommand, "");
            On(() => insurance.MembershipNumber = "HS-777");
            Press("Confirm");
            await Shows<ChangeOfAddressHelpPage>();
            Press("Continue");
            await Shows<ProfilePage>();
            await FillProfileAsync();
            Press("Continue");
            await Shows<ChangeOfAddressEmailPage>();
            string html = null;
            // The web view's source is read again and again until its Html is set, and the
            // captured text is then searched. It should hold the greeting, both numbers, the
            // services joined by ", ", both addresses and the two dates FillProfileAsync entered:
            // 15 March 1990 and 1 May 2030.
            await Until(() => (html = ((HtmlWebViewSource)Named<WebView>("WebView").Source).Html) != null, "the email HTML in the web view");
            foreach (var part in new[] { "Dear Southern Cross Bank", "Customer Number</b></td><td>12345678", "Policy Number</b></td><td>HS-777", "Banking, House Insurance",
                "4/27 Church Street, Brighton VIC 3186", "18 Smith Street, Fitzroy VIC 3065", "15 March 1990", "1 May 2030" })
                Assert.Contains(part, html);

            // The count is taken before sending, so the wait below checks for exactly one new copy
            // whatever mail the user already has.
            var copies = Backend.Mail(OliviaMail).Length;
            Press("Send Email");
            await Shows<CompanyListPage>();
            await Until(() => Backend.Mail(OliviaMail).Length == copies + 1, "a copy to the user");
            // Assert.Single requires that the bank got exactly one email, and that email carries
            // the insurance's policy number as well.
            Assert.Contains("Policy Number</b></td><td>HS-777", Assert.Single(Backend.Mail(BankMail)));
            Assert.Equal("CONTACTED", ViewModel<CompanyListPageViewModel>().Companies.Single(c => c.Name == Bank).SelectedComment);
            await Tap<CompanyViewModel>(c => c.Name == Bank);
            await Shows<CompanyDetailPage>();
            Assert.Contains(Texts(), t => t.StartsWith("CONTACTED · Email · "));
            Back();
            await Shows<CompanyListPage>();
            Back();
            await Shows<CompanyGroupsPage>();
            // The one email counts in both groups: the bank under FINANCIAL and its house
            // insurance under INSURANCE.
            await Until(() => Group("FINANCIAL").Comment == "1 COMPANIES CONTACTED" && Group("INSURANCE").Comment == "1 COMPANIES CONTACTED", "the groups' counts");

            // The profile is complete now: the council's email comes straight on; no copy this time.
            await LeaveItToUsAsync("GOVERNMENT", "Local Council", Council);
            // Both council services are ticked; with none ticked, Confirm only shows "You must
            // select a service", as the next test checks.
            Command(ViewModel<ChangeOfAddressIdentificationPageViewModel>().RatesTickboxCommand, "");
            Command(ViewModel<ChangeOfAddressIdentificationPageViewModel>().LibraryTickboxCommand, "");
            Press("Confirm");
            await Shows<ChangeOfAddressEmailPage>();
            // The first email sent a copy without this command, and the count below stays the
            // same, so this command turns the copy off.
            Command(ViewModel<ChangeOfAddressEmailPageViewModel>().SendCopyCommand, "");
            Press("Send Email");
            await Shows<CompanyListPage>();
            // Exactly one council email is expected, and it lists the two ticked services as
            // "Rates, Library".
            await Until(() => Backend.Mail(CouncilMail).Length == 1, "the council's email");
            Assert.Contains("Rates, Library", Backend.Mail(CouncilMail)[0]);
            Assert.Equal(copies + 1, Backend.Mail(OliviaMail).Length);
            Assert.Equal("CONTACTED", ViewModel<CompanyListPageViewModel>().Companies.Single(c => c.Name == Council).SelectedComment);
        }

        [Fact]
        public async Task ChangeOfAddressChecksNumbersServicesAndTheProfile()
        {
            await ToDashboardAsync();
            await Tap<DashboardCategoryViewModelBase>(c => c.ProgramSection == ProgramSection.ChangeAddress);
            await Shows<ChangeOfAddressLeadinPage>();
            Press("Continue");
            await LeaveItToUsAsync("GOVERNMENT", "Local Council", Council);
            Press("Confirm");
            // No Shows is awaited here: the failed Confirm leaves the identification page in place
            // with the error.
            Assert.Contains("You must select a service", Texts());
            // Three Backs unwind identification, detail and list, in that order, to get back to
            // the groups.
            Back();
            await Shows<CompanyDetailPage>();
            Back();
            await Shows<CompanyListPage>();
            Back();
            await Shows<CompanyGroupsPage>();

            await LeaveItToUsAsync("FINANCIAL", null, Bank);
            var insurance = ViewModel<ChangeOfAddressIdentificationPageViewModel>().ChangeOfAddressGroups.Single();
            Command(insurance.TickboxCommand, "");
            Press("Confirm");
            // Both missing numbers are reported after one Confirm: the customer number in a header
            // label, the policy number in the group's ErrorText.
            Assert.Contains("You must enter a Customer Number", Labels());
            Assert.Equal("You must enter a Policy Number", insurance.ErrorText);
            TypeNumber("12345678");
            // The second TickboxCommand unticks the insurance, so only the Customer Number, now
            // typed, is required and Confirm goes on.
            Command(insurance.TickboxCommand, "");
            Press("Confirm");
            await Shows<ChangeOfAddressHelpPage>();
            Press("Continue");
            await Shows<ProfilePage>();
            // The profile's only Entry is emptied. With no address or move-in date entered either,
            // Continue must report all three required fields.
            On(() => Descendants(Current).OfType<Entry>().Single().Text = "");
            Press("Continue");
            // The failed Continue keeps ProfilePage as the current page.
            Assert.IsType<ProfilePage>(Current);
            var texts = Texts();
            foreach (var error in new[] { "New address is required for change of address", "Move In Date is required for change of address", "Email is required for change of address" })
                Assert.Contains(error, texts);
        }

        [Fact]
        public async Task ProfileSavesTheDetailsFromSettings()
        {
            await ToDashboardAsync();
            Press("Settings");
            await Shows<SettingsPage>();
            Select("MenuItemList", "Profile");
            await Shows<ProfilePage>();
            // Olivia is compared as the fixture gives it, beside the split first and last names,
            // the email and the Save button.
            Assert.Superset(new HashSet<string> { "Olivia", "Nguyen", Olivia, OliviaMail, "Save" }, Texts().ToHashSet());
            await FillProfileAsync();
            // The email is changed after FillProfileAsync has returned to ProfilePage, so the
            // saved profile has new dates, address and email together.
            On(() => Descendants(Current).OfType<Entry>().Single().Text = "olivia@new.example");
            Press("Save");
            await Shows<SettingsPage>();
            // The saved user is read back from the LoggedInUser setting, where it is stored
            // serialized.
            Assert.Equal("olivia@new.example", User.Deserialize(Helpers.Settings.GetString(Helpers.SettingsKey.LoggedInUser, "")).Email);
            // The server's copy arrives later than the local one, so the test waits on its email
            // before reading the dates and address.
            await Until(() => (string)Backend.State(5001)["Settings"]?["Email"] == "olivia@new.example", "the profile on the server");
            var user = Backend.State(5001)["Settings"];
            Assert.Equal(new DateTime(1990, 3, 15), (DateTime)user["DateOfBirth"]);
            Assert.Equal(new DateTime(2030, 5, 1), (DateTime)user["MoveInDate"]);
            // Only the start of FullAddress is compared.
            Assert.StartsWith("18 Smith Street, Fitzroy VIC 3065", (string)user["NewAddress"]["FullAddress"]);
        }

        /// <summary>From the change-of-address groups: the group, the list's tab, the company, "Leave it to us".</summary>
        static async Task LeaveItToUsAsync(string group, string tab, string company)
        {
            await Shows<CompanyGroupsPage>();
            await Tap<CompanyGroupItem>(g => g.Title == group);
            await Shows<CompanyListPage>();
            // With a tab named, the test waits for the tab's label to appear, then fires the tap
            // recognizer on the label's parent, which is the tappable tab.
            if (tab != null)
            {
                await Until(() => Texts().Contains(tab), "the " + tab + " tab");
                On(() =>
                {
                    // Single requires the tab's parent view to carry exactly one
                    // TapGestureRecognizer.
                    var strip = (View)Descendants(Current).OfType<Label>().First(l => l.Text == tab).Parent;
                    strip.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(strip);
                });
            }
            await Tap<CompanyViewModel>(c => c.Name == company);
            await Shows<CompanyDetailPage>();
            // Of the company's contact methods, the "Leave it to us" row is the one that opens the
            // identification page.
            await Tap<ContactMethodViewModel>(c => c.ContactDetail == "Leave it to us");
            await Shows<ChangeOfAddressIdentificationPage>();
        }

        /// <summary>On ProfilePage: date of birth, a new address found through AddressSearchPage, move-in date.</summary>
        static async Task FillProfileAsync()
        {
            On(() =>
            {
                // The pickers are told apart by their order on the page: the first takes the date
                // of birth, the second the move-in date.
                var dates = Descendants(Current).OfType<NullableDatePicker>().ToList();
                dates[0].Date = new DateTime(1990, 3, 15);
                dates[1].Date = new DateTime(2030, 5, 1);
                // The search icon is found by its image file, and its parent view carries the tap
                // that opens AddressSearchPage.
                var search = (View)Descendants(Current).OfType<Image>().First(i => ((FileImageSource)i.Source).File == "Search.png").Parent;
                search.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(search);
            });
            await Shows<AddressSearchPage>();
            On(() => Current.FindByName<PlacesSearchBar>("searchBar").Text = "Smith");
            // Predictions arrive after typing, so the test waits until the list has at least one
            // item before picking.
            await Until(() => Named<ListView>("predictionList").ItemsSource?.Cast<object>().Any() == true, "an address found");
            // The first prediction is read inside On and then selected by value; the profile
            // should then show 18 Smith Street, Fitzroy.
            Select("predictionList", On(() => Named<ListView>("predictionList").ItemsSource.Cast<object>().First()));
            await Shows<ProfilePage>();
            Assert.Contains(Texts(), t => t.StartsWith("18 Smith Street, Fitzroy"));
        }

        /// <summary>The texts of the page's labels, list headers included.</summary>
        static List<string> Labels() => On(() => Descendants(Current).OfType<Label>().Select(l => l.Text).ToList());

        /// <summary>
        /// The group is looked up in the first ListView on the page; Single fails if the title is
        /// missing or appears twice.
        /// </summary>
        static CompanyGroupItem Group(string title) => On(() => Descendants(Current).OfType<ListView>().First().ItemsSource.OfType<CompanyGroupItem>().Single(g => g.Title == title));

        /// <summary>
        /// Going back runs the view model's NavigateCommand with "Back" rather than pressing an
        /// on-screen arrow.
        /// </summary>
        static void Back() => Command(ViewModel<BaseViewModel>().NavigateCommand, "Back");

        /// <summary>The number field in the identification page's list header.</summary>
        static void TypeNumber(string number) => On(() => Descendants(Current).OfType<Entry>().Single().Text = number);
    }
}
