/*
 * Backs a form for adding the user's own company under one program section. The constructor
 * receives the allowed company types, builds a one-line display list from their descriptions, and
 * picks the date label, cost visibility and provider note from the section.
 * CompanyTypeSelectedIndex, set by SetCompanyTypeDefault or from outside, indexes the same list
 * that AddOrganisation reads, so both must keep its order. Adding saves the provider, books it
 * through ServiceHireManager, may add a calendar entry, and then messages the company list to
 * switch tabs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using Plugin.Calendars.Abstractions;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class CompanyAddPageViewModel : BaseViewModel
    {
        private ProgramSection programSection;
        private AppManager appManager;
        /// <summary>
        /// Order matters: CompanyTypes and CompanyTypeSelectedIndex are both positions in this
        /// list.
        /// </summary>
        private List<CompanyType> companyTypes;

        public ObservableCollection<string> CompanyTypes { set; get; }

        public CompanyType CompanyType { get; set; }
        /// <summary>
        /// -1 means nothing selected; AddOrganisation indexing with -1 throws, which its catch logs
        /// before clearing IsBusy.
        /// </summary>
        int companyTypeSelectedIndex = -1;
        public int CompanyTypeSelectedIndex
        {
            set
            {
                // Change notification is raised only when the value actually differs.
                if (companyTypeSelectedIndex != value)
                {
                    companyTypeSelectedIndex = value;
                    OnPropertyChanged("CompanyTypeSelectedIndex");
                }
            }
            get { return companyTypeSelectedIndex; }
        }

        /// <summary>
        /// This, SectionColor and ImageSource follow the CompanyType passed to the constructor, not
        /// the currently selected index.
        /// </summary>
        public string CompanyTypeText => CompanyType.GetDescription();

        /// <summary>
        /// The type picker is shown only when more than one type is on offer.
        /// </summary>
        public bool IsCompanyTypeVisible => companyTypes.Count > 1;

        public string CompanyName { get; set; }

        public string Phone { get; set; }

        public string Website { get; set; }

        public string DateLabelText { get; set; }

        public DateTime ServiceDate { get; set; }

        public string Notes { get; set; }

        public bool CostVisible { get; set; }

        public int Cost { get; set; }

        public string ContactProviderLabelText { get; set; }

        /// <summary>
        /// Looked up on every read from AppManager's CompanyTypes table, keyed by CompanyType.
        /// </summary>
        public Color SectionColor => appManager.CompanyTypes[CompanyType].BackgroundColor;

        public string ImageSource => appManager.CompanyTypes[CompanyType].ImageSource;

        public ICommand ButtonPressedCommand { set; get; }

        public CompanyAddPageViewModel(ProgramSection programSection, List<CompanyType> companyTypes, CompanyType companyType)
        {
            this.programSection = programSection;
            this.companyTypes = companyTypes;

            CompanyType = companyType;

            CompanyTypes = new ObservableCollection<string>();
            foreach (var c in companyTypes)
            {
                // Newlines in descriptions become spaces so each fits on one picker row.
                CompanyTypes.Add(c.GetDescription().Replace("\n", " "));
            }

            ButtonPressedCommand = new Command(OnButtonPressed);

            Title = "Add Company";

            ServiceDate = DateTime.Now;

            appManager = AppManager.GetInstance();

            // Disconnections and ChangeAddress hide the cost field and get their own date wording;
            // only Disconnections shows a contact note, ChangeAddress gets an empty one.
            if (programSection == ProgramSection.Disconnections || programSection == ProgramSection.ChangeAddress)
            {
                DateLabelText = programSection == ProgramSection.Disconnections ? "Date you have scheduled disconnection for" : "Date notice provided ?";
                CostVisible = false;
                ContactProviderLabelText = programSection == ProgramSection.Disconnections ? "Note: to schedule, change or cancel a disconnection you must contact the service provider directly" : "";
            }
            else
            {
                DateLabelText = "What date have you arranged the service ?";
                CostVisible = true;
                ContactProviderLabelText = "Note: to schedule, change or cancel a booking you must contact the service provider directly";
            }
        }

        public async void OnButtonPressed(object source)
        {
            // The command parameter must be a string; only "Add" does anything, other values are
            // ignored.
            switch ((string)source)
            {
                case "Add":
                    {
                        await AddOrganisation();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Saves the company, records the booking, optionally adds a calendar entry, then asks the
        /// list to switch to the new company's tab. Exceptions are logged and clear IsBusy.
        /// </summary>
        public async Task AddOrganisation()
        {
            try
            {
                IsBusy = true;

                appManager.LogAction("CompanyAddPage.AddOrganisation", "Click", $"User clicked Add for {CompanyName} in section {programSection.ToString()}");

                // Both the company type and its logo come from the selected index, so they can
                // differ from the CompanyType property used for the page colour.
                var sp = new ServiceProvider
                {
                    CompanyType = companyTypes.ToArray()[CompanyTypeSelectedIndex],
                    Name = CompanyName,
                    Phone = Phone,
                    Website = Website,
                    LogoUrl = appManager.CompanyTypes[companyTypes.ToArray()[CompanyTypeSelectedIndex]].ImageSource
                };

                appManager.AddUserServiceProvider(sp);

                // The booking records the form's date, cost and notes against the new provider and
                // the section.
                ServiceHireManager.Load().BookCompany(sp, programSection, ServiceDate, Cost, Notes);

                // Skipped for ChangeAddress or when the user has not opted into calendar entries;
                // the section enum is cast to CalendarEntryType, so their numeric values must line
                // up.
                if (programSection != ProgramSection.ChangeAddress && appManager.CurrentUser.AddToCalendar)
                {
                    var calEvent = new CalendarEvent
                    {
                        Start = ServiceDate,
                        End = ServiceDate.AddHours(1),
                        Name = sp.Name,
                        Description = $"Company Selected",
                        Location = appManager.CurrentBond.PropertyAddress,
                        AllDay = true
                    };

                    await appManager.CalendarEntries.AddOrUpdateAsync(new CalendarEntry(appManager.CurrentUser.CalendarID, calEvent, (CalendarEntryType)programSection, sp.ID));
                }

                // Sent with appManager as sender and the chosen type as payload, which the list
                // uses to select the matching tab.
                MessagingCenter.Send(appManager, "ChangeCompanyListTab", sp.CompanyType);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                IsBusy = false;
            }
        }

        public void SetCompanyTypeDefault()
        {
            // Linear search by position; if CompanyType is not in the list the selected index is
            // left unchanged.
            var i = 0;
            foreach (var c in companyTypes)
            {
                if (c == CompanyType)
                {
                    CompanyTypeSelectedIndex = i;
                    return;
                }
                i += 1;
            }
        }
    }
}
