/*
 * Builds the contact list for the current bond: the agency's listing agent first, then one contact
 * per hired service. It filters that list by SearchText and exposes it two ways: as a flat list
 * sorted by name, and as groups keyed by program section. Every change to SearchText rebuilds both
 * collections from scratch. Selecting a contact pushes a company page or a contact detail page,
 * then clears the selection. The constructor logs a section-selected activity and captures the
 * bond, which every later rebuild reads.
 */
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace GaldeVia.ViewModels
{
    public class ContactsPageViewModel : BaseViewModel
    {
		AppManager appManager;
		/// <summary>
		/// Captured once in the constructor. Rebuilds keep using this reference rather than
		/// re-reading CurrentBond.
		/// </summary>
		Bond bond;
        Contact selectedItem;
        string searchText;

        public ObservableCollection<Contact> Contacts { get; set; }
		public ObservableCollection<ContactGroup> ContactGroups { get; set; }

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                searchText = value;
                // Each assignment, even of the same text, reloads service hires and rebuilds both
                // collections before notifying.
                GetContactsAndGroup();
                OnPropertyChanged("SearchText");
            }
		}

        public Contact SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
                if (value != null)
                {
                    StartDetailPage(value);
                }
                OnPropertyChanged("SelectedItem");
            }
        }

        public ContactsPageViewModel()
        {
            Title = "Contacts";

            appManager = AppManager.GetInstance();
            appManager.SaveUserActivity("Contacts", Models.Enums.ActivityActionType.SectionSelected);
            bond = appManager.CurrentBond;
			
            GetContactsAndGroup();
        }

        public void OnSearchClearPressed()
        {
            // An empty string skips the filter in GetContactsAndGroup, so this restores the full
            // lists.
            SearchText = "";

            OnPropertyChanged("SearchText");
        }

        /// <summary>
        /// Returns a new, unsorted list on each call. The image falls back to the agency image when
        /// the listing agent's image URL is null or empty.
        /// </summary>
        private List<Contact> GetAllContacts()
        {
			List<Contact> contacts = new List<Contact>();

			//add agency contact
			contacts.Add(new Contact
			{
				FirstName = bond.ListingAgentFullName,
				CompanyName = bond.AgentName,
				MobilePhone = bond.ListingAgentMobile,
				WorkPhone = bond.AgentOfficePhone,
				Email = bond.ListingAgentEmail,
				Website = bond.Website,
				Address = bond.AgentOfficeAddress,
				ImageUrl = !String.IsNullOrEmpty(bond.ListingAgentImageURL) ? bond.ListingAgentImageURL : bond.AgentImageURL,
				ContactType = "AGENT",
                ContactTypeColor = appManager.ColorManager.PhoneColor,
                ProgramSection = Models.Enums.ProgramSection.Agent
			});

			// Loaded fresh on every rebuild, so newly hired services show up on the next search
			// change.
			var serviceHireManager = ServiceHireManager.Load();

			//add service providers, format somewhat differently
			foreach (ServiceHireModel service in serviceHireManager.servicesHired)
			{
				// CompanyType is copied from the provider here. StartDetailPage uses it to decide
				// which detail page opens.
				Contact newContact = new Contact
				{
					FirstName = service.serviceProvider.Name,
					WorkPhone = service.serviceProvider.Phone,
					Website = service.serviceProvider.Website,
					ContactType = service.serviceProvider.CompanyType.GetDescription().ToUpper(),
					ContactTypeColor = appManager.ColorManager.companyTypeColors[service.serviceProvider.CompanyType],
					ImageUrl = service.serviceProvider.LogoUrl,
					CompanyType = service.serviceProvider.CompanyType,
					ProgramSection = service.programSection,
					ServiceProvider = service.serviceProvider
				};

				// Providers hired under Disconnections or ChangeAddress get no Email, so their
				// contacts carry none.
				if (service.programSection != Models.Enums.ProgramSection.Disconnections && service.programSection != Models.Enums.ProgramSection.ChangeAddress)
				{
					newContact.Email = service.serviceProvider.Email;
				}

				contacts.Add(newContact);
			}

            return contacts;
        }

        private void GetContactsAndGroup()
        {
            try
            {
                List<Contact> contacts = GetAllContacts();

                if (!String.IsNullOrEmpty(searchText))
                {
                    // This is a case-insensitive substring test on FullName or CompanyName; for
                    // example, "smi" matches "Smith". A null name fails its side of the test,
                    // because the lifted comparison null >= 0 is false. Service contacts set no
                    // CompanyName, so they match only by name.
                    contacts = contacts.Where(c => c.FullName?.ToLower().IndexOf(searchText.ToLower())>=0 || c.CompanyName?.ToLower().IndexOf(searchText.ToLower()) >= 0).ToList();
                }

                // Sorting before grouping makes the groups appear in ProgramSection enum order.
                // Each group's title is the enum member's name.
                var groups =
                    contacts
                    .OrderBy(c => c.ProgramSection)
                    .GroupBy(c => c.ProgramSection)
                    .Select(c => new ContactGroup(c.Key.ToString(), c.ToList()))
                    .ToList();

                // New collection instances replace the old ones. The notifications at the end are
                // what make bound views pick up the new instances.
                ContactGroups = new ObservableCollection<ContactGroup>(groups);

                Contacts = new ObservableCollection<Contact>();

                foreach (Contact c in contacts.OrderBy(c => c.FullName))
                {
                    Contacts.Add(c);
                }

                OnPropertyChanged("ContactGroups");
                OnPropertyChanged("Contacts");
            }
            catch(Exception ex)
            {
                // On any exception the previous collections and notifications stay as they were.
                Helpers.Debug.LogException(ex);
            }
        }

        async void StartDetailPage(Contact contact)
        {
            // Service contacts carry their provider's CompanyType and open CompanyDetailPage. A
            // contact whose CompanyType is not above Default, such as the agent contact, which
            // sets none, opens ContactDetailPage.
            if (contact.CompanyType > Models.Enums.CompanyType.Default)
            {
                CompanyViewModel cvm = new CompanyViewModel(contact.ServiceProvider, contact.ProgramSection);
                await Application.Current.MainPage.Navigation.PushAsync(new Views.CompanyDetailPage(cvm, contact.ProgramSection));
            }
            else
            {
                Views.ContactDetailPage cdp = new Views.ContactDetailPage(contact);
                await Application.Current.MainPage.Navigation.PushAsync(cdp); 
            }            
            
            // This runs only after the push completes. The null assignment skips navigation in the
            // setter.
            SelectedItem = null;
        }
    }
}
