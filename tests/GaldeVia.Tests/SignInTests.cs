/*
 * Walks the sign-in and onboarding flow through the UI. It covers phone number and code, tenancy
 * address and date, moving address, calendar events, the welcome page and a new PIN, then PIN
 * unlock, sign out and deleting settings. Tests type into named entries, click buttons and wait
 * with Until or Shows. They then read back the saved user, the stored PIN, the backend's state or
 * the calendar's events. Answers to action sheets and alerts are queued with
 * PhonePlatform.QueueAnswer before the press that raises them.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Platform;
using Plugin.Calendars;
using Plugin.Permissions;
using Xamarin.Forms;
using Xunit;

namespace GaldeVia.Tests
{
    /// <summary>
    /// Sign in, onboarding, PIN and sign out.
    /// </summary>
    public class SignInTests : AppTest
    {
        /// <summary>
        /// Read from settings on each access, so it reflects whatever the app saved last.
        /// </summary>
        static User SavedUser => User.Deserialize(Settings.GetString(SettingsKey.LoggedInUser, ""));

        [Fact]
        public async Task SignInByPhoneAndCodeGreetsTheTenant()
        {
            await SignInAsync(Olivia);
            Assert.Contains("Olivia", Texts());
            // Falls back to the in-memory user when no user has been saved yet.
            Assert.Equal(Olivia, SavedUser?.Mobile ?? On(() => AppManager.GetInstance().CurrentUser.Mobile));
        }

        [Fact]
        public async Task PhoneNumberAndCodeAreChecked()
        {
            Start();
            await Shows<Views.EnterPhoneNumberPage>();
            // Pressing next with nothing typed gives the required message.
            Click("nextButton");
            await Until(() => Text("errorLabel") == "Phone number is required", "empty phone");
            // Seven digits are too short to be a valid number.
            Type("phoneNumber", "0412345");
            Click("nextButton");
            await Until(() => Text("errorLabel") == "Phone number is invalid", "short phone");

            Type("phoneNumber", James);
            Click("nextButton");
            await Shows<Views.EnterVerificationCodePage>();
            Click("nextButton");
            await Until(() => Text("errorLabel") == "Verification code is required", "empty code");
            // Three digits, one short of the four needed.
            Type("verificationCode", "123");
            Click("nextButton");
            await Until(() => Text("errorLabel") == "Verification code must be 4 digits long", "short code");
            // Takes the last code the backend sent and adds one, wrapping within four digits, so
            // the entry is always wrong. For example, 0042 becomes 0043 and 9999 becomes 0000.
            Type("verificationCode", ((int.Parse(Backend.LastCode(James)) + 1) % 10000).ToString("0000"));
            Click("nextButton");
            await Until(() => Text("errorLabel") == "Invalid code. Please try again.", "wrong code");
        }

        [Fact]
        public async Task ServerDownIsReported()
        {
            // The server is taken down before the app starts, so the first request fails.
            ServerDown();
            Start();
            await Shows<Views.EnterPhoneNumberPage>();
            Type("phoneNumber", Olivia);
            Click("nextButton");
            await Until(() => Text("errorLabel").StartsWith("Unable to access the Move Me Out servers"), "server down");
        }

        [Fact]
        public async Task TenancyIsConfirmed()
        {
            await SignInAsync(James);
            Assert.Contains("15 Albion Street, Surry Hills NSW 2010", Texts());
            Press("Confirm Address");
            await Shows<Views.ConfirmDatePage>();
            // The move-out date is today plus 11, written with the full month name.
            Assert.Contains(DateTime.Today.AddDays(11).ToString("dd MMMM yyyy"), Texts());
            Press("Confirm Date");
            await Shows<Views.ConfirmMovingAddressPage>();
        }

        [Fact]
        public async Task MobileWithoutBondIsNotFound()
        {
            await SignInAsync(NoBond);
            // A number with no bond is told that its address can't be found.
            Assert.Contains(Texts(), t => t.StartsWith("Sorry we can't find your address"));
        }

        [Fact]
        public async Task MovingAddressIsSearchedChosenAndSaved()
        {
            await SignInAsync(Olivia);
            Press("Confirm Address");
            await Shows<Views.ConfirmDatePage>();
            Press("Confirm Date");
            await Shows<Views.ConfirmMovingAddressPage>();
            Press("Search.png");
            await Shows<Views.AddressSearchPage>();
            var list = Named<ListView>("predictionList");

            On(() => Named<SearchBar>("searchBar").Text = "Nowhere Lane");
            // A search with no match empties the list rather than leaving it null.
            await Until(() => list.ItemsSource != null && !list.ItemsSource.Cast<object>().Any(), "nothing found");
            On(() => Named<SearchBar>("searchBar").Text = "Smith Street");
            await Until(() => list.ItemsSource?.Cast<object>().Any() == true, "addresses found");
            // Choosing the first result returns to the moving-address page.
            On(() => list.SelectedItem = list.ItemsSource.Cast<object>().First());

            await Shows<Views.ConfirmMovingAddressPage>();
            const string chosen = "18 Smith Street, Fitzroy VIC 3065, Australia";
            await Until(() => Texts().Contains(chosen), "the chosen address");
            // The chosen address is saved with its state held separately.
            Assert.Equal("VIC", SavedUser.NewAddress.State);
            // The address is also posted to the backend's settings under 5001.
            Assert.Contains(chosen, Backend.State(5001)["Settings"].ToJsonString());

            Press("Close.png");
            // Close clears the saved address.
            await Until(() => SavedUser.NewAddress.FullAddress == null, "the address cleared");
        }

        [Fact]
        public async Task CalendarEventsAreAddedToTheChosenCalendarAndRemoved()
        {
            await ToCalendarPageAsync();
            // Queued before the press, so the calendar picker is answered with this calendar.
            PhonePlatform.QueueAnswer("Work");
            Press("Yes Please");
            await Shows<Views.WelcomePage>();
            var events = CrossCalendars.Current.Events;
            Assert.Equal(new[] { "Move Out", "Key Return", "Final Inspection" }, events.Select(e => e.Event.Name));
            // All three events go to the chosen calendar, ID "2", as all-day events.
            Assert.All(events, e => Assert.True(e.CalendarID == "2" && e.Event.AllDay));

            // Going back to the calendar page and declining removes the events added before.
            await PhonePlatform.RunAsync(() => Current.Navigation.PopAsync());
            await Shows<Views.AddCalendarEventsPage>();
            Press("No Thanks");
            await Shows<Views.WelcomePage>();
            await Until(() => CrossCalendars.Current.Events.Count == 0, "events removed");
        }

        [Fact]
        public async Task CalendarNeedsPermissionAndAWritableCalendar()
        {
            await ToCalendarPageAsync();
            // The next permission request is refused, which raises an alert.
            CrossPermissions.Current.DenyNextRequest();
            Assert.StartsWith("Calendar Permission Denied", await AlertAfter(() => Press("Yes Please")));

            // With no calendar able to take events, the app shows a message and adds none.
            CrossCalendars.Current.Calendars.ForEach(c => c.CanEditEvents = false);
            Press("Yes Please");
            await Until(() => Texts().Contains("No calendars are currently available"), "no writable calendar");
            Assert.Empty(CrossCalendars.Current.Events);
        }

        [Fact]
        public async Task CalendarIsChosenLaterFromApplicationSettings()
        {
            await ToDashboardAsync();
            await ToSettingsAsync();
            Select("MenuItemList", "Settings");
            var page = await Shows<Views.ApplicationSettingsPage>();
            var settings = On(() => (ViewModels.ApplicationSettingsPageViewModel)page.BindingContext);
            // With no answer queued, the calendar sheet is cancelled. That sets an error and turns
            // the toggle off.
            Command(settings.AddToCalendarCommand, "");
            await Until(() => settings.CalendarErrorText == "You must select a calendar!" && !settings.AddToCalendar, "the sheet cancelled");

            PhonePlatform.QueueAnswer("Home");
            Command(settings.AddToCalendarCommand, "");
            // Choosing this calendar fills the selected name. The events are checked only after
            // Save.
            await Until(() => settings.SelectedCalendarName == "Home", "Home chosen");
            Press("Save");
            await Shows<Views.SettingsPage>();
            // This calendar has ID "1", so all three events have to be there.
            Assert.Equal(new[] { "Move Out", "Key Return", "Final Inspection" }, CrossCalendars.Current.Events.Where(e => e.CalendarID == "1").Select(e => e.Event.Name));
        }

        [Fact]
        public async Task WelcomeGreetsAndSkipsToNewPin()
        {
            await ToCalendarPageAsync();
            Press("No Thanks");
            await Shows<Views.WelcomePage>();
            Assert.Contains("Congratulations on your new place Olivia.", Texts());
            // The welcome page embeds its video in the HTML content.
            Assert.Contains("Welcome.mp4", On(() => ((ViewModels.WelcomePageViewModel)Current.BindingContext).HtmlContent));
            Press("Skip");
            await Shows<Views.EnterNewPinPage>();
            Assert.Equal("Olivia", SavedUser.FirstName);
        }

        [Fact]
        public async Task NewPinIsSavedAndOpensTheDashboard()
        {
            await OnboardAsync();
            EnterNewPin("", "");
            await Until(() => Texts().Contains("PIN is required"), "empty PIN");
            // The two entries differ, so the mismatch message is expected.
            EnterNewPin("1234", "4321");
            await Until(() => Texts().Contains("The PINs entered do not match"), "different PINs");
            EnterNewPin("2580", "2580");
            await Shows<Views.Dashboard>();
            // The stored PIN is the confirmed one.
            Assert.Equal("2580", AppManager.GetPIN());
        }

        [Fact]
        public async Task PinUnlocksTheRestartedApp()
        {
            // The test passes once ToDashboardAsync reaches the dashboard.
            await ToDashboardAsync();
        }

        [Fact]
        public async Task WrongPinsAndForgottenPinGoBackToLogin()
        {
            await OnboardAsync();
            // With a saved PIN, the restarted app opens the PIN page instead of the phone page.
            AppManager.SavePIN("1234");
            Start();
            await Shows<Views.EnterPinPage>();
            Click("nextButton");
            await Until(() => Text("errorLabel") == "PIN is required", "empty PIN");
            Type("enterPIN", "9999");
            Click("nextButton");
            await Until(() => Text("errorLabel") == "PIN is invalid", "wrong PIN");
            // This is the second wrong PIN; the third one, below, raises the alert.
            Type("enterPIN", "9999");
            Click("nextButton");
            Type("enterPIN", "9999");
            // The third wrong PIN in a row raises the retries alert, clears the PIN and sends the
            // user back to phone sign-in.
            Assert.StartsWith("Retries exceeded", await AlertAfter(() => Click("nextButton")));
            await Shows<Views.EnterPhoneNumberPage>();
            Assert.Equal("", AppManager.GetPIN());

            AppManager.SavePIN("1234");
            Start();
            await Shows<Views.EnterPinPage>();
            // A forgotten PIN also goes back to phone sign-in and clears the saved token.
            Press("Forgotten your pin ? Tap here");
            await Shows<Views.EnterPhoneNumberPage>();
            Assert.Equal(Guid.Empty, SavedUser.Token);
        }

        [Fact]
        public async Task SignOutRestartsToPinAndDeleteWipesEverything()
        {
            await ToCalendarPageAsync();
            // Choosing a calendar here means events exist for the delete step to remove.
            PhonePlatform.QueueAnswer("Home");
            Press("Yes Please");
            await Shows<Views.WelcomePage>();
            Press("Skip");
            await Shows<Views.EnterNewPinPage>();
            // A PIN is saved so that signing out later returns to the PIN page.
            AppManager.SavePIN("1234");
            await RestartToDashboardAsync();
            await ToSettingsAsync();
            // A plain sign out keeps the PIN, so after the splash page the app asks for it.
            Select("MenuItemList", "Sign Out");
            await Shows<Views.SplashPage>();
            await Shows<Views.EnterPinPage>();

            Type("enterPIN", "1234");
            Click("nextButton");
            await Shows<Views.Dashboard>();
            await ToSettingsAsync();
            // Declining the warning leaves the settings page and the PIN in place.
            PhonePlatform.QueueAnswer("No");
            Assert.StartsWith("WARNING", await AlertAfter(() => Select("MenuItemList", "Sign Out and Delete Settings")));
            Assert.IsType<Views.SettingsPage>(Current);
            Assert.Equal("1234", AppManager.GetPIN());

            // Confirming clears the saved user, the PIN and the calendar events, and the app
            // restarts at phone sign-in.
            PhonePlatform.QueueAnswer("Yes");
            Select("MenuItemList", "Sign Out and Delete Settings");
            await Shows<Views.SplashPage>();
            await Shows<Views.EnterPhoneNumberPage>();
            Assert.Equal("", Settings.GetString(SettingsKey.LoggedInUser, ""));
            Assert.Equal("", AppManager.GetPIN());
            Assert.Empty(CrossCalendars.Current.Events);
        }

        /// <summary>
        /// Presses the Settings bar item and waits for the settings page.
        /// </summary>
        static async Task ToSettingsAsync()
        {
            Press("Settings");
            await Shows<Views.SettingsPage>();
        }
    }
}
