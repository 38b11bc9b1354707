/*
 * Asks the user to add events to a calendar and, on the yes command, gets calendar permission,
 * loads the calendar names and picks one before passing control to the view model. A single
 * calendar is chosen without asking, and several are offered in an action sheet. IsBusy is set at
 * the start and cleared on each early exit shown, and the command's can-execute check reads it.
 */
using System;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System.Threading.Tasks;
using GaldeVia.Helpers;
using GaldeVia.ViewModels;
using Xamarin.Forms;

namespace GaldeVia.Views
{
    public partial class AddCalendarEventsPage : ContentPage
    {
        AddCalendarEventsPageViewModel addCalendarEventsPageViewModel;

        public AddCalendarEventsPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            addCalendarEventsPageViewModel = new AddCalendarEventsPageViewModel();
            // The predicate reports the command as not executable while IsBusy is true.
            addCalendarEventsPageViewModel.YesButtonPressedCommand = new Command(OnYesClicked, (object source) => { return !addCalendarEventsPageViewModel.IsBusy; });
            BindingContext = addCalendarEventsPageViewModel;
        }

        private async void OnYesClicked(object source)
        {
            addCalendarEventsPageViewModel.IsBusy = true;

            if (await CalendarPermissionGrantedAsync())
            {
                await addCalendarEventsPageViewModel.GetCalendarsAsync();

                // An empty list stops the flow with an error message and clears IsBusy.
                if (addCalendarEventsPageViewModel.CalendarNames.Length == 0)
                {
                    addCalendarEventsPageViewModel.ErrorText = "No calendars are currently available";
                    addCalendarEventsPageViewModel.IsBusy = false;
                    return;
                }

                // With exactly one calendar, it is selected without prompting. IsBusy is not reset
                // here, and OnButtonPressedAsync is started without being awaited.
                if (addCalendarEventsPageViewModel.CalendarNames.Length == 1)
                {
                    addCalendarEventsPageViewModel.SelectedCalendarName = addCalendarEventsPageViewModel.CalendarNames[0];
                    addCalendarEventsPageViewModel.OnButtonPressedAsync("Yes");
                    return;
                }

                string selectedCalendarName = await DisplayActionSheet("Select Calendar to add to:", "Cancel", null, addCalendarEventsPageViewModel.CalendarNames);
                // The action sheet yields the cancel text "Cancel" or null when dismissed. Both
                // count as no selection and clear IsBusy.
                if (!String.IsNullOrEmpty(selectedCalendarName) && selectedCalendarName != "Cancel")
                {
                    addCalendarEventsPageViewModel.SelectedCalendarName = selectedCalendarName;
                    addCalendarEventsPageViewModel.OnButtonPressedAsync("Yes");
                }
                else
                {
                    addCalendarEventsPageViewModel.IsBusy = false;
                }

            }
            else
            {
                addCalendarEventsPageViewModel.IsBusy = false;
            }

        }

        /// <summary>
        /// Returns true only if the status ends as Granted. A rationale alert may come before the
        /// request, a denial other than Unknown shows an alert, and an Unknown status returns false
        /// silently.
        /// </summary>
        private async Task<bool> CalendarPermissionGrantedAsync()
        {
            try
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);

                if (status != PermissionStatus.Granted)
                {
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Calendar))
                    {
                        await DisplayAlert("Calendar Permission Required", "Move Me Out requires permission to add important dates to your calendar.\nPlease permit calendar access when requested.", "OK");                      
                    }

                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Calendar });

                    // If the result lacks the calendar entry, status keeps its earlier non-granted
                    // value.
                    if (results.ContainsKey(Permission.Calendar))
                    {
                        status = results[Permission.Calendar];
                    }
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != PermissionStatus.Unknown)
                {
                    await DisplayAlert("Calendar Permission Denied", "You will not be able to add calendar events from Move Me Out", "OK");
                }
            }
            catch (Exception exception)
            {
                // Any exception from the permission calls or alerts is logged and falls through to
                // return false.
                Debug.LogException(exception);
            }

            return false;
        }

    }
}
