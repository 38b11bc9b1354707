/*
 * Checks startup routing: a fresh start shows the splash and then phone-number entry in a
 * navigation page, while a saved user with a PIN and an unreachable server gets the PIN page and,
 * after entering the PIN, phone-number entry.
 */
using System.Threading.Tasks;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Platform;
using Xamarin.Forms;
using Xunit;

namespace GaldeVia.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public async Task FreshStartShowsSplashThenLoginPage()
        {
            Start();
            await Shows<Views.SplashPage>();
            await Shows<Views.EnterPhoneNumberPage>();
            Assert.IsType<NavigationPage>(On(() => Application.Current.MainPage));
        }

        [Fact]
        public async Task SavedUserWithPinAndNoServerAsksForLoginOnPinPage()
        {
            Settings.SetString(SettingsKey.LoggedInUser, new User { Mobile = Olivia, FirstName = "Olivia", Token = System.Guid.NewGuid() }.Serialize());
            AppManager.SavePIN("1234");
            ServerDown();
            Start();
            await Shows<Views.EnterPinPage>();
            // Waits until the stored user's token is empty, so the PIN is typed only after that
            // change has been saved.
            await Until(() => User.Deserialize(Settings.GetString(SettingsKey.LoggedInUser, "")).Token == System.Guid.Empty, "the token is blanked and saved");
            Type("enterPIN", "1234");
            Click("nextButton");
            await Shows<Views.EnterPhoneNumberPage>();
        }
    }
}
