/*
 * Stores app settings as strings and integers under a SettingsKey, optionally qualified by a
 * string suffix so one key can hold several entries; getters take a fallback default.
 */
namespace GaldeVia.Helpers
{
	public enum SettingsKey
	{
		UserServiceProviders,
		CalendarEntries,
		LoggedInUser,
		CleaningCategories,
		MessageManager,
		ServiceHireManager,
		LastCleaningTime,
		SectionComplete,
		PhoneNumber,
		CleaningItemData,
		PIN,
		CompanyData
	}

	public interface IMMOSettings
	{
		void DeleteAll();
		int GetInt(SettingsKey key, string keySuffix, int defaultValue);
		string GetString(SettingsKey key, string defaultValue);
		string GetString(SettingsKey key, string keySuffix, string defaultValue);
		/// <summary>
		/// Integer access exists only in suffixed form.
		/// </summary>
		void SetInt(SettingsKey key, string keySuffix, int value);
		void SetString(SettingsKey key, string value);
		void SetString(SettingsKey key, string keySuffix, string value);
	}
}
