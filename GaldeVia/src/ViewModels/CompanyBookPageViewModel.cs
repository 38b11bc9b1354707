/*
 * Backs a page for confirming, editing or cancelling a booking with an existing service provider
 * in one program section. The constructor copies provider details from a CompanyViewModel and asks
 * ServiceHireManager for an existing booking: if one exists its date, notes and cost are loaded
 * and Save and Remove are shown, otherwise today's date is used and Confirm and the calendar
 * tickbox are shown. Button presses route by a string parameter to create or update methods, which
 * write the booking and then add or update a calendar entry keyed on section and provider ID.
 * RemoveBookingAsync is called separately with a flag that also deletes the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using Plugin.Calendars.Abstractions;
using Xamanimation;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class CompanyBookPageViewModel : BaseViewModel
    {
        private ProgramSection programSection;
        private AppManager appManager;
        private ServiceProvider serviceProvider;
        /// <summary>
        /// Backing field for AddToCalendar, whose setter also raises a change for
        /// TickboxImageSource because the image is derived from it.
        /// </summary>
        private bool addToCalendar;

        public bool IsUserCreated => serviceProvider.IsUserCreated;

        public Color SectionColor { set; get; }

        public string CompanyName { get; set; }

        public string Phone { get; set; }

        public string Website { get; set; }

        public string LogoUrl { get; set; }

        public string DateLabelText { get; set; }

        public DateTime ServiceDate { get; set; }

        public string TickboxImageSource => AddToCalendar ? "TickboxTicked.png" : "TickboxEmpty.png";

        public bool AddToCalendar
        {
            get
            {
                return addToCalendar;
            }
            set
            {
                addToCalendar = value;

                OnPropertyChanged("AddToCalendar");
                OnPropertyChanged("TickboxImageSource");
            }
        }

        public ICommand AddToCalendarCommand { get; set; }

        public bool AddToCalendarVisible { get; set; }

        public string Notes { get; set; }

        public bool CostVisible { get; set; }

        public int Cost { get; set; }

        public string ContactProviderLabelText { get; set; }

        public bool SaveButtonVisible { get; set; }

        public bool RemoveButtonVisible { get; set; }

        public bool ConfirmButtonVisible { get; set; }

        public ServiceProvider ServiceProvider => serviceProvider;

        public ICommand ButtonPressedCommand { get; set; }

        public IList<Calendar> Calendars { get; set; }

        public Calendar Calendar { get; set; }

        public string SelectedCalendarName { get; internal set; }

        /// <summary>
        /// Rebuilt on each read in the same order as Calendars, so a picker index maps back to the
        /// same Calendar; Calendars must be assigned first or the loop throws.
        /// </summary>
        public string[] CalendarNames
        {
            get
            {
                var names = new List<string>();
                foreach (var calendar in Calendars)
                {
                    names.Add(calendar.Name);
                }
                return names.ToArray();
            }
        }

        public CompanyBookPageViewModel(CompanyViewModel companyViewModel, ProgramSection programSection)
        {
            // The can-execute check reads IsBusy at the moment it is queried.
            ButtonPressedCommand = new Command(OnButtonPressedAsync, (object o) => !IsBusy);

            serviceProvider = companyViewModel.ServiceProvider;
            this.programSection = programSection;
            LogoUrl = companyViewModel.LogoUrl;
            CompanyName = companyViewModel.Name;
            Phone = companyViewModel.ServiceProvider.Phone;
            Website = companyViewModel.ServiceProvider.Website;

            appManager = AppManager.GetInstance();

            // Colour comes from ColorManager for the company's type rather than from a per-type
            // table.
            SectionColor = appManager.ColorManager.GetCompanyTypeColor(companyViewModel.CompanyType);

            // Booking is looked up by provider and section; null means no booking exists yet.
            var booking = ServiceHireManager.Load().GetBookingInformation(companyViewModel.ServiceProvider, programSection);

            if (booking != null)
            {
                ServiceDate = booking.dateHired;
                AddToCalendarVisible = false;
                Notes = booking.notes;
                Cost = booking.cost;
                ConfirmButtonVisible = false;
                SaveButtonVisible = true;
                RemoveButtonVisible = true;
            }
            else
            {
                ServiceDate = DateTime.Now;
                AddToCalendarVisible = true;
                ConfirmButtonVisible = true;
                SaveButtonVisible = false;
                RemoveButtonVisible = false;
            }

            // Disconnections and ChangeAddress hide cost and use their own date wording; only
            // Disconnections shows a contact note.
            if (programSection == ProgramSection.Disconnections || programSection == ProgramSection.ChangeAddress)
            {
                DateLabelText = programSection == ProgramSection.Disconnections ? "Date you have scheduled disconnection for" : "Date notice provided ?";
                CostVisible = false;
                ContactProviderLabelText = programSection == ProgramSection.Disconnections ? "Note: to schedule, change or cancel a disconnection you must contact the service provider directly, Move Me Out does not currently do this on your behalf" : "";
            }
            else
            {
                DateLabelText = "What date have you arranged the service ?";
                CostVisible = true;
                ContactProviderLabelText = "Note: to schedule, change or cancel a booking you must contact the service provider directly, Move Me Out does not currently do this on your behalf";
            }

            // The tickbox always starts unticked; the calendar methods below decide from
            // CurrentUser.AddToCalendar, not from this property.
            AddToCalendar = false;
        }

        public async void OnButtonPressedAsync(object source)
        {
            // Parameter must be a string; "Remove" and unknown values do nothing here.
            switch ((string)source)
            {
                case "Confirm":
                    {
                        await CreateBookingAsync();
                        break;
                    }
                case "Save":
                    {
                        await UpdateBookingAsync();
                        break;
                    }
                case "Remove":
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        public async Task CreateBookingAsync()
        {
            try
            {
                // Reset in finally, so IsBusy clears on both success and failure.
                IsBusy = true;

                appManager.LogAction("CompanyBookPage.ConfirmBooking", "Click", $"User clicked Confirm for {serviceProvider.Name} in section {programSection.ToString()}");

                // The booking is written before the calendar step; if the calendar call throws,
                // the booking stays saved yet the failure alert is still shown.
                ServiceHireManager.Load().BookCompany(serviceProvider, programSection, ServiceDate, Cost, Notes);

                await AddOrUpdateCalendarEntryAsync();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                await Application.Current.MainPage.DisplayAlert("Booking", "Unable to save the booking at this time", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task UpdateBookingAsync()
        {
            try
            {
                IsBusy = true;

                appManager.LogAction("CompanyBookPage.EditBooking", "Click", $"User clicked Save for {serviceProvider.Name} in section {programSection.ToString()}");

                // Only user-created providers have edited name, phone and website saved; for other
                // providers those fields are ignored.
                if (serviceProvider.IsUserCreated)
                {
                    serviceProvider.Name = CompanyName;
                    serviceProvider.Phone = Phone;
                    serviceProvider.Website = Website;
                    appManager.UpdateUserServiceProvider(serviceProvider);
                }

                // Overwrites the stored booking for this provider and section with the form's
                // current date, cost and notes.
                ServiceHireManager.Load().UpdateBooking(serviceProvider, programSection, ServiceDate, Cost, Notes);

                await AddOrUpdateCalendarEntryAsync();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                await Application.Current.MainPage.DisplayAlert("Booking", "Unable to save the booking at this time", "OK");
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task RemoveBookingAsync(bool deleteCompany)
        {
            try
            {
                IsBusy = true;

                appManager.LogAction("CompanyBookPage.CancelBooking", "Click", $"User clicked Remove for {serviceProvider.Name} in section {programSection.ToString()}");

                // Cancels using the form's current values, then optionally deletes the provider
                // record.
                ServiceHireManager.Load().CancelBooking(serviceProvider, programSection, ServiceDate, Cost, Notes);

                if (deleteCompany)
                {
                    appManager.DeleteUserServiceProvider(serviceProvider);
                }

                if (programSection != ProgramSection.ChangeAddress && appManager.CurrentUser.AddToCalendar)
                {
                    await appManager.CalendarEntries.DeleteEventAsync((CalendarEntryType)programSection, serviceProvider.ID);
                }
            }
            catch (Exception exception)
            {
                // Errors are only logged here; no alert is shown, unlike create and update.
                Debug.LogException(exception);
            }
        }

        private async Task AddOrUpdateCalendarEntryAsync()
        {
            // Same condition as elsewhere: no calendar work for ChangeAddress or when the user has
            // not opted in.
            if (programSection != ProgramSection.ChangeAddress && appManager.CurrentUser.AddToCalendar)
            {
                var calEvent = new CalendarEvent
                {
                    Start = ServiceDate,
                    End = ServiceDate.AddHours(1),
                    Name = $"{serviceProvider.Name} - {serviceProvider.CompanyType.GetDescription().ToLower()}" + (programSection == ProgramSection.Disconnections ? " disconnection" : ""),
                    Description = Notes + (Cost > 0 ? $"  ${Cost.ToString()}" : ""),
                    Location = appManager.CurrentBond.PropertyAddress,
                    AllDay = true
                };

                // Entry is tied to the section and provider ID, the same pair DeleteEventAsync
                // uses to remove it.
                await appManager.CalendarEntries.AddOrUpdateAsync(new CalendarEntry(appManager.CurrentUser.CalendarID, calEvent, (CalendarEntryType)programSection, serviceProvider.ID));
            }
        }

        private async Task DeleteCalendarEntryAsync()
        {
            // Mirrors the add condition so removal targets only entries that could have been
            // created.
            if (programSection != ProgramSection.ChangeAddress && appManager.CurrentUser.AddToCalendar)
            {
                await appManager.CalendarEntries.DeleteEventAsync((CalendarEntryType)programSection, serviceProvider.ID);
            }
        }
    }
}
