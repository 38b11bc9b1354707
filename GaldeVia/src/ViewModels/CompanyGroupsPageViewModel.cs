/*
 * Builds the grouped service menu for the disconnection or change-of-address section and runs a
 * company search over it. The constructor records the section, GetServices builds that section's
 * sorted group list, and UpdateContactedServices then marks each group with saved booking state
 * from ServiceHireManager, so the groups must exist before that update runs. Typing search text or
 * toggling the contacted filter reruns GetCompanies, which fills CompanySearchItems. Choosing a
 * group or a search result logs the choice through AppManager, pushes the next page on the main
 * navigation stack and clears the selection again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using GaldeVia.Views;
using Xamarin.Forms;

namespace GaldeVia.ViewModels {
    class CompanyGroupsPageViewModel : BaseViewModel {
        private AppManager appManager;
        private ProgramSection programSection;
        /// <summary>
        /// Changed only by OnContactedFilterPressed. When true, searches keep only companies with a
        /// saved booking for this section, and the search counts as active even with empty text.
        /// </summary>
        private bool isContactedFilterActive = false;
        /// <summary>
        /// Backing text for SearchText; null or empty means no text filter is applied.
        /// </summary>
        private string searchText;

        /// <summary>
        /// The bound image name follows the contacted filter, so OnContactedFilterPressed raises
        /// this property's change notification whenever it flips the flag.
        /// </summary>
        public string ContactedIconSource {
            get {
                return isContactedFilterActive ? "Filter.png" : "FilterGrey.png";
            }
        }

        public ObservableCollection<CompanyGroupItem> CompanyGroupItems { get; set; }
        public ObservableCollection<CompanyViewModel> CompanySearchItems { get; set; }

        /// <summary>
        /// Each assignment reruns the search before notifying, so the results already match the new
        /// text when SearchText changes. SearchIsActive and SearchIsNotActive are raised too
        /// because both are derived from the text.
        /// </summary>
        public string SearchText {
            get {
                return searchText;
            }
            set {
                searchText = value;
                GetCompanies();
                OnPropertyChanged("SearchText");
                OnPropertyChanged("SearchIsActive");
                OnPropertyChanged("SearchIsNotActive");
            }
        }


        /// <summary>
        /// True when either filter narrows the results; for example, an empty box with the
        /// contacted filter on still counts as active.
        /// </summary>
        public bool SearchIsActive {
            get {
                return !string.IsNullOrEmpty(searchText) || isContactedFilterActive;
            }
        }

        /// <summary>
        /// Inverse flag for bindings that need the opposite condition.
        /// </summary>
        public bool SearchIsNotActive {
            get {
                return !SearchIsActive;
            }
        }

        private CompanyGroupItem selectedItem;
        /// <summary>
        /// Setting a group starts navigation to its company list. ProcessItem later sets this back
        /// to null, which re-enters the setter but skips processing, so selecting the same group
        /// again still registers as a change.
        /// </summary>
        public CompanyGroupItem SelectedItem {
            get {
                return selectedItem;
            }
            set {
                selectedItem = value;
                if(value != null) ProcessItem(value);
                OnPropertyChanged("SelectedItem");
            }
        }

        private CompanyViewModel selectedCompanyItem;
        /// <summary>
        /// Works like SelectedItem, but for search results, and opens the company detail page
        /// instead of a company list.
        /// </summary>
        public CompanyViewModel SelectedCompanyItem {
            get {
                return selectedCompanyItem;
            }
            set {
                selectedCompanyItem = value;
                if(value != null) ProcessCompanyItem(value);
                OnPropertyChanged("SelectedCompanyItem");
            }
        }

        public ICommand ContactedFilterCommand { get; set; }

        /// <summary>
        /// Title first gets the section's description. GetServices then overrides it with a fixed
        /// title for the two sections it builds groups for.
        /// </summary>
        public CompanyGroupsPageViewModel(ProgramSection programSection) {
            ContactedFilterCommand = new Command(OnContactedFilterPressed);
            Title = programSection.GetDescription();
            this.programSection = programSection;
            appManager = AppManager.GetInstance();
            GetServices();
        }

        /// <summary>
        /// Only Disconnections and ChangeAddress build a group list. UpdateContactedServices
        /// iterates CompanyGroupItems, so it relies on one of the two setup methods having assigned
        /// it.
        /// </summary>
        public void GetServices() {
            switch(programSection) {
            case ProgramSection.Disconnections:
                SetupDisconnectionServices();
                Title = "Disconnections";
                break;
            case ProgramSection.ChangeAddress:
                SetupChangeAddressServices();
                Title = "Change Of Address";
                break;
            }
            UpdateContactedServices();
        }


        /// <summary>
        /// Each disconnection group maps to a single company type, which UpdateContactedServices
        /// uses to look up one booking per group.
        /// </summary>
        public void SetupDisconnectionServices() {
            #region Setup Group Items
            CompanyGroupItems = new ObservableCollection<CompanyGroupItem>();

            //Phone
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Phone,
                CompanyTypes = new List<CompanyType>() { CompanyType.Phone },
                Title = CompanyType.Phone.GetDescription().ToUpper(),
                ImageSource = "PhoneGroupIcon.png",
                BackgroundColor = appManager.ColorManager.PhoneColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7")
            });
            //Internet
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Internet,
                CompanyTypes = new List<CompanyType>() { CompanyType.Internet },
                Title = CompanyType.Internet.GetDescription().ToUpper(),
                ImageSource = "InternetGroupIcon.png",
                BackgroundColor = appManager.ColorManager.InternetColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7")
            });
            //Pay TV
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.PayTV,
                CompanyTypes = new List<CompanyType>() { CompanyType.PayTV },
                Title = CompanyType.PayTV.GetDescription().ToUpper(),
                ImageSource = "PayTvGroupIcon.png",
                BackgroundColor = appManager.ColorManager.PayTVColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7")
            });
            //Power
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Power,
                CompanyTypes = new List<CompanyType>() { CompanyType.Power },
                Title = CompanyType.Power.GetDescription().ToUpper(),
                ImageSource = "PowerGroupIcon.png",
                BackgroundColor = appManager.ColorManager.ElectricityColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7")
            });
            //Gas
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Gas,
                CompanyTypes = new List<CompanyType>() { CompanyType.Gas },
                Title = CompanyType.Gas.GetDescription().ToUpper(),
                ImageSource = "GasGroupIcon.png",
                BackgroundColor = appManager.ColorManager.GasColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7")
            });
            //Water
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Water,
                CompanyTypes = new List<CompanyType>() { CompanyType.Water },
                Title = CompanyType.Water.GetDescription().ToUpper(),
                ImageSource = "WaterGroupIcon.png",
                BackgroundColor = appManager.ColorManager.WaterColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7")
            });

            // The list is rebuilt in title order, so the display order follows the uppercased
            // descriptions rather than the order in which the groups were added.
            CompanyGroupItems = new ObservableCollection<CompanyGroupItem>(CompanyGroupItems.OrderBy(c => c.Title));
            #endregion
        }

        /// <summary>
        /// Resets every group to its defaults and then reapplies saved progress. Running it again
        /// after a booking changes therefore shows the new state instead of stacking text.
        /// </summary>
        public void UpdateContactedServices() {
            var serviceHire = ServiceHireManager.Load();

            //Update services
            foreach(var item in CompanyGroupItems) {
                // Start from the untouched state; a group with no booking keeps its default
                // comment and colour.
                item.Comment = item.DefaultComment;
                item.SelectedCompanyName = "";
                item.CommentColor = Color.FromHex("#B5B6B7");
                // Change of address keeps the guidance text its group was built with.
                if(programSection != ProgramSection.ChangeAddress)
                    item.SelectedComment = "";

                // Change-of-address groups cover several types, so contacts are summed across
                // them. For the insurance group, two health insurers and one pet insurer contacted
                // give "3 COMPANIES CONTACTED" in the colour also used for completed items; a sum
                // of zero leaves the default comment.
                if(programSection == ProgramSection.ChangeAddress) {
                    var numCompaniesContacted = 0;
                    foreach(var companyType in item.CompanyTypes) {
                        var newContactedCompaniesCount = serviceHire.CountServicesHired(companyType, programSection);
                        numCompaniesContacted += newContactedCompaniesCount;
                    }
                    var displayContactedCompaniesCount = numCompaniesContacted > 0;
                    if(displayContactedCompaniesCount) {
                        item.Comment = numCompaniesContacted.ToString() + " COMPANIES CONTACTED";
                        item.CommentColor = Color.FromHex("#13B5AF");
                    }
                } else {
                    // Disconnection groups have one type, so the single booking for it supplies
                    // the provider name, "COMPLETED" and the hire date. The date is written as a
                    // two-digit day, the full month name and a four-digit year in the current
                    // culture.
                    ServiceHireModel booking = null;
                    booking = serviceHire.GetBookingInformation(item.CompanyType, programSection);
                    if(booking != null) {
                        item.SelectedCompanyName = booking.serviceProvider.Name;
                        item.Comment = "COMPLETED";
                        item.CommentColor = Color.FromHex("#13B5AF");
                        item.SelectedComment = "Disconnection date: " + booking.dateHired.ToString("dd MMMM yyyy");
                    }
                }
                    
            }

            //Update Search Items
            if(CompanySearchItems?.Count > 0) {
                // Search results already on screen are refreshed in place. A fresh
                // CompanyViewModel recomputes the booking-based fields, and only those three
                // values are copied back, so the existing items keep their positions. A null or
                // empty list makes the null-conditional count comparison false, and this step is
                // skipped.
                foreach(var companyItem in CompanySearchItems) {
                    var company = new CompanyViewModel(companyItem.ServiceProvider, programSection);
                    companyItem.SelectedComment = company.SelectedComment;
                    companyItem.SelectedCost = company.SelectedCost;
                    companyItem.SelectedDate = company.SelectedDate;
                }
                OnPropertyChanged("CompanySearchItems");
            }
        }


        /// <summary>
        /// Each change-of-address group lists every company type it covers in CompanyTypes.
        /// CompanyType holds the first of them, and ProcessItem passes both to the company list
        /// page. SelectedComment carries fixed guidance text, which UpdateContactedServices leaves
        /// in place for this section.
        /// </summary>
        public void SetupChangeAddressServices() {

            #region Setup Group Items
            CompanyGroupItems = new ObservableCollection<CompanyGroupItem>();

            //Mail
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Mail,
                CompanyTypes = new List<CompanyType>() { CompanyType.Mail },
                Title = CompanyType.Mail.GetDescription().ToUpper(),
                ImageSource = "MailIcon.png",
                BackgroundColor = appManager.ColorManager.MailColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7"),
                SelectedComment = "Sign up to a redirection service by Australia Post"
            });
            //Government
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.GovernmentService,
                CompanyTypes = new List<CompanyType>() { CompanyType.GovernmentService, CompanyType.LocalCouncil },
                Title = "GOVERNMENT",
                ImageSource = "GovernmentIcon.png",
                BackgroundColor = appManager.ColorManager.GovernmentColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7"),
                SelectedComment = "Update the address of your driver license, Medicare and other government services"
            });
            //Financial
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Bank,
                CompanyTypes = new List<CompanyType>() { CompanyType.Bank, CompanyType.Superannuation },
                Title = "FINANCIAL",
                ImageSource = "FinancialIcon.png",
                BackgroundColor = appManager.ColorManager.FinancialColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7"),
                SelectedComment = "Inform your financial services of your change of address"
            });
            //Insurance
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.HealthInsurance,
                CompanyTypes = new List<CompanyType>() { CompanyType.HealthInsurance, CompanyType.LifeInsurance, CompanyType.VehicleInsurance, CompanyType.HouseInsurance, CompanyType.PetInsurance },
                Title = "INSURANCE",
                ImageSource = "InsuranceIcon.png",
                BackgroundColor = appManager.ColorManager.InsuranceColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7"),
                SelectedComment = "Inform your insurance providers of your change of address"
            });
            //Health
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.HealthProviders,
                CompanyTypes = new List<CompanyType>() { CompanyType.HealthProviders },
                Title = "HEALTH",
                ImageSource = "HealthIcon.png",
                BackgroundColor = appManager.ColorManager.HealthColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7"),
                SelectedComment = "Inform your health providers of your change of address"
            });
            //Communications
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.Phone,
                CompanyTypes = new List<CompanyType>() { CompanyType.Phone, CompanyType.PayTV, CompanyType.Internet },
                Title = "COMMUNICATIONS",
                ImageSource = "CommunicationsIcon.png",
                BackgroundColor = appManager.ColorManager.CommunicationsColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7"),
                SelectedComment = "Inform your phone, pay tv, and internet providers of your change of address"
            });
            //Memberships
            CompanyGroupItems.Add(new CompanyGroupItem() {
                CompanyType = CompanyType.RoadsideAssist,
                CompanyTypes = new List<CompanyType>() { CompanyType.RoadsideAssist, CompanyType.Ambulance, CompanyType.OtherMembership },
                Title = "MEMBERSHIPS",
                ImageSource = "MembershipsIcon.png",
                BackgroundColor = appManager.ColorManager.MembershipsColor,
                DefaultComment = "SELECT YOUR SUPPLIER",
                CommentColor = Color.FromHex("#B5B6B7"),
                SelectedComment = "Inform your membership providers of your change of address"
            });

            // Sorting by title puts COMMUNICATIONS before FINANCIAL even though it is added later.
            CompanyGroupItems = new ObservableCollection<CompanyGroupItem>(CompanyGroupItems.OrderBy(c => c.Title));
            #endregion
        }

        /// <summary>
        /// Records the group title as a subsection selection and waits for the company list page to
        /// be pushed with the group's type list, its first type and the proper-cased title. It then
        /// clears the selection.
        /// </summary>
        private async void ProcessItem(CompanyGroupItem selectedItem) {
            AppManager.GetInstance().SaveUserActivity(programSection.ToString(), ActivityActionType.SubsectionSelected, 0, 0, "", selectedItem.Title);
            await(Application.Current.MainPage).Navigation.PushAsync(new CompanyListPage(selectedItem.CompanyTypes, selectedItem.CompanyType, programSection, selectedItem.Title.ToProper()));
            SelectedItem = null;
        }

        /// <summary>
        /// Same flow as ProcessItem, for a single company: it logs the company name and opens its
        /// detail page.
        /// </summary>
        private async void ProcessCompanyItem(CompanyViewModel selectedItem) {
            AppManager.GetInstance().SaveUserActivity(programSection.ToString(), ActivityActionType.SubsectionSelected, 0, 0, "", selectedItem.Name);
            await(Application.Current.MainPage).Navigation.PushAsync(new CompanyDetailPage(selectedItem, programSection));
            SelectedCompanyItem = null;
        }

        /// <summary>
        /// With no text and no contacted filter, the results are an empty collection. Otherwise
        /// every company of the section's types is checked in name order and kept only if it passes
        /// both active filters. An exception is logged and leaves CompanySearchItems as it was.
        /// </summary>
        public void GetCompanies() {
            try {
                var models = new ObservableCollection<CompanyViewModel>();

                if(string.IsNullOrEmpty(searchText) && !isContactedFilterActive) {
                    CompanySearchItems = models;
                    return;
                }

                var serviceHire = ServiceHireManager.Load();

                // Any section other than Disconnections searches the change-of-address types.
                var companyTypes = programSection == ProgramSection.Disconnections ? appManager.CompanyData.GetDisconnectionCompanyTypes() : appManager.CompanyData.GetChangeOfAddressCompanyTypes();

                foreach(var company in appManager.CompanyData.GetCompanies(companyTypes).OrderBy(c => c.Name)) {
                    bool displayCompany = true;

                    //Filter for Search text
                    var bookingExists = serviceHire.BookingExists(company, programSection);
                    // Case-insensitive substring match: "gas" matches a name containing "Gas"
                    // anywhere in it.
                    if(!string.IsNullOrEmpty(searchText)) {
                        displayCompany = company.Name.ToLower().IndexOf(searchText.ToLower()) >= 0;
                    }

                    // The contacted filter can only remove a company, so a name match without a
                    // booking is still dropped. With no text, every booked company is kept.
                    if(!bookingExists && isContactedFilterActive) {
                        displayCompany = false;
                    }

                    if(displayCompany) {
                        CompanyViewModel model = new CompanyViewModel(company, programSection);
                        models.Add(model);
                    }
                }
                CompanySearchItems = models;
                OnPropertyChanged("CompanySearchItems");

            } catch(Exception ex) {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Flips the filter and raises the three derived properties before rerunning the search.
        /// This also fills the results when the filter is turned on with an empty search box.
        /// </summary>
        public void OnContactedFilterPressed() {
            isContactedFilterActive = !isContactedFilterActive;
            OnPropertyChanged("SearchIsActive");
            OnPropertyChanged("SearchIsNotActive");
            OnPropertyChanged("ContactedIconSource");
            GetCompanies();
        }
    }
}
