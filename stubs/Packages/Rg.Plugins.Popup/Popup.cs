// Stand-in for the Rg.Plugins.Popup package (not served by NuGet here): a popup is a page shown on
// the application's modal stack and removed with Navigation.PopPopupAsync.
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    // The namespace the app imports (EnterVerificationCodePage); the app calls nothing in it.
    public static class PopupNavigation
    {
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtension
    {
        public static Task PopPopupAsync(this INavigation sender)
        {
            return sender.PopModalAsync();
        }
    }
}
