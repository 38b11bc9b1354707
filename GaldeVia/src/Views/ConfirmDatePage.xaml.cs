/*
 * Shows the current bond's key return date and moves the user on to confirming the moving address.
 * The constructor reads the date from the shared AppManager instance into the view model. Clicking
 * next disables the button and shows a busy indicator. Each appearance re-enables it.
 */
using System;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmDatePage : ContentPage
    {
        private AppManager appManager;

        public ConfirmDatePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            appManager = AppManager.GetInstance();
            var model = new ConfirmDateViewModel
            {
                KeyReturnDateString = appManager.CurrentBond.KeyReturnDate.ToString("dd MMMM yyyy")
            };
            this.BindingContext = model;
        }

        protected override void OnAppearing()
        {
            // Re-enabling here restores the button when the user navigates back, since NextClicked
            // left it disabled.
            UpdateUIProgress(true, "Confirm Date");
            base.OnAppearing();
        }

        private async void NextClicked(object sender, EventArgs args)
        {
            UpdateUIProgress(false, "Please Wait...", true);
            await Navigation.PushAsync(new ConfirmMovingAddressPage());
        }

        private void UpdateUIProgress(bool nextButtonEnabled, string nextButtonText, bool isBusy = false)
        {
            // Marshals onto the main thread before touching the controls.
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
