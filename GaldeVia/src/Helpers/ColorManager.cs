/*
 * Builds a fixed colour palette once, in the constructor: XFGloss gradients for the app pages and
 * cleaning rooms, plain colours for program sections and provider types, and two dictionaries that
 * map ProgramSection and CompanyType values to those colours. Callers read gradients and colours
 * straight from the public properties. Sections and company types go through the lookup methods,
 * which read the dictionaries and fall back to ChangeAddressColor when a key is absent. The
 * dictionaries are filled from the colour properties, so the constructor must set the colours
 * before adding the dictionary entries.
 */
using System;
using System.Collections.Generic;
using XFGloss;
using Xamarin.Forms;
using GaldeVia.Models.Enums;

namespace GaldeVia.Helpers
{
    /// <summary>
    /// Holds the app palette: page gradients, per-section and per-company-type colours, and lookups
    /// with a fallback colour.
    /// </summary>
    public class ColorManager : IColorManager
    {
        /// <summary>
        /// Page gradients. The constructor gives each one its own Gradient instance, so a caller
        /// that replaces or edits one page's gradient through these public setters leaves every
        /// other page unchanged.
        /// </summary>
        public Gradient splashGradient { get; set; }
        public Gradient movingDateGradient { get; set; }
        public Gradient vacateLetterGradient { get; set; }
        public Gradient mainPageGradient { get; set; }
        public Gradient movingBackgroundGradient { get; set; }
        public Gradient movingServicesGradient { get; set; }
        public Gradient cleaningBackgroundGradient { get; set; }
        public Gradient cleaningServicesGradient { get; set; }
        public Gradient utilitiesBackgroundGradient { get; set; }
        public Gradient utilitiesServicesGradient { get; set; }
        public Gradient changeAddressBackgroundGradient { get; set; }
        public Gradient changeAddressServicesGradient { get; set; }
        public Gradient keyHandOverBackgroundGradient { get; set; }
        public Gradient bondRefundGradient { get; set; }
        public Gradient CompanyDetailGradient { get; set; }
        /// <summary>
        /// Section colours. Besides being read directly, their values become the entries of both
        /// lookup dictionaries.
        /// </summary>
        public Color RemovalistColor { get; set; }
        public Color CleaningColor { get; set; }
        public Color UtilitiesColor { get; set; }
        public Color ChangeAddressColor { get; set; }
        public Color KeyReturnColor { get; set; }
        public Color BondRefundColor { get; set; }

        /// <summary>
        /// Provider-type colours. Several of them are shared by more than one CompanyType in
        /// companyTypeColors, so changing one here recolours every type that is grouped under it.
        /// </summary>
        public Color PhoneColor { get; set; }
        public Color InternetColor { get; set; }
        public Color PayTVColor { get; set; }
        public Color ElectricityColor { get; set; }
        public Color GasColor { get; set; }
        public Color WaterColor { get; set; }
        public Color MailColor { get; set; }
        public Color GovernmentColor { get; set; }
        public Color FinancialColor { get; set; }
        public Color HealthColor { get; set; }
        public Color InsuranceColor { get; set; }
        public Color UtilitiesAddressColor { get; set; }
        public Color CommunicationsColor { get; set; }
        public Color MembershipsColor { get; set; }
        
