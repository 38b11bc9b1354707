/*
 * Turns one company's provider details into a list of contact options, acts on whichever option is
 * tapped, and works out the booking status text for the current section. The constructor builds
 * ContactMethods once and then calls UpdateHiredContext. Tapping an option goes through the
 * SelectedItem setter into OpenContactMethod, which logs the contact through appManager, opens a
 * URI or page, and sets the popup fields. ButtonPressedCommand goes to CompanyBookPage for the
 * same company and section. Apart from SelectedItem, the properties here are plain auto-properties
 * with no change notification of their own.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GaldeVia.Data;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    /// <summary>
    /// Backs a company's detail page: builds its contact options, logs each contact, and shows
    /// whether it is already booked in this section.
    /// </summary>
    public class CompanyDetailPageViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed at construction; it picks which contact options are built, the popup wording, the
        /// status text and the section passed to the booking page.
        /// </summary>
        private ProgramSection programSection;
        /// <summary>
        /// Backing field for SelectedItem; it is non-null only while OpenContactMethod is running.
        /// </summary>
        private ContactMethodViewModel selectedItem;
        private AppManager appManager;
        /// <summary>
        /// Kept for the whole page lifetime because logging, navigation and UpdateHiredContext all
        /// read its ServiceProvider and CompanyType.
        /// </summary>
        private CompanyViewModel companyViewModel;

        public Color SectionColor { get; set; }
        public string LogoUrl { get; set; }
        public string CompanyName { get; set; }
        public string HiredText { set; get; }

        public string Headline { get; set; }
        public string HeadlineNotes { get; set; }

        /// <summary>
        /// Set only by UpdateHiredContext, and its wording depends on both the section and whether
        /// a booking exists.
        /// </summary>
        public string ButtonText { get; set; }

        public bool Hired { get; set; }

        /// <summary>
        /// ShowPopup and PopupQuestion are set together in OpenContactMethod: true with a question
        /// for phone and website, false for email and change-of-address, and untouched for Address.
        /// </summary>
        public bool ShowPopup { get; set; }

        public string PopupQuestion { get; set; }

        public ICommand ButtonPressedCommand { get; set; }

        public ObservableCollection<ContactMethodViewModel> ContactMethods { get; set; }

        /// <summary>
        /// Set at the start of every OpenContactMethod call, before the try block, so it holds the
        /// option even if opening it then throws.
        /// </summary>
        public ContactMethodViewModel LastContacted { get; set; }

        public CompanyDetailPageViewModel(CompanyViewModel companyViewModel, ProgramSection programSection)
        {
            // The Action overload is used, so any CommandParameter is ignored and every press
            // opens the booking page.
            ButtonPressedCommand = new Command(OnButtonPressed);

            this.programSection = programSection;
            this.companyViewModel = companyViewModel;
            LogoUrl = companyViewModel.LogoUrl;
            CompanyName = companyViewModel.Name;

            // This provider and type gets promotional headline and contact labels; every other
            // company gets empty strings.
            var thriftyVehicle = (companyViewModel.ServiceProvider.Name == "Thrifty") && companyViewModel.ServiceProvider.CompanyType == CompanyType.Vehicle;

            Headline = thriftyVehicle ? "Save 10% on your next rental" : "";
            HeadlineNotes = thriftyVehicle ? "Thrifty Car & Truck Rental are proud to be 100% Australian owned and operated by the NRMA, with over 170 convenient locations nationwide. To help you move out, we’re pleased to offer you 10% off when you rent a truck, van or ute with Thrifty. Simply click on the link below to save!" : "";

            appManager = AppManager.GetInstance();

            // The colour comes from the company type, not from the section.
            SectionColor = appManager.ColorManager.GetCompanyTypeColor(companyViewModel.CompanyType);

            ContactMethods = new ObservableCollection<ContactMethodViewModel>();

            // Each contact method is listed only when its detail is non-empty, in the order phone,
            // mobile, website, email, change-of-address.
            if (!String.IsNullOrEmpty(companyViewModel.ServiceProvider.Phone))
            {
                // ContactDetail is the visible text and ContactInformation is what
                // OpenContactMethod dials and logs; for phone and mobile both hold the same
                // number.
                ContactMethods.Add(new ContactMethodViewModel()
                {
                    ContactMethod = ContactMethod.Work,
                    ContactDetail = companyViewModel.ServiceProvider.Phone,
                    ContactLabel = thriftyVehicle ? "Help is available 24 / 7" : "",
                    ContactInformation = companyViewModel.ServiceProvider.Phone,
                    ImageSource = "ContactPhoneIcon.png"
                });
            }

            if (!String.IsNullOrEmpty(companyViewModel.ServiceProvider.Mobile))
            {
                ContactMethods.Add(new ContactMethodViewModel()
                {
                    ContactMethod = ContactMethod.Mobile,
                    ContactDetail = companyViewModel.ServiceProvider.Mobile,
                    ContactLabel = thriftyVehicle ? "Help is available 24 / 7" : "",
                    ContactInformation = companyViewModel.ServiceProvider.Mobile,
                    ImageSource = "ContactPhoneIcon.png"
                });
            }

            if (!String.IsNullOrEmpty(companyViewModel.ServiceProvider.Website))
            {
                // Unlike the phone entries, the visible text is fixed wording while the URL goes
                // only into ContactInformation.
                ContactMethods.Add(new ContactMethodViewModel()
                {
                    ContactMethod = ContactMethod.Website,
                    ContactDetail = $"Visit company website",
                    ContactLabel = thriftyVehicle ? "Click here to Save 10% on your rental" : "",
                    ContactInformation = companyViewModel.ServiceProvider.Website,
                    ImageSource = "ContactWebsiteIcon.png"
                });
            }

            // Plain email is offered only outside the disconnection and change-of-address
            // sections.
            if (!String.IsNullOrEmpty(companyViewModel.ServiceProvider.Email) && programSection != ProgramSection.Disconnections && programSection != ProgramSection.ChangeAddress)
            {
                ContactMethods.Add(new ContactMethodViewModel()
                {
                    ContactMethod = ContactMethod.Email,
                    ContactDetail = $"Email company",
                    ContactLabel = thriftyVehicle ? "Contact our Customer Relations Team" : "",
                    ContactInformation = companyViewModel.ServiceProvider.Email,
                    ImageSource = "ContactMailIcon.png"
                });
            }

            // In change-of-address, companies with an email, except mail, government and health
            // types, offer an in-app notification instead; that entry has no ContactInformation.
            if (!String.IsNullOrEmpty(companyViewModel.ServiceProvider.Email) && programSection == ProgramSection.ChangeAddress && companyViewModel.CompanyType != CompanyType.Mail && companyViewModel.CompanyType != CompanyType.GovernmentService && companyViewModel.CompanyType != CompanyType.HealthProviders)
            {
                ContactMethods.Add(new ContactMethodViewModel()
                {
                    ContactMethod = ContactMethod.ChangeOfAddressEmail,
                    ContactDetail = $"Leave it to us",
                    ContactLabel = $"We'll contact them on your behalf",
                    ImageSource = "MMOIcon.png"
                });
            }

            // Runs last so ButtonText, HiredText and Hired are filled before the page binds; being
            // public, it can be called again after a booking changes.
            UpdateHiredContext();
        }

        public ContactMethodViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Selecting an item acts on it immediately; OpenContactMethod then sets
                // SelectedItem back to null so the same item can be tapped again, and the null
                // pass does nothing.
                selectedItem = value;
                if (value != null)
                {
                    OpenContactMethod(value);
                }
                // When a non-null item is set, the nested null assignment inside OpenContactMethod
                // raises this notification first, and this outer call raises it again; by then
                // selectedItem is null both times, so the list ends with no selection.
                OnPropertyChanged("SelectedItem");
            }
        }

        private void OpenContactMethod(ContactMethodViewModel contactMethod)
        {
            LastContacted = contactMethod;
            try
            {
                // Any exception thrown in a case stops the rest of that case, so for phone the
                // activity is already logged and the popup already set even when the tel URI
                // fails.
                switch (contactMethod.ContactMethod)
                {
                    case ContactMethod.Mobile:
                    case ContactMethod.Work:
                        // Phone and website set a popup asking whether the user notified or hired
                        // the company, since the outcome happens outside the app.
                        ShowPopup = true;
                        PopupQuestion = GetPopupQuestion(contactMethod.ContactMethod);

                        // The log entry records the section, the company type as an int, the
                        // provider ID, the company name and a detail string such as "Work: "
                        // followed by the number.
                        appManager.SaveUserActivity(programSection.ToString(), ActivityActionType.CompanyContacted, (int)companyViewModel.CompanyType, companyViewModel.ServiceProvider.ID, companyViewModel.Name, contactMethod.ContactMethod.ToString() + ": " + contactMethod.ContactInformation);

                        // The number is reformatted before building the tel URI; a value it cannot
                        // turn into a valid URI throws and is only logged.
                        Device.OpenUri(new Uri("tel:" + StringHelpers.ReformatPhone(contactMethod.ContactInformation)));
                        break;
                    // This case can only come from the email entry, which the constructor adds
                    // only outside the disconnection and change-of-address sections.
                    case ContactMethod.Email:
                        ShowPopup = false;

                        appManager.SaveUserActivity(programSection.ToString(), ActivityActionType.CompanyContacted, (int)companyViewModel.CompanyType, companyViewModel.ServiceProvider.ID, companyViewModel.Name, contactMethod.ContactMethod.ToString() + ": " + contactMethod.ContactInformation);

                        Device.OpenUri(new Uri("mailto:" + contactMethod.ContactInformation));
                        break;
                    case ContactMethod.Website:
                        ShowPopup = true;
                        appManager.SaveUserActivity(programSection.ToString(), ActivityActionType.CompanyContacted, (int)companyViewModel.CompanyType, companyViewModel.ServiceProvider.ID, companyViewModel.Name, contactMethod.ContactMethod.ToString() + ": " + contactMethod.ContactInformation);

                        PopupQuestion = GetPopupQuestion(contactMethod.ContactMethod);   

                        // The stored website is passed through ReformatUrl before the Uri is
                        // built; a value that still cannot form a URI throws and is only logged.
                        Device.OpenUri(new Uri(StringHelpers.ReformatUrl(contactMethod.ContactInformation)));
                        break;
                    // Opens the map app with the company name and the stored address, without a
                    // popup and without an activity log entry.
                    case ContactMethod.Address:
                        AppManager.LaunchMapApp(CompanyName, contactMethod.ContactInformation);
                        break;
                    case ContactMethod.ChangeOfAddressEmail:
                        ShowPopup = false;
                        // Logged as a subsection selection rather than a company contact, and only
                        // the method name is recorded because this entry has no
                        // ContactInformation.
                        appManager.SaveUserActivity(programSection.ToString(), ActivityActionType.SubsectionSelected, (int)companyViewModel.CompanyType, companyViewModel.ServiceProvider.ID, companyViewModel.Name, contactMethod.ContactMethod.ToString());
                        appManager.ChangeOfAddressEmailData = new ChangeOfAddressEmailData() { CompanyViewModel = companyViewModel};
                        // Navigation is not awaited, so the method continues and clears the
                        // selection before the page appears.
                        Application.Current.MainPage.Navigation.PushAsync(new ChangeOfAddressIdentificationPage(companyViewModel));
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                Helpers.Debug.LogException(exception);
            }

            SelectedItem = null;
        }

        /// <summary>
        /// Builds the popup text from the method and the section, e.g. Work in Disconnections gives
        /// "You called Acme, did you notify them you are moving?"; any method other than Work or
        /// Mobile gets the website wording.
        /// </summary>
        private string GetPopupQuestion(ContactMethod contactMethod)
        {
            var context = "";
            if (contactMethod == ContactMethod.Work || contactMethod == ContactMethod.Mobile)
                context = "You called " + CompanyName;
            else
                context = "You visited " + CompanyName + "'s website";

            if (programSection == ProgramSection.Disconnections || programSection == ProgramSection.ChangeAddress)
                context += ", did you notify them you are moving?";
            else
                context += ", did you hire them?";

            return context;
        }

        public void UpdateHiredContext()
        {
            // With no provider the method returns before touching anything, so at construction
            // ButtonText and HiredText stay null and Hired stays false.
            if (companyViewModel.ServiceProvider == null)
                return;

            var sp = companyViewModel.ServiceProvider;

            var shm = ServiceHireManager.Load();

            if (shm.BookingExists(sp, programSection))
            {
                // Moving and Prepare sections deal with services, the others with contacts, which
                // sets the button wording.
                ButtonText = (programSection == ProgramSection.Moving || programSection == ProgramSection.Prepare) ? "Edit or Remove Service" : "Edit or Remove Contact";

                // The booking record is read only after BookingExists has returned true, and its
                // date, cost and contact method feed the status line.
                var shModel = shm.GetBookingInformation(sp, programSection);

                var lineOne = "";

                // For example, a change-of-address booking made through the in-app email gives
                // "CONTACTED · Email", and a Moving booking gives "BOOKED".
                if (programSection == ProgramSection.Disconnections)
                    lineOne = "DISCONNECTION";
                else if (programSection == ProgramSection.ChangeAddress)
                    lineOne = "CONTACTED" + (shModel.contactMethod == ContactMethod.ChangeOfAddressEmail ? " · Email" : "");
                else
                    lineOne = "BOOKED";


                // The date is shown with the month name, e.g. "BOOKED · 05 March 2024".
                lineOne += " · " + shModel.dateHired.ToString("dd MMMM yyyy");

                // Cost is shown only for services that are neither change-of-address nor
                // utilities, and only when above zero.
                if (!sp.IsChangeOfAddressService(programSection) && sp.IsUtilityService(programSection) == false)
                    lineOne += (shModel.cost > 0 ? "     $" + shModel.cost.ToString() : "");

                // For a Moving booking costing 150 the text is "BOOKED · ", the date, then five
                // spaces and "$150"; with a cost of 0 nothing is appended after the date.
                HiredText = lineOne;

                Hired = true;
            }
            else
            {
                // With no booking, Moving and Prepare ask for service details, and the other
                // sections show "Add".
                ButtonText = (programSection == ProgramSection.Moving || programSection == ProgramSection.Prepare) ? "Enter Service Details" : "Add";
                HiredText = "";
                Hired = false;
            }
        }

        /// <summary>
        /// Target of ButtonPressedCommand; it takes no argument, so one action serves every button
        /// bound to that command.
        /// </summary>
        public void OnButtonPressed()
        {
            this.OpenCompanyBookPage();
        }

        public void OpenCompanyBookPage()
        {
            // The push is not awaited, and this page's status text is not refreshed afterwards
            // unless UpdateHiredContext is called again.
            Application.Current.MainPage.Navigation.PushAsync(new CompanyBookPage(companyViewModel, programSection));
        }

    }
}
