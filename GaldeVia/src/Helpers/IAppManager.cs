/*
 * Declares the shared application state and operations that screens reach through one object:
 * helper services for colours, settings and the API, the loaded company data, and the current
 * user's models such as bond, calendar entries and service providers. The methods load, save and
 * log that state. Most are synchronous void calls, while messages, user preferences and sign-out
 * are exposed as awaitable tasks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GaldeVia.Helpers
{
	public interface IAppManager
	{

		#region Properties

		// helpers
		ApiManager ApiManager { get; set; }
		IColorManager ColorManager { get; set; }
		IMMOSettings MMOSettings { get; set; }

		// data
		Data.CompanyData CompanyData { get; set; }

		// models
		Models.CalendarEntries CalendarEntries { get; set; }
		List<Models.CleaningVideo> CleaningVideos { get; set; }
		Dictionary<Models.Enums.CompanyType, Models.CompanyTypeItem> CompanyTypes { get; set; }
		Models.Bond CurrentBond { get; set; }
		Models.User CurrentUser { get; set; }
		List<Models.ServiceProvider> UserServiceProviders { get; set; }
		Models.Enums.VideoEmbedMethod VideoEmbedMethod { get; set; }

		#endregion


		#region Methods

		void AddUserServiceProvider(Models.ServiceProvider serviceProvider);
		void DeleteUserServiceProvider(Models.ServiceProvider serviceProvider);
		void GetBondInformation(string phoneNumber);
		void GetCalendarEntries();
		Task GetMessagesAsync();
		int GetNextUserServiceProviderID();
		void GetUserServiceProviders();
		void InitialiseApplication();
		void LoadData(string phoneNumber);
		void LoadUserPrefs();
		void LogAction(string actionLocation, string action, string actionDetail);
		void SaveCalendarEntries();
		void SaveCleaningList();
		void SaveServicesList(string json);
		void SaveUserActivity(string section, Models.Enums.ActivityActionType action);
		/// <summary>
		/// The fullest overload also records which company type and company an action concerned,
		/// alongside free-text details.
		/// </summary>
		void SaveUserActivity(string section, Models.Enums.ActivityActionType action, int companyTypeID, int companyID, string companyName, string details);
		void SaveUserActivity(string section, Models.Enums.ActivityActionType action, string details);
		Task SaveUserPrefsAsync();
		void SaveUserServiceProviders();
		void SaveUserSettings();
		void SetupCompanyTypes();
		/// <summary>
		/// Callers that omit deleteSettings pass false.
		/// </summary>
		Task SignOutAsync(bool deleteSettings = false);
		void UpdateUserServiceProvider(Models.ServiceProvider serviceProvider);

		#endregion

	}
}