        /// <summary>
        /// Per-room cleaning backgrounds. Neither dictionary maps to these, so a page must pick the
        /// matching property itself.
        /// </summary>
        public Gradient GeneralCleaningBackgroundGradient { get; set; }
        public Gradient EntryCleaningBackgroundGradient { get; set; }
        public Gradient LivingCleaningBackgroundGradient { get; set; }
        public Gradient KitchenCleaningBackgroundGradient { get; set; }
        public Gradient BedroomCleaningBackgroundGradient { get; set; }
        public Gradient BathroomCleaningBackgroundGradient { get; set; }
        public Gradient ToiletCleaningBackgroundGradient { get; set; }
        public Gradient LaundryCleaningBackgroundGradient { get; set; }
        public Gradient OutdoorAreaCleaningBackgroundGradient { get; set; }
        public Gradient GardenCleaningBackgroundGradient { get; set; }
        public Gradient PoolCleaningBackgroundGradient { get; set; }
        public Color CleaningTaskCompletedTextColor { get; set; }
        public Color CleaningTaskNotCompletedTextColor { get; set; }
        /// <summary>
        /// Section lookup table read by GetProgramSectionColor. Because the setter is public,
        /// replacing this dictionary changes every later lookup. Setting it to null makes the
        /// lookup throw inside its try block, so callers get the fallback colour.
        /// </summary>
        public Dictionary<ProgramSection, Color> programSectionColors { get; set; }
        /// <summary>
        /// Company-type lookup table read by GetCompanyTypeColor. A replaced or null dictionary
        /// behaves as described for programSectionColors.
        /// </summary>
        public Dictionary<CompanyType, Color> companyTypeColors { get; set; }

        /// <summary>
        /// Every value is fixed here, so the lookup dictionaries below must be filled only after
        /// the colour properties they copy have been set.
        /// </summary>
        public ColorManager()
        {
            // The page gradients all run the same dark-to-bright pair, so changing one page needs
            // its own values here.
            splashGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            movingDateGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            vacateLetterGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            mainPageGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            movingBackgroundGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            movingServicesGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            cleaningBackgroundGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            cleaningServicesGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            utilitiesBackgroundGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            utilitiesServicesGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            changeAddressBackgroundGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            changeAddressServicesGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            keyHandOverBackgroundGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            bondRefundGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));
            CompanyDetailGradient = new Gradient(Color.FromHex("#89104F"), Color.FromHex("#DE1068"));

            // Both stops are the same colour, so these cleaning-room backgrounds render flat even
            // though they are gradients.
            GeneralCleaningBackgroundGradient = new Gradient(Color.FromHex("#E67577"), Color.FromHex("#E67577"));
            EntryCleaningBackgroundGradient = new Gradient(Color.FromHex("#E09FD0"), Color.FromHex("#E09FD0"));
            LivingCleaningBackgroundGradient = new Gradient(Color.FromHex("#6BB093"), Color.FromHex("#6BB093"));
            KitchenCleaningBackgroundGradient = new Gradient(Color.FromHex("#FEC160"), Color.FromHex("#FEC160"));
            BedroomCleaningBackgroundGradient = new Gradient(Color.FromHex("#BDA2D0"), Color.FromHex("#BDA2D0"));
            BathroomCleaningBackgroundGradient = new Gradient(Color.FromHex("#6DA8D6"), Color.FromHex("#6DA8D6"));
            ToiletCleaningBackgroundGradient = new Gradient(Color.FromHex("#0058A8"), Color.FromHex("#0058A8"));
            LaundryCleaningBackgroundGradient = new Gradient(Color.FromHex("#90A3C2"), Color.FromHex("#90A3C2"));
            OutdoorAreaCleaningBackgroundGradient = new Gradient(Color.FromHex("#D2B48C"), Color.FromHex("#D2B48C"));
            GardenCleaningBackgroundGradient = new Gradient(Color.FromHex("#67AE90"), Color.FromHex("#67AE90"));
            PoolCleaningBackgroundGradient = new Gradient(Color.FromHex("#78D0E9"), Color.FromHex("#78D0E9"));

            // Section colours; the dictionaries below copy these values, so changing a property
            // later does not change entries already stored.
            RemovalistColor = Color.FromHex("#EA7677");
            // These six values are assigned before either dictionary is built. Moving these lines
            // below the dictionary code would store default colours in the dictionary entries.
            CleaningColor = Color.FromHex("#85C8D0");
            UtilitiesColor = Color.FromHex("#6BB093");
            ChangeAddressColor = Color.FromHex("#C1C3C2");
            KeyReturnColor = Color.FromHex("#BFA2D0");
            BondRefundColor = Color.FromHex("#FEC260");

