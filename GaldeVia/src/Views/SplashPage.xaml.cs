using GaldeVia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFGloss;

namespace GaldeVia.Views
{
    /// <summary>
    /// Shown while the app starts: AppManager keeps it up for two seconds while it loads the
    /// saved user, then replaces it with the next page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashPage : ContentPage
    {
        public SplashPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            ContentPageGloss.SetBackgroundGradient(this, AppManager.GetInstance().ColorManager.splashGradient);
        }
    }
}
