/*
 * Gates entry with a PIN of at most four characters, checked against the PIN that AppManager
 * stores. A correct PIN puts the page in its busy state, then opens the login or dashboard page
 * depending on the constructor flag. Three wrong tries, or tapping reset, clear the stored PIN and
 * user token, save preferences, sign out and reinitialise the application.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;

namespace GaldeVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnterPinPage : ContentPage
	{
		AppManager appManager;
		/// <summary>
		/// Counts wrong PINs for this page instance; nothing here resets it.
		/// </summary>
		int retryCount;
		/// <summary>
		/// True sends a correct PIN to the login page, false to the dashboard.
		/// </summary>
		bool requiresLogin;

		public EnterPinPage(bool requiresLogin)
		{
			this.requiresLogin = requiresLogin;
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

			var viewModel = new EnterPinPageViewModel();
			BindingContext = viewModel;

			appManager = AppManager.GetInstance();

			enterPIN.TextChanged += (sender, args) =>
			{
				var entry = sender as Entry;

				//Ensure length max 4 character
				if (args.NewTextValue.Length > 4)
					entry.Text = args.OldTextValue;

				// Runs after the cap check, so any edit clears the message, including the clear of a
				// wrong PIN in NextClicked.
				errorLabel.Text = "";
			};
		}

		protected override void OnAppearing()
		{
			// Re-enables the button and clears any error each time the page shows.
			UpdateUIProgress(true, "Login", "");
			base.OnAppearing();
		}

		async void NextClicked(object sender, EventArgs args)
		{
			if (string.IsNullOrEmpty(enterPIN.Text))
			{
				errorLabel.Text = "PIN is required";
				return;
			}

			// Exact text comparison, so any mismatch counts as a failed try.
			if (enterPIN.Text != AppManager.GetPIN())
			{
				enterPIN.Text = "";
				errorLabel.Text = "PIN is invalid";
				retryCount++;

				// The third failure (count 1, 2, 3) triggers the sign-out; earlier failures only
				// clear the entry.
				if (retryCount >= 3)
				{
					UpdateUIProgress(false, "Please wait...", "");
					await DisplayAlert("Retries exceeded", "You will now be logged out and you will need to re-verify your mobile and reassign a PIN.", "OK");
					AppManager.SavePIN("");
					appManager.CurrentUser.Token = new Guid();
					await appManager.SaveUserPrefsAsync();
					await appManager.SignOutAsync(false);
					appManager.InitialiseApplication();
				}

				return;
			}

			// Disables the button and shows the spinner, so Next cannot be pressed again while the
			// next page starts.
			UpdateUIProgress(false, "Please wait...", "");

			if (requiresLogin)
				await Task.Run(() =>
				{
					appManager.StartLoginPage();
				});
			else
				await Task.Run(() =>
				{
					appManager.StartDashboardPage();
				});
		}

		async void OnPinResetTapped(object sender, EventArgs args)
		{
			AppManager.SavePIN("");
			appManager.CurrentUser.Token = new Guid();
			await appManager.SaveUserPrefsAsync();
			await appManager.SignOutAsync(false); //Dont navigation to page
			appManager.InitialiseApplication();
		}

		void UpdateUIProgress(bool nextButtonEnabled, string nextButtonText, string errorText = "")
		{
			// The spinner is shown exactly when the button is disabled.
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
