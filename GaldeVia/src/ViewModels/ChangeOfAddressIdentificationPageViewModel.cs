/*
 * Runs the change-of-address identification form for one company. Non-council companies ask for
 * the user's own number, labelled by company type, and offer optional rows for other services from
 * the same provider; local councils instead offer three service tickboxes. The button validates
 * the form, writes lists describing the chosen services into appManager.ChangeOfAddressEmailData,
 * and then pushes either the help page or the email page. Every edit to an input clears the page
 * error, so a validation message lasts only until the user changes something.
 */
using System.Collections.Generic;
using System.Windows.Input;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Views;
using Xamarin.Forms;
using XFGloss;

namespace GaldeVia.ViewModels
{
	public class ChangeOfAddressIdentificationPageViewModel : BaseViewModel
	{
		AppManager appManager;

		CompanyViewModel companyViewModel;

		public Color SectionColor { get; set; }

		public string LogoUrl { get; set; }

		public string CompanyName { get; set; }

		public string HiredText { get; set; }

		public string AboutAccountLabel { get; set; }

		/// <summary>
		/// Councils show the three service tickboxes and hide the number entry;
		/// IsMembershipNumberVisible is the exact opposite, so exactly one of the two sections is
		/// shown.
		/// </summary>
		public bool IsCouncilServicesVisible
		{
			get
			{
				return companyViewModel.CompanyType == Models.Enums.CompanyType.LocalCouncil;
			}
		}

		bool hasRatesService;
		public bool HasRatesService
		{
			get
			{
				return hasRatesService;
			}
			set
			{
				hasRatesService = value;

				ErrorText = "";

				OnPropertyChanged("HasRatesService");
				OnPropertyChanged("HasRatesServiceTickboxImageSource");
			}
		}

		/// <summary>
		/// Derived from HasRatesService, whose setter raises this name so the image swaps with the
		/// tick; the dog and library tickboxes follow the same pattern.
		/// </summary>
		public string HasRatesServiceTickboxImageSource
		{
			get
			{
				if (!HasRatesService)
				{
					return "TickboxEmpty.png";
				}
				return "TickboxTicked.png";
			}
		}

		public ICommand RatesTickboxCommand { get; set; }

		bool hasDogRegoService;
		public bool HasDogRegoService
		{
			get
			{
				return hasDogRegoService;
			}
			set
			{
				hasDogRegoService = value;

				ErrorText = "";

				OnPropertyChanged("HasDogRegoService");
				OnPropertyChanged("HasDogRegoServiceTickboxImageSource");
			}
		}

		public string HasDogRegoServiceTickboxImageSource
		{
			get
			{
				if (!HasDogRegoService)
				{
					return "TickboxEmpty.png";
				}
				return "TickboxTicked.png";
			}
		}

		public ICommand DogRegoTickboxCommand { get; set; }

		bool hasLibraryService;
		public bool HasLibraryService
		{
			get
			{
				return hasLibraryService;
			}
			set
			{
				hasLibraryService = value;

				ErrorText = "";

				OnPropertyChanged("HasLibraryService");
				OnPropertyChanged("HasLibraryServiceTickboxImageSource");
			}
		}

		public string HasLibraryServiceTickboxImageSource
		{
			get
			{
				if (!HasLibraryService)
				{
					return "TickboxEmpty.png";
				}
				return "TickboxTicked.png";
			}
		}

		public ICommand LibraryTickboxCommand { get; set; }

		public bool IsMembershipNumberVisible
		{
			get
			{
				return companyViewModel.CompanyType != Models.Enums.CompanyType.LocalCouncil;
			}
		}

		string membershipNumber;
		public string MembershipNumber
		{
			get
			{
				return membershipNumber;
			}
			set
			{
				membershipNumber = value;

				ErrorText = "";

				OnPropertyChanged("MembershipNumber");
			}
		}

		public string MembershipNumberLabel
		{
			get
			{
				return GetMembershipNumberLabel(companyViewModel.CompanyType);
			}
		}

		/// <summary>
		/// Maps a company type to the label for its identifying number, used both on the form and
		/// in error text. For example, Water gives "Account Number" and Gas gives "Customer
		/// Number". Types not listed, LocalCouncil among them, fall through to "Unknown".
		/// </summary>
		string GetMembershipNumberLabel(Models.Enums.CompanyType companyType)
		{
			switch (companyType)
			{
				case Models.Enums.CompanyType.Bank:
				case Models.Enums.CompanyType.Power:
				case Models.Enums.CompanyType.Gas:
					return "Customer Number";

				case Models.Enums.CompanyType.Superannuation:
				case Models.Enums.CompanyType.RoadsideAssist:
				case Models.Enums.CompanyType.Ambulance:
				case Models.Enums.CompanyType.OtherMembership:
					return "Membership Number";

				case Models.Enums.CompanyType.HealthInsurance:
				case Models.Enums.CompanyType.LifeInsurance:
				case Models.Enums.CompanyType.VehicleInsurance:
				case Models.Enums.CompanyType.HouseInsurance:
				case Models.Enums.CompanyType.PetInsurance:
					return "Policy Number";

				case Models.Enums.CompanyType.Phone:
				case Models.Enums.CompanyType.PayTV:
				case Models.Enums.CompanyType.Internet:
					return "Customer/Account Number";

				case Models.Enums.CompanyType.Water:
					return "Account Number";

				default:
					return "Unknown";
			}
		}

