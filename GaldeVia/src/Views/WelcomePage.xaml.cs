/*
 * Shows a welcome screen without a navigation bar whose button saves user preferences off the UI
 * thread, then opens a page to set a new PIN if none is stored or starts the dashboard. The button
 * stays disabled with a busy indicator until the page appears again.
 */
using GaldeVia.Helpers;
using GaldeVia.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        AppManager appManager;

        public WelcomePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            appManager = AppManager.GetInstance();

            WelcomePageViewModel vm = new WelcomePageViewModel();
            BindingContext = vm;
        }

        protected override void OnAppearing()
        {
            // Appearing again re-enables the button and hides the indicator that NextClicked
            // turned on.
            UpdateUIProgress(true, "Skip");
            base.OnAppearing();
        }

        async void NextClicked(object sender, EventArgs args)
        {
            UpdateUIProgress(false, "Please Wait...", true);

            // StartDashboard runs on a background thread, so its UI work must be posted to the
            // main thread.
            await Task.Run(() =>
            {
                StartDashboard();
            });
        }

        void StartDashboard()
        {
            // Not awaited, so the PIN check may run before saving finishes.
            appManager.SaveUserPrefsAsync();

            // Without a PIN, ask the user to set one; otherwise go straight to the dashboard
            if (String.IsNullOrEmpty(AppManager.GetPIN()))
            {
                ThreadHelper.RunOnMainThread(() =>
                {
                    Navigation.PushAsync(new EnterNewPinPage(true));
                });
            }
            else
            {
                appManager.StartDashboardPage();
            }
        }

        void UpdateUIProgress(bool nextButtonEnabled, string nextButtonText, bool isBusy = false)
        {
            // Posting to the main thread lets any thread call this.
            Device.BeginInvokeOnMainThread(() =>
            {
                nextButton.IsEnabled = nextButtonEnabled;
                nextButton.Text = nextButtonText;
                BusyIndicator.IsVisible = isBusy;
                BusyIndicator.IsRunning = isBusy;
            });
        }
    }
}
