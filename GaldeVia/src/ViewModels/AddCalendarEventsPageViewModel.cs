/*
 * Backs a page that asks whether to put key move dates into a device calendar, and shows the
 * inspection, key-return and move-out dates from the current bond held by the shared AppManager.
 * GetCalendarsAsync must finish before CalendarNames is read or "Yes" is pressed, because
 * Calendars stays null until then. "Yes" stores the chosen calendar's external ID on the current
 * user, saves preferences, adds standard and company events and pushes a WelcomePage. "No" saves
 * the opt-out, deletes all events and pushes the same page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using GaldeVia.Helpers;
using GaldeVia.Models;
using Plugin.Calendars;
using Plugin.Calendars.Abstractions;
using GaldeVia.Models.Enums;

namespace GaldeVia.ViewModels
{
    public class AddCalendarEventsPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The shared instance is fetched in the constructor; every date getter and the button
        /// handler read the current bond and user through it.
        /// </summary>
        AppManager appManager;

        private string errorText;

        /// <summary>
        /// Null until GetCalendarsAsync runs; after that it holds only the calendars whose events
        /// can be edited.
        /// </summary>
        public IList<Calendar> Calendars { get; set; }

        /// <summary>
        /// On "Yes" this is matched by exact name against Calendars; it is set without change
        /// notification, so the view is not told of later updates.
        /// </summary>
        public string SelectedCalendarName { get; internal set; }

        public Calendar Calendar { get; set; }

        public string[] CalendarNames
        {
            get
            {
                // Names are projected in list order, so index N of the returned array names the
                // same calendar as Calendars[N].
                List<string> names = new List<string>();
                foreach (Calendar calendar in Calendars)
                {
                    names.Add(calendar.Name);
                }
                return names.ToArray();
            }
        }

        public string InspectionDateText
        {
            get
            {
                string dateText = "";
                try
                {
                    // The date is shown only when it differs from the fixed DateTime the code
                    // treats as unset and the bond allows sharing it; otherwise the text stays
                    // empty, which hides the row through InspectionDateVisible.
                    if (appManager.CurrentBond.InspectionDate != new DateTime(2000, 1, 1) && appManager.CurrentBond.ShareInspectionDate)
                    {
                        dateText = appManager.CurrentBond.InspectionDate.ToString("dd MMM yyyy");
                    }
                }
                catch (Exception exe)
                {
                    Debug.LogException(exe);
                    // A failure such as a missing current bond yields "Not Available", which is
                    // non-empty, so the row stays visible.
                    dateText = "Not Available";
                }
                return dateText;
            }
        }

        public bool InspectionDateVisible
        {
            get
            {
                // True whenever the text is non-empty, including the "Not Available" fallback.
                return !string.IsNullOrEmpty(InspectionDateText);
            }
        }

        public string KeyReturnDateText
        {
            get
            {
                // Unlike the inspection date, there is no unset check here: any stored value is
                // formatted, and only an exception yields "Not Available".
                try
                {
                    DateTime date = appManager.CurrentBond.KeyReturnDate;
                    return date.ToString("dd MMM yyyy");
                }
                catch (Exception exe)
                {
                    Debug.LogException(exe);
                }
                return "Not Available";
            }
        }

        public string MoveOutDateText
        {
            get
            {
                try
                {
                    // Same pattern as KeyReturnDateText, with no unset check on the stored date.
                    DateTime date = appManager.CurrentBond.MoveOutDate;
                    return date.ToString("dd MMM yyyy");
                }
                catch (Exception exe)
                {
                    Debug.LogException(exe);
                }
                return "Not Available";
            }
        }

        public string ErrorText
        {
            get
            {
                return errorText;
            }
            set
            {
                errorText = value;
                // Raises change notification so a bound error label refreshes when the handler
                // clears or sets a message.
                OnPropertyChanged("ErrorText");
            }
        }
        public ICommand ButtonPressedCommand { get; set; }

        public ICommand YesButtonPressedCommand { get; set; }

        public AddCalendarEventsPageViewModel()
        {
            // The command reports that it cannot execute while IsBusy is true; the handler sets
            // IsBusy for the length of its awaited work.
            ButtonPressedCommand = new Command(OnButtonPressedAsync, (source) =>
            {
                return !IsBusy;
            });
            appManager = AppManager.GetInstance();
        }

        public async void OnButtonPressedAsync(object source)
        {
            try
            {
                // A non-string parameter throws here and lands in the catch, which shows the save
                // error; any string other than "Yes" or "No" only clears ErrorText.
                string buttonPressed = (string)source;
                ErrorText = "";
                switch (buttonPressed)
                {
                    case "Yes":
                        IsBusy = true;
                        // The flag is set in memory before the calendar lookup; if no calendar
                        // matches, this branch saves no preferences.
                        appManager.CurrentUser.AddToCalendar = true;
                        // Takes the first name match, so two calendars sharing a name resolve to
                        // whichever comes first in Calendars.
                        var calendar = Calendars.Where(c => c.Name == SelectedCalendarName).FirstOrDefault();
                        if (calendar == null)
                        {
                            ErrorText = "Unable to select calendar at this time";
                            IsBusy = false;
                            break;
                        }
                        // The external ID is stored on the user before preferences are saved, so
                        // the saved preferences include the chosen calendar before any events are
                        // added.
                        appManager.CurrentUser.CalendarID = calendar.ExternalID;
                        await appManager.SaveUserPrefsAsync();
                        await appManager.CalendarEntries.AddStandardEventsAsync();
                        await appManager.CalendarEntries.AddCompanyEventsAsync();
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.WelcomePage());
                        IsBusy = false;
                        break;
                    case "No":
                        IsBusy = true;
                        appManager.CurrentUser.AddToCalendar = false;
                        await appManager.SaveUserPrefsAsync();
                        // Opting out removes every existing event, and only after the choice has
                        // been saved.
                        await appManager.CalendarEntries.DeleteAllEventsAsync();
                        await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new Views.WelcomePage());
                        IsBusy = false;
                        break;
                }
            }
            catch (Exception exe)
            {
                // Any failure in the awaited steps, navigation included, ends here: the message is
                // shown and IsBusy is cleared so the command can run again.
                Debug.LogException(exe);
                ErrorText = "Unable to save your calendar choice at this time";
                IsBusy = false;
            }
        }

        public async Task GetCalendarsAsync()
        {
            // Fetches all device calendars, then keeps only those whose events can be edited; no
            // permission check is made here.
            Calendars = await CrossCalendars.Current.GetCalendarsAsync();
            Calendars = Calendars.Where(c => c.CanEditEvents == true).ToList();
        }
    }
}