		private string errorText;
		public string ErrorText
		{
			get
			{
				return errorText;
			}
			set
			{
				errorText = value;

				OnPropertyChanged("ErrorText");
				OnPropertyChanged("ErrorTextVisible");
			}
		}
		public bool ErrorTextVisible
		{
			get
			{
				return !string.IsNullOrEmpty(errorText);
			}
		}

		ChangeOfAddressGroupViewModel selectedItem;
		/// <summary>
		/// Assigning a non-null item makes the setter call itself with null, so the selection is
		/// undone at once and no row stays highlighted. The change is raised twice, once for the
		/// inner null assignment and once for the outer one, and both times the getter returns
		/// null.
		/// </summary>
		public ChangeOfAddressGroupViewModel SelectedItem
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
					SelectedItem = null;
				}

				OnPropertyChanged("SelectedItem");
			}
		}

		List<ChangeOfAddressGroupViewModel> changeOfAddressGroups;
		/// <summary>
		/// Filled by GetOtherServices in the constructor. The setter raises no change, and
		/// OtherServicesVisible is computed from this list: it is false for a null or empty list.
		/// </summary>
		public List<ChangeOfAddressGroupViewModel> ChangeOfAddressGroups
		{
			get
			{
				return changeOfAddressGroups;
			}
			set
			{
				changeOfAddressGroups = value;
			}
		}

		public bool OtherServicesVisible
		{
			get
			{
				if(changeOfAddressGroups != null)
				{
					return changeOfAddressGroups.Count > 0;
				}

				return false;
			}
		}

		public ICommand ButtonPressedCommand { get; set; }

		public ChangeOfAddressIdentificationPageViewModel(CompanyViewModel companyViewModel)
		{
			appManager = AppManager.GetInstance();

			// Built from the parameter because the field is not set yet: the type name goes
			// through ToSentence, is upper-cased, and is placed between "YOUR " and " ACCOUNT".
			AboutAccountLabel = "YOUR " + companyViewModel.CompanyType.ToString().ToSentence().ToUpper() + " ACCOUNT";

			RatesTickboxCommand = new Command(OnRatesTickboxPressed, source => !IsBusy);
			DogRegoTickboxCommand = new Command(OnDogRegoTickboxPressed, source => !IsBusy);
			LibraryTickboxCommand = new Command(OnLibraryTickboxPressed, source => !IsBusy);

			ButtonPressedCommand = new Command(OnButtonPressed, source => !IsBusy);

			// Must be assigned before GetOtherServices, which reads this field, and before
			// bindings read IsCouncilServicesVisible, IsMembershipNumberVisible or
			// MembershipNumberLabel.
			this.companyViewModel = companyViewModel;

			LogoUrl = companyViewModel.LogoUrl;
			CompanyName = companyViewModel.Name;

			SectionColor = appManager.ColorManager.GetCompanyTypeColor(companyViewModel.CompanyType);

			GetOtherServices();
		}

		/// <summary>
		/// Asks CompanyData for companies matching the current provider's email and name, then
		/// keeps only those whose CompanyType differs from the current provider's. This means the
		/// company being edited, and any other entry of the same type, are not offered again. Each
		/// kept provider becomes an unticked row: its label comes from its CompanyType, while the
		/// row's CompanyType property takes the provider's ServiceType.
		/// </summary>
		void GetOtherServices()
		{
			var serviceProviders = appManager.CompanyData.GetCompanies(companyViewModel.ServiceProvider.Email, companyViewModel.ServiceProvider.Name);

			changeOfAddressGroups = new List<ChangeOfAddressGroupViewModel>();

			foreach (var serviceProvider in serviceProviders)
			{
				if (serviceProvider.CompanyType != companyViewModel.ServiceProvider.CompanyType)
				{
					changeOfAddressGroups.Add(new ChangeOfAddressGroupViewModel()
					{
						ServiceProvider = serviceProvider,
						CompanyType = serviceProvider.ServiceType,
						MembershipNumberLabel = GetMembershipNumberLabel(serviceProvider.CompanyType)
					});
				}
			}
		}

		void OnRatesTickboxPressed(object source)
		{
			HasRatesService = !HasRatesService;
		}

		void OnDogRegoTickboxPressed(object source)
		{
			HasDogRegoService = !HasDogRegoService;
		}

		void OnLibraryTickboxPressed(object source)
		{
			HasLibraryService = !HasLibraryService;
		}

		/// <summary>
		/// Validates first, then records the selection and navigates. Validation keeps going after
		/// the first failure, so the page error and every ticked row missing a number all get their
		/// messages in one press. Only a fully valid form goes on.
		/// </summary>
		async void OnButtonPressed(object source)
		{
			IsBusy = true;

			ErrorText = "";

			bool formOk = true;

			if (IsMembershipNumberVisible)
			{
				if (string.IsNullOrEmpty(membershipNumber))
				{
					ErrorText = "You must enter a " + MembershipNumberLabel;
					formOk = false;
				}

				// Only ticked rows are checked, so an unticked row with an empty number passes.
				// Row errors are not cleared here; the row's own setters clear them when the user
				// edits that row.
				foreach (var group in changeOfAddressGroups)
				{
					if (group.Ticked)
					{
						if (string.IsNullOrEmpty(group.MembershipNumber))
						{
							group.ErrorText = "You must enter a " + group.MembershipNumberLabel;
							formOk = false;
						}
					}
				}
			}
			else
			{
				// Councils need at least one of the three services ticked and ask for no number.
				if(!hasDogRegoService && !hasLibraryService && !hasRatesService)
				{
					ErrorText = "You must select a service";
					formOk = false;
				}
			}

			if (!formOk)
			{
				IsBusy = false;

				return;
			}

			// The four lists run in parallel: index 0 is the company being edited and each later
			// index is one ticked row, in list order. With two ticked rows, for example, every
			// list holds three entries.
			if (IsMembershipNumberVisible)
			{
				List<string> membershipNumberLabels = new List<string>();
				List<string> membershipNumbers = new List<string>();
				List<string> companyTypes = new List<string>();
				List<Models.ServiceProvider> serviceProviders = new List<Models.ServiceProvider>();

				membershipNumberLabels.Add(MembershipNumberLabel);
				membershipNumbers.Add(MembershipNumber);
				companyTypes.Add(companyViewModel.ServiceProvider.ServiceType);
				serviceProviders.Add(companyViewModel.ServiceProvider);

				foreach (var group in changeOfAddressGroups)
				{
					if (group.Ticked)
					{
						membershipNumberLabels.Add(group.MembershipNumberLabel);
						membershipNumbers.Add(group.MembershipNumber);
						companyTypes.Add(group.CompanyType);
						serviceProviders.Add(group.ServiceProvider);
					}
				}

				appManager.ChangeOfAddressEmailData.MembershipNumberLabels = membershipNumberLabels;
				appManager.ChangeOfAddressEmailData.MembershipNumbers = membershipNumbers;
				appManager.ChangeOfAddressEmailData.CompanyTypes = companyTypes;
				appManager.ChangeOfAddressEmailData.ServiceProviders = serviceProviders;
			}
			else
			{
				// For councils the label and number lists stay empty. CompanyTypes holds one name
				// per ticked service, in the order rates, dog registration, library.
				// ServiceProviders holds only the council itself.
				List<string> membershipNumberLabels = new List<string>();
				List<string> membershipNumbers = new List<string>();
				List<string> companyTypes = new List<string>();
				List<Models.ServiceProvider> serviceProviders = new List<Models.ServiceProvider>();

				if (hasRatesService)
				{
					companyTypes.Add("Rates");
				}
				if(hasDogRegoService)
				{
					companyTypes.Add("Dog Registration ");
				}
				if (hasLibraryService)
				{
					companyTypes.Add("Library ");
				}

				appManager.ChangeOfAddressEmailData.MembershipNumberLabels = membershipNumberLabels;
				appManager.ChangeOfAddressEmailData.MembershipNumbers = membershipNumbers;
				appManager.ChangeOfAddressEmailData.CompanyTypes = companyTypes;
				appManager.ChangeOfAddressEmailData.ServiceProviders = new List<Models.ServiceProvider>() { companyViewModel.ServiceProvider };
			}

			// The help page is shown until it has been seen at least once and the user has a date
			// of birth (MinValue counts as unset), a new full address and an email. Otherwise the
			// email page opens with the CompanyViewModel held by ChangeOfAddressEmailData.
			if (appManager.CurrentUser.CoAHelpPageShownCount < 1 || appManager.CurrentUser.DateOfBirth == System.DateTime.MinValue || string.IsNullOrEmpty(appManager.CurrentUser.NewAddress.FullAddress) || string.IsNullOrEmpty(appManager.CurrentUser.Email))
			{
				await Application.Current.MainPage.Navigation.PushAsync(new ChangeOfAddressHelpPage());
			}
			else
			{
				await Application.Current.MainPage.Navigation.PushAsync(new ChangeOfAddressEmailPage(appManager.ChangeOfAddressEmailData.CompanyViewModel));
			}
		}
	}
}
