/*
 * Drives a settings page where the user ticks whether key dates go into a device calendar and
 * picks which calendar to use. The tick state starts from the current user's saved choice; when it
 * is on, the constructor starts a background lookup of the saved calendar's name. Ticking the box
 * loads the editable calendars and raises AddToCalendarTicked; tapping the name while the box is
 * ticked raises the event again without reloading. The save button writes the choice to the
 * current user, then either stores the calendar and adds events or deletes all events, and pops
 * the page. CalendarPermissionGrantedAsync is checked before every calendar call and reports
 * refusals through CalendarErrorText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class ApplicationSettingsPageViewModel : BaseViewModel
    {
        AppManager appManager;

        private bool addToCalendar;
        private string selectedCalendarName;
        private string calendarErrorText;

        /// <summary>
        /// Starts as an empty list so CalendarNames can be read before any calendars load;
        /// GetCalendarsAsync replaces it only when permission is granted.
        /// </summary>
        public IList<Calendar> Calendars { get; set; }

        public string[] CalendarNames
        {
            get
            {
                // Names follow Calendars order, and the array is empty until calendars are loaded.
                List<string> names = new List<string>();
                foreach (Calendar calendar in Calendars)
                {
                    names.Add(calendar.Name);
                }
                return names.ToArray();
            }
        }

        public string SelectedCalendarName
        {
            get
            {
                return selectedCalendarName;
            }
            set
            {
                selectedCalendarName = value;
                OnPropertyChanged("SelectedCalendarName");
            }
        }

        public bool AddToCalendar
        {
            get
            {
                return addToCalendar;
            }
            set
            {
                // Setting the flag also notifies CalendarTickboxImageSource, because that image is
                // derived from it.
                addToCalendar = value;
                OnPropertyChanged("AddToCalendar");
                OnPropertyChanged("CalendarTickboxImageSource");
            }
        }

        public string CalendarTickboxImageSource
        {
            get
            {
                // For example, with addToCalendar false the empty box image is returned; one press
                // of AddToCalendarCommand flips it and the ticked image is returned.
                if (!addToCalendar)
                {
                    return "TickboxEmpty.png";
                }
                return "TickboxTicked.png";
            }
        }

        public string CalendarErrorText
        {
            get
            {
                return calendarErrorText;
            }
            set
            {
                calendarErrorText = value;
                OnPropertyChanged("CalendarErrorText");
            }
        }

        public string CalendarName { get; set; }
        public ICommand AddToCalendarCommand { get; set; }

        public ICommand ButtonPressedCommand { get; set; }

        public ICommand CalendarNameTappedCommand { get; set; }

        /// <summary>
        /// Raised with an empty-string sender and EventArgs.Empty, either after ticking the box or
        /// on tapping the name while the box is ticked.
        /// </summary>
        public event EventHandler AddToCalendarTicked;

        public ApplicationSettingsPageViewModel()
        {
            Title = "Application Settings";
            AddToCalendarCommand = new Command(OnAddToCalendarPressed, (source) =>
            {
                return !IsBusy;
            });
            ButtonPressedCommand = new Command(OnButtonPressedAsync, (source) =>
            {
                return !IsBusy;
            });
            CalendarNameTappedCommand = new Command(OnCalendarNameTapped, (source) =>
            {
                return !IsBusy;
            });
            appManager = AppManager.GetInstance();
            // Seeds the tick from the stored preference; assigning through the property also
            // raises both change notifications.
            AddToCalendar = appManager.CurrentUser.AddToCalendar;
            Calendars = new List<Calendar>();
            if (AddToCalendar)
            {
                // Not awaited: the constructor returns at once, and SelectedCalendarName is filled
                // in later through its change notification.
                GetCalendarNameAsync();
            }
        }

        public async Task GetCalendarsAsync()
        {
            // Without permission Calendars is left unchanged, so a later name lookup against it
            // can find nothing.
            if (await CalendarPermissionGrantedAsync())
            {
                Calendars = await CrossCalendars.Current.GetCalendarsAsync();
                Calendars = Calendars.Where(c => c.CanEditEvents == true).ToList();
            }
        }

        private async void OnAddToCalendarPressed(object source)
        {
            // Unticking only flips the flag; calendars are loaded and the event raised only when
            // the box becomes ticked.
            AddToCalendar = !AddToCalendar;
            if (addToCalendar)
            {
                await GetCalendarsAsync();
                AddToCalendarTicked?.Invoke("", EventArgs.Empty);
            }
        }

        private void OnCalendarNameTapped(object source)
        {
            if (addToCalendar)
            {
                AddToCalendarTicked?.Invoke("", EventArgs.Empty);
            }
        }
        private async void OnButtonPressedAsync(object source)
        {
            try
            {
                IsBusy = true;
                // The in-memory choice is copied to the user first, in both branches, before
                // anything is saved.
                appManager.CurrentUser.AddToCalendar = addToCalendar;
                if (addToCalendar)
                {
                    if (await CalendarPermissionGrantedAsync())
                    {
                        // Reloaded here because a page opened with the box already ticked has
                        // loaded no calendars; without this step the name lookup below would
                        // always fail.
                        await GetCalendarsAsync();
                        // Takes the first calendar with the exact selected name; null when nothing
                        // is selected or the name no longer exists, which shows an error and stops
                        // before saving.
                        var calendar = Calendars.Where(c => c.Name == SelectedCalendarName).FirstOrDefault();
                        if (calendar == null)
                        {
                            CalendarErrorText = "Unable to select calendar at this time";
                            IsBusy = false;
                            return;
                        }
                        appManager.CurrentUser.CalendarID = calendar.ExternalID;
                        await appManager.SaveUserPrefsAsync();
                        await appManager.CalendarEntries.AddStandardEventsAsync();
                        await appManager.CalendarEntries.AddCompanyEventsAsync();
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                    }
                    else
                    {
                        // Permission was not granted; any message comes from the permission check,
                        // so only the busy flag is cleared here.
                        IsBusy = false;
                    }
                }
                else
                {
                    // Opting out saves first, then removes every existing event before returning
                    // to the previous page.
                    await appManager.SaveUserPrefsAsync();
                    await appManager.CalendarEntries.DeleteAllEventsAsync();
                    await Xamarin.Forms.Application.Current.MainPage.Navigation.PopAsync();
                }

            }
            catch (Exception exe)
            {
                Debug.LogException(exe);
                CalendarErrorText = "Unable to save your calendar choice at this time";
                IsBusy = false;
            }
        }

        private async void GetCalendarNameAsync()
        {
            // Also re-checks the user's stored flag; calendar?.Name leaves the selection null when
            // the stored ID matches no calendar.
            if (await CalendarPermissionGrantedAsync() && appManager.CurrentUser.AddToCalendar)
            {
                var calendar = await CrossCalendars.Current.GetCalendarByIdAsync(appManager.CurrentUser.CalendarID);
                SelectedCalendarName = calendar?.Name;
            }
        }

        private async Task<bool> CalendarPermissionGrantedAsync()
        {
            try
            {
                // Asks the platform for the current status first, and requests permission only
                // when it is not already granted.
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Calendar);
                if (status != PermissionStatus.Granted)
                {
                    // The rationale message is set before the request, so the reason is already on
                    // screen when the prompt appears.
                    if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Calendar))
                    {
                        CalendarErrorText = "Move Me Out requires permission to add important dates to your calendar";
                    }

                    var newStatus = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Calendar);

                    // The request returns a dictionary; if it has no calendar entry, the original
                    // status is kept and evaluated below.
                    if (newStatus.ContainsKey(Permission.Calendar))
                    {
                        status = newStatus[Permission.Calendar];
                    }
                }

                if (status == PermissionStatus.Granted)
                {
                    return true;
                }
                else if (status != PermissionStatus.Unknown)
                {
                    // For example, Denied after the request sets this message and returns false,
                    // while Unknown returns false with no message.
                    CalendarErrorText = "Move Me Out requires permission to add important dates to your calendar";
                }
            }
            catch (Exception exe)
            {
                // Plugin failures are logged and treated as not granted.
                Debug.LogException(exe);
            }
            return false;
        }
    }
}
