/*
 * Shared enumerations for activity logging, checklist state, navigation, program sections, company
 * types, calendar entry kinds, contact methods and video embedding. Description attributes give
 * display text for members whose names don't read well. A "\n" in a description splits the label
 * across two lines.
 */
using System.ComponentModel;

namespace GaldeVia.Models
{
  namespace Enums
  {
		/// <summary>
		/// No explicit values, so each member's number is its position counted from 0; reordering
		/// or inserting members changes the numbers.
		/// </summary>
		public enum ActivityActionType { GetBondInformation, SectionSelected, SectionCompleted, SectionUncompleted, SubsectionSelected, TabSelected, CompanyContacted, CompanyAdded, CompanyEdited, CompanyRemoved, CleaningListGroupSelected, CleaningListItemTicked, CleaningListItemUnticked, CleaningListItemNA, MessageRead, MessageAttachmentOpened, Miscellaneous }

    /// <summary>
    /// No is 0 and Yes is 1 by implicit counting after NA = -1; these are the integers
    /// CleaningListItem saves.
    /// </summary>
    public enum Tristate { NA = -1, No, Yes }

    public enum NavigationBarItem { Dashboard, Messages, Contacts, Settings }

    /// <summary>
    /// Moving, Prepare and Disconnections share the numbers 0 to 2 with CalendarEntryType, which
    /// the cast in CalendarEntries.AddCompanyEventsAsync relies on.
    /// </summary>
    public enum ProgramSection
    {
      Agent = -10,
      SignUp = -5,
      Settings = -4,
      Companies = -3,
      Moving = 0,
      [Description("Prepare Property")]
      Prepare = 1,
      Disconnections = 2,
      [Description("Change Of Address")]
      ChangeAddress = 3,
      KeyReturn = 4,
      BondRefund = 5
    }

    /// <summary>
    /// Members are grouped in number ranges: company categories from 2, utilities from 100,
    /// financial from 130, insurance from 140, then health providers and memberships. Descriptions
    /// are not unique, since PrepareOther and OtherMembership both read "Other", so display text
    /// can't map back to a single member.
    /// </summary>
    public enum CompanyType
    {
      [Description("Cleaning")]
      PrepareCleaner = -10, 
      [Description("Trade")]
      PrepareTrade = -9, 
      [Description("Other")]
      PrepareOther = -8, 
      PrepareChecklist = -7, 

      // Company categories
      Default = 0,
      [Description("Carpet")]
      CarpetCleaning = 2,       

      [Description("Pest\nControl")]
      PestControl = 3, 
      [Description("General")]
      CleaningCompany = 4, 
      Gardening = 5, 
      Handyman = 6, 
      Boxes = 7, 
      Trailer = 8, 
      [Description("Removalist")]
      Removalist = 9, 
      Plasterer = 10, 
      [Description("Rubbish")]
      RubbishRemoval = 11, 
      Painter = 12, 
      Electrician = 13, 
      Plumber = 14, 
      Glazier = 15, 
      [Description("Pool\nService")]
      PoolService = 16, 

      [Description("Gas\nBottle")]
      GasBottle = 17, 
      [Description("Tile")]
      TileCleaner = 18, 
      [Description("Oven")]
      OvenCleaner = 19, 
      [Description("Window")]
      WindowCleaner = 20, 
      Vehicle = 30,
      // UTILITIES
      Power = 100, 
      Phone = 101, 
      Internet = 102, 
      Gas = 103, 
      [Description("Pay TV")]
      PayTV = 104, 
      Water = 105,
      Mail = 110,
      [Description("Government Service")]
      GovernmentService = 120, 
      [Description("Local Council")]
      LocalCouncil = 121,
      // FINANCIAL
      Bank = 130,
      [Description("Super")]
      Superannuation = 131,
      // INSURANCE
      [Description("Health")]
      HealthInsurance = 140,
      [Description("Life")]
      LifeInsurance = 141,

      [Description("Vehicle")]
      VehicleInsurance = 142,

      [Description("House")]
      HouseInsurance = 143,

      [Description("Pet")]
      PetInsurance = 144,

      [Description("Health Provider")]
      HealthProviders = 150,

      [Description("Roadside Assist")]
      RoadsideAssist = 160,
      Ambulance = 161,

      [Description("Other")]
      OtherMembership = 162
    }

    /// <summary>
    /// Values 10 to 12 sit apart from the section-matching 0 to 2 and are used for the bond events,
    /// which have no company.
    /// </summary>
    public enum CalendarEntryType { Moving = 0, Prepare = 1, Disconnections = 2, MoveOut = 10, KeyReturn = 11, FinalInspection = 12 }

    public enum ContactMethod { NotAvailable, Mobile, Work, Email, Website, Address, ChangeOfAddressEmail }

    public enum VideoEmbedMethod { IFrameYoutube, Html5Video }


  }

}
