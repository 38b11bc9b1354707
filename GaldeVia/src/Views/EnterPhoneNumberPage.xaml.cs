/*
 * Collects a mobile number, checks it locally, saves it to settings and asks the server for a
 * verification code, moving to the code-entry page on success. The constructor prefills the field
 * from the current user, if one is set. NextClicked validates on the UI thread and then runs
 * GetVerificationCode on a background task. UpdateUIProgress posts every control change back to
 * the main thread.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using GaldeVia.CustomRenderers;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;
using XFGloss;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterPhoneNumberPage : ContentPage
    {
        private AppManager appManager;

        public EnterPhoneNumberPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent ();

            var viewModel = new EnterPhoneNumberPageViewModel();

            BindingContext = viewModel;

            appManager = AppManager.GetInstance();
            if (appManager.CurrentUser != null)
            {
                phoneNumber.Text = AppManager.GetInstance().CurrentUser.Mobile;
            }
            phoneNumber.TextChanged += (sender, args) =>
            {
                // Any edit clears the last validation or server error.
                errorLabel.Text = "";
            };
        }

        protected override void OnAppearing()
        {
            // Resets the button and spinner each time the page shows, for example when coming back
            // from the verification page.
            UpdateUIProgress(true, "Next");
            base.OnAppearing();
        }

        private async void NextClicked(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(phoneNumber.Text))
            {
                errorLabel.Text = "Phone number is required";
                return;
            }

            var number = phoneNumber.Text;
            // A leading "04" is dropped before the length check, so "0412345678" becomes
            // "12345678" and passes; without that prefix exactly 8 characters are required.
            if (number.StartsWith("04"))
            {
                number = number.Remove(0, 2);
            }
            if (number.Length != 8)
            {
                errorLabel.Text = "Phone number is invalid";
                return;
            }

            // Stores the text as typed, not the shortened number.
            Settings.SetString(SettingsKey.PhoneNumber, phoneNumber.Text);
            // Disables Next and shows the spinner so a second tap cannot start another request
            // meanwhile.
            UpdateUIProgress(false, "Please wait...");

            await Task.Run(() => GetVerificationCode());
        }

        private void GetVerificationCode()
        {
            try
            {
                appManager.ApiManager.HttpGet(ApiManager.AccountApiEndpoint.RequestCode, (result) =>
                {
                    // Navigation is posted to the main thread, since page navigation must run
                    // there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(new EnterVerificationCodePage());
                    });

                    UpdateUIProgress(true, "Next");
                }, (error) =>
                {
                    Debug.LogError($"{typeof(EnterPhoneNumberPage).FullName}.{nameof(GetVerificationCode)}: {error}");
                    UpdateUIProgress(true, "Next", errorText: "Unable to access the Move Me Out servers. Please check your internet access.");
                }, phoneNumber.Text);
            }
            catch (Exception ex)
            {
                // Covers exceptions thrown by the call itself; failures the API reports go through
                // the error callback instead.
                Debug.LogException(ex);
                UpdateUIProgress(true, "Next", errorText: "Unable to access the Move Me Out servers. Please check your internet access.");
            }
        }

        /// <summary>
        /// errorText defaults to empty, so any call without it also clears an earlier error
        /// message.
        /// </summary>
        private void UpdateUIProgress(bool nextButtonEnabled, string nextButtonText, string errorText = "")
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                activityIndicator.IsVisible = !nextButtonEnabled;
                activityIndicator.IsRunning = !nextButtonEnabled;
                nextButton.IsEnabled = nextButtonEnabled;
                nextButton.Text = nextButtonText;
                errorLabel.Text = errorText;
            });
        }
    }
}
