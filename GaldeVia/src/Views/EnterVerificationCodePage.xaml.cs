/*
 * Handles entry of a 4-character verification code, checks it against the account API and, on
 * success, stores the returned user and moves on to ConfirmAddressPage. NextClicked validates the
 * input locally, puts the UI into its busy state and starts CheckVerificationCode on a background
 * task. CheckVerificationCode passes success and error callbacks to the API manager and sends the
 * stored phone number and entered code with the request. On success it fills the shared
 * AppManager's CurrentUser, then starts data loading without waiting for it. All UI changes from
 * these paths go through UpdateUIProgress.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVia.Models;
using GaldeVia.ViewModels;
using Plugin.Settings;
using Plugin.Permissions;
using Newtonsoft.Json;
using Plugin.Permissions.Abstractions;
using GaldeVia.Helpers;
using XFGloss;
using Rg.Plugins.Popup.Services;

using GaldeVia.CustomRenderers;

using FFImageLoading.Forms;
using Color = Xamarin.Forms.Color;

namespace GaldeVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterVerificationCodePage : ContentPage
    {
        /// <summary>
        /// Singleton holding the API manager and CurrentUser, which this page sets for later pages.
        /// </summary>
        private AppManager appManager;
        public EnterVerificationCodePage()
        {
            // Hide default back button
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

            EnterVerificationCodePageViewModel viewModel = new EnterVerificationCodePageViewModel();
            this.BindingContext = viewModel;

            // Get an instance of the AppManager class
            appManager = AppManager.GetInstance();

            // Clear error label on text change of verification code
            verificationCode.TextChanged += (sender, args) =>
            {
                // TextChanged fires on the UI thread, so the label is set directly here.
                errorLabel.Text = "";
            };
        }

        protected override void OnAppearing()
        {
            // Resets the page to idle each time it appears, for example when navigating back, so a
            // disabled button or old error is not left showing.
            UpdateUIProgress(true, "Next");

            base.OnAppearing();
        }
        async void NextClicked(object sender, EventArgs args)
        {
            if (string.IsNullOrEmpty(verificationCode.Text))
            {
                errorLabel.Text = "Verification code is required";
                return;
            }

            // Only the character count is checked, so "12345" gets this message while any 4
            // characters pass to the server.
            if (verificationCode.Text.Length != 4)
            {
                errorLabel.Text = "Verification code must be 4 digits long";
                return;
            }

            // Disables the button and shows the spinner before the request so the user cannot
            // submit twice.
            UpdateUIProgress(false, "Verifying Code...");

            // Run async
            await Task.Run(() => { CheckVerificationCode(); });
        }

        private void CheckVerificationCode()
        {
            try
            {
                // Call web service 
                appManager.ApiManager.HttpGet(ApiManager.AccountApiEndpoint.ValidateCode, (result) =>
                {
                    // Invalid code
                    if (result == "null")
                    {
                        // The server body is the literal text "null" when the code does not match;
                        // the button is re-enabled so the user can retry.
                        UpdateUIProgress(true, "Next", "Invalid code. Please try again.");
                        return;
                    }

                    // The first login builds a new User; otherwise the existing object is updated
                    // in place.
                    if (appManager.CurrentUser == null)
                    {
                        // Parse result from JSON to user object
                        appManager.CurrentUser = User.Deserialize(result);
                    }
                    else
                    {
                        appManager.CurrentUser.UpdateFromJson(result);
                    }
                    // Update UI 
                    UpdateUIProgress(false, "Verifying User...");

                    // Fire and forget in a background thread
                    appManager.GetBondInformation(appManager.CurrentUser.Mobile);
                    // LoadData runs on its own task and is not awaited, so navigation happens
                    // without waiting for it.
                    Task.Run(() => { appManager.LoadData(appManager.CurrentUser.Mobile); });

                    // Update UI 
                    UpdateUIProgress(true, "Next");

                    // Load next page
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Navigation must run on the main thread because this callback may be on a
                        // background thread.
                        Navigation.PushAsync(new ConfirmAddressPage());

                    });
                },
                (error) =>
                {
                    // App log
                    Debug.LogError($"GaldeVia.Views.EnterVerificationCodePage.CheckVerificationCode: {error}");

                    // Network or server failures reported by the API manager re-enable the button
                    // and show a connectivity message.
                    UpdateUIProgress(true, "Next", "Unable to access the Move Me Out servers. Please check your internet access.");
                },
                // Add resource parameters
                Settings.GetString(SettingsKey.PhoneNumber, ""),
                verificationCode.Text);
            }
            catch (Exception e)
            {
                // App log
                Debug.LogException(e);

                UpdateUIProgress(true, "Next", "Unable to access the Move Me Out servers. Please check your internet access.");   
            }
        }

        /// <summary>
        /// Updates the UI elements based on Field.
        /// </summary>
        /// <param name="nextButtonEnabled">If set to <c>true</c> next button enabled.</param>
        /// <param name="nextButtonText">Next button text.</param>
        /// <param name="errorText">Error text.</param>
        private void UpdateUIProgress(bool nextButtonEnabled, string nextButtonText, string errorText = "")
        {
            // Marshals every change to the UI thread because callers include Task.Run bodies and
            // API callbacks; e.g. (false, "Verifying Code...") shows and starts the spinner,
            // disables the button and clears the error.
            Device.BeginInvokeOnMainThread(() => {
                activityIndicator.IsVisible = !nextButtonEnabled;
                activityIndicator.IsRunning = !nextButtonEnabled;
                nextButton.IsEnabled = nextButtonEnabled;
                nextButton.Text = nextButtonText;
                errorLabel.Text = errorText;
            });
        }
    }
}