            // UtilitiesAddressColor is never set here and stays at the default Color value.
            PhoneColor = Color.FromHex("#0059AA");
            InternetColor = Color.FromHex("#D96E7E");
            PayTVColor = Color.FromHex("#8CD1B5");
            ElectricityColor = Color.FromHex("#BDA2D0");
            GasColor = Color.FromHex("#FEC160");
            WaterColor = Color.FromHex("#93D9E9");
            MailColor = Color.FromHex("#ED5357");
            GovernmentColor = Color.FromHex("#6DA8D6");
            FinancialColor = Color.FromHex("#0058A8");
            InsuranceColor = Color.FromHex("#C0A2D0");
            CommunicationsColor = Color.FromHex("#FFC261");
            HealthColor = Color.FromHex("#15B4F6");
            MembershipsColor = Color.FromHex("#78D0E9");

            // Keyed by section; a section left out here falls back to ChangeAddressColor in
            // GetProgramSectionColor.
            programSectionColors = new Dictionary<ProgramSection, Color>();
            // The Agent section reuses the phone colour rather than a colour of its own.
            programSectionColors[ProgramSection.Agent] = PhoneColor;
            // For example, GetProgramSectionColor(ProgramSection.Moving) returns RemovalistColor
            // as it was when this line ran, even if RemovalistColor is reassigned later.
            programSectionColors[ProgramSection.Moving] = RemovalistColor;
            programSectionColors[ProgramSection.Prepare] = CleaningColor;
            programSectionColors[ProgramSection.Disconnections] = UtilitiesColor;
            programSectionColors[ProgramSection.ChangeAddress] = ChangeAddressColor;
            programSectionColors[ProgramSection.KeyReturn] = KeyReturnColor;
            programSectionColors[ProgramSection.BondRefund] = BondRefundColor;


            // Several company types share one section colour so providers are grouped visually by
            // the section they belong to.
            companyTypeColors = new Dictionary<CompanyType, Color>();

            // 0 - Removalists
            companyTypeColors[CompanyType.Removalist] = RemovalistColor;
            // Extra moving-related types take the removalist colour.
            companyTypeColors[CompanyType.Boxes] = RemovalistColor;
            companyTypeColors[CompanyType.Trailer] = RemovalistColor;
            companyTypeColors[CompanyType.Vehicle] = RemovalistColor;

            // 1- Cleaning
            companyTypeColors[CompanyType.CleaningCompany] = CleaningColor;
            // Trades used to prepare the property all take the cleaning colour.
            companyTypeColors[CompanyType.CarpetCleaning] = CleaningColor;
            companyTypeColors[CompanyType.TileCleaner] = CleaningColor;
            companyTypeColors[CompanyType.OvenCleaner] = CleaningColor;
            companyTypeColors[CompanyType.WindowCleaner] = CleaningColor;
            companyTypeColors[CompanyType.Plasterer] = CleaningColor;
            companyTypeColors[CompanyType.Painter] = CleaningColor;
            companyTypeColors[CompanyType.Electrician] = CleaningColor;
            companyTypeColors[CompanyType.Plumber] = CleaningColor;
            companyTypeColors[CompanyType.Glazier] = CleaningColor;
            companyTypeColors[CompanyType.Gardening] = CleaningColor;
            companyTypeColors[CompanyType.RubbishRemoval] = CleaningColor;
            companyTypeColors[CompanyType.PestControl] = CleaningColor;
            companyTypeColors[CompanyType.Handyman] = CleaningColor;
            companyTypeColors[CompanyType.PoolService] = CleaningColor;
            companyTypeColors[CompanyType.GasBottle] = CleaningColor;

