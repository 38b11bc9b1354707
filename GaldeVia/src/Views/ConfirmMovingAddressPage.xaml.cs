/*
 * Shows the user's stored moving address and lets them replace it through a pushed search page,
 * clear it, or mark it as unknown before going on to the calendar events page. Every address
 * change goes through UpdateAddress, which keeps the view model and CurrentUser in step, logs an
 * activity and saves preferences. Button and busy-indicator state are set on the main thread by
 * UpdateUIProgress.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;


namespace GaldeVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmMovingAddressPage : ContentPage
	{
		ConfirmMovingAddressPageViewModel confirmMovingAddressPageViewModel;
		AppManager appManager;


		public ConfirmMovingAddressPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent ();

			// CurrentUser must already be set, since its NewAddress is read right away.
			appManager = AppManager.GetInstance();

			confirmMovingAddressPageViewModel = new ConfirmMovingAddressPageViewModel();
			confirmMovingAddressPageViewModel.NewAddress = appManager.CurrentUser.NewAddress;
			confirmMovingAddressPageViewModel.Title = "Address Search";

			BindingContext = confirmMovingAddressPageViewModel;
		}


        protected override void OnAppearing()
		{
			// Runs on each appearance, so coming back from the next page re-enables the button
			// that the click handlers disabled.
			UpdateUIProgress(true, "Confirm Address", false);
			
			base.OnAppearing();
		}


        async void NextClicked(object sender, EventArgs args)
        {
			// Disabling the button before the push stops a second tap from pushing the page twice.
			UpdateUIProgress(false, "Please Wait...", true);

            await Navigation.PushAsync(new AddCalendarEventsPage());
        }


		async void NotSureClicked(object sender, EventArgs args)
		{
			UpdateUIProgress(false, "Please Wait...", true);

			// An empty Address rather than null is stored, so the FullAddress read in the log line
			// still works.
			Address address = new Address();
			await UpdateAddress(address);

            await Navigation.PushAsync(new AddCalendarEventsPage());
		}


		void UpdateUIProgress(bool nextButtonEnabled, string nextButtonText, bool isBusy = false)
        {
			Device.BeginInvokeOnMainThread(() => {
				nextButton.IsEnabled = nextButtonEnabled;
				nextButton.Text = nextButtonText;

				BusyIndicator.IsVisible = isBusy;
				BusyIndicator.IsRunning = isBusy;
			});
		}


		public async void OnClearTappedAsync(object theSender, EventArgs theArgs)
		{
			Address address = new Address();
			await UpdateAddress(address);
			confirmMovingAddressPageViewModel.NewAddress = new Address();
		}


		public async void OnSearchTappedAsync(object theSender, EventArgs theArgs)
		{
			var addressSearchPage = new AddressSearchPage();

			// The search page passes the chosen Address as sender, and failures are logged because
			// an async void handler would otherwise let them escape.
			addressSearchPage.AddressSelected += async (sender, e) => {
				try
				{
					var address = (Address)sender;
					await UpdateAddress(address);
				}
				catch (Exception ex)
				{
					Debug.LogException(ex);
				}
			};

			// Cancelling leaves the stored address unchanged.
			addressSearchPage.AddressCancelled += (sender, e) => { };

			await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(addressSearchPage);
		}


		async Task UpdateAddress(Address address)
		{
			confirmMovingAddressPageViewModel.NewAddress = address;
			appManager.CurrentUser.NewAddress = address;

			appManager.SaveUserActivity(ProgramSection.SignUp.ToString(), ActivityActionType.Miscellaneous, 0, 0, "", "Moving address selected: " + address.FullAddress);

			await appManager.SaveUserPrefsAsync();
		}
	}
}
