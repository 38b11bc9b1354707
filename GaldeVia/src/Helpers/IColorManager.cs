/*
 * Declares the colour theme the app's screens draw from, grouped by screen: XFGloss gradients for
 * backgrounds and service panels, and Xamarin.Forms colours for text and accents. Cleaning has a
 * background gradient for each checklist area. Company types and program sections each also get a
 * colour dictionary, with lookup methods that take the enum value.
 */
using System;
using System.Collections.Generic;

namespace GaldeVia.Helpers
{
	public interface IColorManager
	{

		// entry screen
		#region Entry Screen items

		XFGloss.Gradient splashGradient { get; set; }

		#endregion


		// main screen
		#region Main Screen items

		XFGloss.Gradient mainPageGradient { get; set; }

		#endregion


		// utilities screen
		#region Utilities items

		Xamarin.Forms.Color UtilitiesAddressColor { get; set; }
		XFGloss.Gradient utilitiesBackgroundGradient { get; set; }
		Xamarin.Forms.Color UtilitiesColor { get; set; }
		XFGloss.Gradient utilitiesServicesGradient { get; set; }

		#endregion


		// change address screen
		#region Change Address items

		XFGloss.Gradient changeAddressBackgroundGradient { get; set; }
		Xamarin.Forms.Color ChangeAddressColor { get; set; }
		XFGloss.Gradient changeAddressServicesGradient { get; set; }

		#endregion


		// moving date screen
		#region Moving Date items

		XFGloss.Gradient movingBackgroundGradient { get; set; }
		XFGloss.Gradient movingDateGradient { get; set; }
		XFGloss.Gradient movingServicesGradient { get; set; }

		#endregion


		// bond refund screen
		#region Bond Refund items

		XFGloss.Gradient bondRefundGradient { get; set; }
		Xamarin.Forms.Color BondRefundColor { get; set; }
		/// <summary>
		/// The bond refund group also holds the colours for the vacate letter and key hand-over
		/// screens.
		/// </summary>
		XFGloss.Gradient vacateLetterGradient { get; set; }
		XFGloss.Gradient keyHandOverBackgroundGradient { get; set; }
		Xamarin.Forms.Color KeyReturnColor { get; set; }

		#endregion


		// cleaning checklist screen
		#region Cleaning Checklist items

		XFGloss.Gradient cleaningBackgroundGradient { get; set; }
		Xamarin.Forms.Color CleaningColor { get; set; }
		/// <summary>
		/// Area gradients are separate properties rather than a dictionary keyed by
		/// CleaningCategory, so adding an area means adding a property here.
		/// </summary>
		XFGloss.Gradient EntryCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient LivingCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient KitchenCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient BedroomCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient BathroomCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient ToiletCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient LaundryCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient OutdoorAreaCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient GardenCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient PoolCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient GeneralCleaningBackgroundGradient { get; set; }
		XFGloss.Gradient cleaningServicesGradient { get; set; }
		/// <summary>
		/// This pair of text colours lets a checklist row show whether its task is done.
		/// </summary>
		Xamarin.Forms.Color CleaningTaskCompletedTextColor { get; set; }
		Xamarin.Forms.Color CleaningTaskNotCompletedTextColor { get; set; }

		#endregion


		#region Company Detail items

		XFGloss.Gradient CompanyDetailGradient { get; set; }

		#endregion


		#region Company Type items

		/// <summary>
		/// Individual colours per company type; companyTypeColors below holds colours keyed by
		/// CompanyType.
		/// </summary>
		Xamarin.Forms.Color CommunicationsColor { get; set; }
		Xamarin.Forms.Color ElectricityColor { get; set; }
		Xamarin.Forms.Color FinancialColor { get; set; }
		Xamarin.Forms.Color GasColor { get; set; }
		Xamarin.Forms.Color GovernmentColor { get; set; }
		Xamarin.Forms.Color HealthColor { get; set; }
		Xamarin.Forms.Color InsuranceColor { get; set; }
		Xamarin.Forms.Color InternetColor { get; set; }
		Xamarin.Forms.Color MailColor { get; set; }
		Xamarin.Forms.Color MembershipsColor { get; set; }
		Xamarin.Forms.Color PayTVColor { get; set; }
		Xamarin.Forms.Color PhoneColor { get; set; }
		Xamarin.Forms.Color RemovalistColor { get; set; }
		Xamarin.Forms.Color WaterColor { get; set; }

		/// <summary>
		/// Keyed by CompanyType so callers can pick a colour from an enum value instead of naming a
		/// property.
		/// </summary>
		Dictionary<Models.Enums.CompanyType, Xamarin.Forms.Color> companyTypeColors { get; set; }

		#endregion


		#region Program Section items

		/// <summary>
		/// Keyed by ProgramSection, giving each app section its colour.
		/// </summary>
		Dictionary<Models.Enums.ProgramSection, Xamarin.Forms.Color> programSectionColors { get; set; }

		#endregion


		/// <summary>
		/// Lookup by enum value; how a value missing from the dictionary is handled is left to the
		/// implementation.
		/// </summary>
		Xamarin.Forms.Color GetCompanyTypeColor(Models.Enums.CompanyType companyType);
		Xamarin.Forms.Color GetProgramSectionColor(Models.Enums.ProgramSection programSection);
		/// <summary>
		/// Returns a section's colour as a hex string, for consumers that take text rather than a
		/// Color.
		/// </summary>
		string GetProgramSectionColorHex(Models.Enums.ProgramSection programSection);

	}
}