            // 2- Utilities
            companyTypeColors[CompanyType.Phone] = PhoneColor;
            // Unlike the moving and preparation groups, most utility types get a colour of their
            // own. Only related types are paired: government types, financial types, insurance
            // types and memberships.
            companyTypeColors[CompanyType.Internet] = InternetColor;
            companyTypeColors[CompanyType.PayTV] = PayTVColor;
            companyTypeColors[CompanyType.Power] = ElectricityColor;
            companyTypeColors[CompanyType.Gas] = GasColor;
            companyTypeColors[CompanyType.Water] = WaterColor;
            companyTypeColors[CompanyType.Mail] = MailColor;
            companyTypeColors[CompanyType.GovernmentService] = GovernmentColor;
            // GovernmentService and LocalCouncil share one colour, so both display identically.
            companyTypeColors[CompanyType.LocalCouncil] = GovernmentColor;
            companyTypeColors[CompanyType.Bank] = FinancialColor;
            companyTypeColors[CompanyType.Superannuation] = FinancialColor;
            companyTypeColors[CompanyType.HealthInsurance] = InsuranceColor;
            companyTypeColors[CompanyType.LifeInsurance] = InsuranceColor;
            companyTypeColors[CompanyType.VehicleInsurance] = InsuranceColor;
            companyTypeColors[CompanyType.HouseInsurance] = InsuranceColor;
            companyTypeColors[CompanyType.PetInsurance] = InsuranceColor;
            companyTypeColors[CompanyType.HealthProviders] = HealthColor;
            // RoadsideAssist, Ambulance and OtherMembership all resolve to MembershipsColor.
            companyTypeColors[CompanyType.RoadsideAssist] = MembershipsColor;
            companyTypeColors[CompanyType.Ambulance] = MembershipsColor;
            companyTypeColors[CompanyType.OtherMembership] = MembershipsColor;
        }

        private void SetupGradients()
        {
        }

        /// <summary>
        /// Returns the colour for a company type, or ChangeAddressColor if the type has no entry.
        /// </summary>
        public Color GetCompanyTypeColor(CompanyType companyType)
        {
            // Only the indexer sits inside the try, and the catch takes any Exception. A null
            // dictionary is therefore handled the same way as a missing key. Example: Boxes
            // returns RemovalistColor, while a CompanyType value that the constructor never added
            // returns ChangeAddressColor.
            try
            {
                // A missing key throws KeyNotFoundException; it is caught and reported, then the
                // fallback colour is returned.
                return companyTypeColors[companyType];
            }
            catch (Exception e)
            {
                // The logging runs on every miss, so an unmapped type that is drawn repeatedly is
                // logged once per call.
                Debug.LogException(e);
            }

            // The fallback is read from the property at call time. If ChangeAddressColor is
            // reassigned after construction, unmapped keys get the new value, but the
            // ChangeAddress dictionary entry keeps the old one.
            return ChangeAddressColor; //default color
        }

        /// <summary>
        /// Same lookup-with-fallback rule as GetCompanyTypeColor, applied to program sections.
        /// </summary>
        public Color GetProgramSectionColor(ProgramSection programSection)
        {
            // The constructor assigns seven sections, Agent through BondRefund. Those always hit
            // the dictionary unless it is replaced, and any other ProgramSection value reaches the
            // catch.
            try
            {
                // Example: ProgramSection.Agent returns the PhoneColor value stored during
                // construction, not a section colour of its own.
                return programSectionColors[programSection];
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // The fallback is the same one used for company types, so an unmapped section and the
            // ChangeAddress section look alike.
            return ChangeAddressColor; //default color
        }

        /// <summary>
        /// Gives the section colour as "#AARRGGBB", including the fallback colour when the section
        /// is unmapped.
        /// </summary>
        public string GetProgramSectionColorHex(ProgramSection programSection)
        {
            // No exception reaches the caller, because GetProgramSectionColor absorbs lookup
            // failures. An unmapped section yields the hex string of ChangeAddressColor instead of
            // throwing.
            return GetProgramSectionColor(programSection).ToHex();
        }

    }
}
