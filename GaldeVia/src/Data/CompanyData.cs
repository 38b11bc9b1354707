using System;
using System.Collections.Generic;
using System.Linq;
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using GaldeVia.Models;
using GaldeVia.Models.Enums;
using XFGloss;

namespace GaldeVia.Data
{
	/// <summary>
	/// The companies the app offers (state defaults, then the agent's, then the user's own) and
	/// the cleaning checklist. Saved as JSON, so both lists are public fields.
	/// </summary>
	public class CompanyData
	{
		public List<ServiceProvider> companyData;
		public List<CleaningCategoryData> cleaningCategories;

		public CompanyData()
		{
			companyData = new List<ServiceProvider>();
			cleaningCategories = new List<CleaningCategoryData>();
		}

		/// <summary>
		/// Replaces the list with the state's default companies.
		/// </summary>
		public void LoadDefaultCompanies(List<ServiceProvider> defaultCompanies)
		{
			companyData = new List<ServiceProvider>();

			foreach (var company in defaultCompanies)
				AddServerCompany(company);
		}

		/// <summary>
		/// Merges the agent's companies (null when they could not be fetched) over the defaults,
		/// an agent company replacing the default with the same ID, then adds the user's own.
		/// </summary>
		public void InitializeData(List<ServiceProvider> agentCompanies, List<ServiceProvider> userCompanies)
		{
			if (agentCompanies != null)
				foreach (var company in agentCompanies)
					AddServerCompany(company);

			foreach (var company in userCompanies)
				UpdateCompany(company);
		}

		private void AddServerCompany(ServiceProvider company)
		{
			company.Initialize();
			company.MinimoversData();
			UpdateCompany(company);
		}

		public void AddCompany(ServiceProvider company)
		{
			companyData.Add(company);
		}

		/// <summary>
		/// Puts the company in place of the one with its ID, or adds it when there is none.
		/// </summary>
		public void UpdateCompany(ServiceProvider company)
		{
			var index = companyData.FindIndex(c => c.ID == company.ID);

			if (index < 0)
				companyData.Add(company);
			else
				companyData[index] = company;
		}

		public void RemoveCompany(ServiceProvider company)
		{
			companyData.RemoveAll(c => c.ID == company.ID);
		}

		public List<ServiceProvider> GetCompanies(CompanyType companyType)
		{
			return companyData.FindAll(c => c.CompanyType == companyType);
		}

		public List<ServiceProvider> GetCompanies(List<CompanyType> companyTypes)
		{
			return companyData.FindAll(c => companyTypes.Contains(c.CompanyType));
		}

		/// <summary>
		/// Every entry of one provider (same email and name), one per service type it offers.
		/// </summary>
		public List<ServiceProvider> GetCompanies(string email, string name)
		{
			return companyData.FindAll(c => c.Email == email && c.Name == name);
		}

		/// <summary>
		/// The types of the Moving page's four choices.
		/// </summary>
		public List<ServiceProvider> GetMovingCompanies()
		{
			return GetCompanies(new List<CompanyType> { CompanyType.Removalist, CompanyType.Boxes, CompanyType.Vehicle, CompanyType.Trailer });
		}

		/// <summary>
		/// The types of the Prepare page's cleaner, trade and other groups.
		/// </summary>
		public List<ServiceProvider> GetPrepareCompanies()
		{
			return GetCompanies(new List<CompanyType>
			{
				CompanyType.CleaningCompany, CompanyType.CarpetCleaning, CompanyType.WindowCleaner, CompanyType.TileCleaner, CompanyType.OvenCleaner,
				CompanyType.Plasterer, CompanyType.Painter, CompanyType.Electrician, CompanyType.Plumber, CompanyType.Glazier,
				CompanyType.Gardening, CompanyType.Handyman, CompanyType.PestControl, CompanyType.RubbishRemoval, CompanyType.GasBottle, CompanyType.PoolService
			});
		}

		/// <summary>
		/// The utility groups of the Disconnections section.
		/// </summary>
		public List<CompanyType> GetDisconnectionCompanyTypes()
		{
			return new List<CompanyType> { CompanyType.Phone, CompanyType.Internet, CompanyType.PayTV, CompanyType.Power, CompanyType.Gas, CompanyType.Water };
		}

		/// <summary>
		/// The types of all Change Of Address groups (mail, government, financial, insurance,
		/// health, communications, memberships).
		/// </summary>
		public List<CompanyType> GetChangeOfAddressCompanyTypes()
		{
			return new List<CompanyType>
			{
				CompanyType.Mail, CompanyType.GovernmentService, CompanyType.LocalCouncil, CompanyType.Bank, CompanyType.Superannuation,
				CompanyType.HealthInsurance, CompanyType.LifeInsurance, CompanyType.VehicleInsurance, CompanyType.HouseInsurance, CompanyType.PetInsurance,
				CompanyType.HealthProviders, CompanyType.Phone, CompanyType.PayTV, CompanyType.Internet,
				CompanyType.RoadsideAssist, CompanyType.Ambulance, CompanyType.OtherMembership
			};
		}

		public List<CleaningCategoryData> GetCleaningData()
		{
			return cleaningCategories;
		}

		/// <summary>
		/// One category per CleaningCategory named in the checklist, in enum order, holding its
		/// items in checklist order, none done yet.
		/// </summary>
		public void GenerateCleaningListData(List<ChecklistModel> checklist)
		{
			cleaningCategories = checklist
				.GroupBy(item => (CleaningCategory)Enum.Parse(typeof(CleaningCategory), item.Category))
				.OrderBy(group => group.Key)
				.Select(group => new CleaningCategoryData
				{
					Category = group.Key,
					CategoryName = group.Key.GetDescription(),
					CleaningItems = group.Select(item => new CleaningItemData { Id = item.Id, Description = item.Description, Complete = Tristate.No }).ToList()
				})
				.ToList();

			SetCleaningCategoryThemes();
		}

		/// <summary>
		/// Gives each category its colour (from the ColorManager gradient of its room) and icon.
		/// </summary>
		public void SetCleaningCategoryThemes()
		{
			var colorManager = AppManager.GetInstance().ColorManager;

			foreach (var category in cleaningCategories)
			{
				category.CategoryColor = GetCategoryGradient(colorManager, category.Category)?.StartColor ?? colorManager.CleaningColor;
				category.ImageSource = category.Category + "Icon.png";
			}
		}

		private static Gradient GetCategoryGradient(IColorManager colorManager, CleaningCategory category)
		{
			switch (category)
			{
				case CleaningCategory.General: return colorManager.GeneralCleaningBackgroundGradient;
				case CleaningCategory.Entry: return colorManager.EntryCleaningBackgroundGradient;
				case CleaningCategory.Living: return colorManager.LivingCleaningBackgroundGradient;
				case CleaningCategory.Kitchen: return colorManager.KitchenCleaningBackgroundGradient;
				case CleaningCategory.Bedrooms: return colorManager.BedroomCleaningBackgroundGradient;
				case CleaningCategory.Bathrooms: return colorManager.BathroomCleaningBackgroundGradient;
				case CleaningCategory.Toilet: return colorManager.ToiletCleaningBackgroundGradient;
				case CleaningCategory.Laundry: return colorManager.LaundryCleaningBackgroundGradient;
				case CleaningCategory.Outdoor: return colorManager.OutdoorAreaCleaningBackgroundGradient;
				case CleaningCategory.Garden: return colorManager.GardenCleaningBackgroundGradient;
				case CleaningCategory.PoolSpa: return colorManager.PoolCleaningBackgroundGradient;
				default: return null;
			}
		}
	}
}
