// Stand-in for the Rg.Plugins.Popup package (not served by NuGet here): a popup is a page shown on
// the application's modal stack, pushed with PopupNavigation.PushAsync and removed with
// Navigation.PopPopupAsync.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static Task PushAsync(PopupPage page)
        {
            return Application.Current.MainPage.Navigation.PushModalAsync(page);
        }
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
