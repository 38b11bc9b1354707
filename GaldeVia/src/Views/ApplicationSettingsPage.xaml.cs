/*
 * Handles the settings page's calendar opt-in. When the view model raises AddToCalendarTicked, the
 * page checks or requests calendar permission, loads the calendars and then picks one. With one
 * calendar it is chosen automatically; with several the user is asked. Every path that ends
 * without a chosen calendar sets AddToCalendar back to false, and some also set CalendarErrorText.
 */
using System;
using System.Threading.Tasks;
using GaldeVia.ViewModels;
using Plugin.Permissions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Debug = GaldeVia.Helpers.Debug;

namespace GaldeVia.Views {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApplicationSettingsPage : ContentPage {

		private ApplicationSettingsPageViewModel applicationSettingsViewModel;

		public ApplicationSettingsPage() {

			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

			applicationSettingsViewModel = new ApplicationSettingsPageViewModel();
			// The view model only raises the event; the permission prompts and dialogs that follow
			// are shown by this page.
			applicationSettingsViewModel.AddToCalendarTicked += OnAddToCalendarTicked;
			
			BindingContext = applicationSettingsViewModel;
		}

		
		private async void OnAddToCalendarTicked(object o, EventArgs e) {

			// Clears any message left from an earlier attempt before this one starts.
			applicationSettingsViewModel.CalendarErrorText = "";

			if(await CalendarPermissionGrantedAsync()) {

				await applicationSettingsViewModel.GetCalendarsAsync();

				// The calendar count picks the path: with 0 the box is unticked and an error
				// shown, with 1 that calendar is used, and with more the user chooses.
				if(applicationSettingsViewModel.CalendarNames.Length == 0) {

					applicationSettingsViewModel.CalendarErrorText = "No calendars are currently available";
					applicationSettingsViewModel.AddToCalendar = false;
				}
				else if(applicationSettingsViewModel.CalendarNames.Length == 1) {

					applicationSettingsViewModel.SelectedCalendarName = applicationSettingsViewModel.CalendarNames[0];
				}
				else {
					var action = await DisplayActionSheet("Select Calendar to add to:", "Cancel", null, applicationSettingsViewModel.CalendarNames);
					// A Cancel tap or a null result counts as no choice.
					if(! string.IsNullOrEmpty(action) && action != "Cancel") {
						applicationSettingsViewModel.SelectedCalendarName = action;
					}
					else {
						applicationSettingsViewModel.AddToCalendar = false;
						applicationSettingsViewModel.CalendarErrorText = "You must select a calendar!";
					}
				}
			}
			else {
				applicationSettingsViewModel.AddToCalendar = false;
			}
		}

		/// <summary>
		/// Returns true only when the final status is Granted; exceptions are logged and give
		/// false.
		/// </summary>
		private async Task<bool> CalendarPermissionGrantedAsync() {

			try {

				var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Calendar);
				if(status != Plugin.Permissions.Abstractions.PermissionStatus.Granted) {

					if(await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Plugin.Permissions.Abstractions.Permission.Calendar)) {

						await DisplayAlert("Calendar Permission Required", "Move Me Out requires permission to add important dates to your calendar.\nPlease permit calendar access when requested.", "OK");
					}

					var results = await CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Calendar);
					// If the result has no Calendar entry, the earlier non-granted status is kept.
					if(results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Calendar)) {
						status = results[Plugin.Permissions.Abstractions.Permission.Calendar];
					}
				}

				if(status == Plugin.Permissions.Abstractions.PermissionStatus.Granted) {
					return true;
				}

				// An Unknown status returns false without the denial alert.
				if(status != Plugin.Permissions.Abstractions.PermissionStatus.Unknown) {
					await DisplayAlert("Calendar Permission Denied", "You will not be able to add calendar events from Move Me Out", "OK");
				}
			}
			catch(Exception ex) {
				Debug.LogException(ex);
			}

			return false;
		}
	}
}
