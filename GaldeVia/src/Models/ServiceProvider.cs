/*
 * Describes a company the user can hire or contact: name, logo, contact details, sort order,
 * company type and minimum cost. It also has checks for which program section a provider belongs
 * to. IDs come from a static counter when none is set, and negative IDs mark user-created
 * providers.
 */
using GaldeVia.Extensions;
using GaldeVia.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace GaldeVia.Models
{
  public class ServiceProvider
  {
    public string Name { get; set; }
    public int ID { get; set; }
    public string LogoUrl { get; set; }
    public string Website { get; set; }
    public int SortOder { get; set; }
    /// <summary>
    /// Read-only alias of SortOder, which holds the actual value.
    /// </summary>
    public int SortOrder { get { return this.SortOder;} }
    public bool Recommended { get; set; }
    public Enums.CompanyType CompanyType { get; set; }
    /// <summary>
    /// Bank reads "Banking" and OtherMembership reads "Membership"; other types use the enum name
    /// passed through ToSentence.
    /// </summary>
    public string ServiceType => this.CompanyType == Enums.CompanyType.Bank ? "Banking" : this.CompanyType == Enums.CompanyType.OtherMembership ? "Membership" : this.CompanyType.ToString().ToSentence();
    public string ActionText { get; set; }
    public int MinimumServiceCost { get; set; }
    [JsonIgnore]
    public Xamarin.Forms.Image CompanyLogoImage { get; set; }
    public string Phone { get; set; }
    public string Mobile { get; set; }
    public string Email { get; set; }

    /// <summary>
    /// Shared by every instance; the first one constructed gets 1000001.
    /// </summary>
    private static int idCounter = 1000000;

    /// <summary>
    /// ID is 0 in a new object, so construction always assigns the next counter value; a
    /// deserializer that sets ID afterwards replaces it.
    /// </summary>
    public ServiceProvider()
    {
      idCounter++;
      if (this.ID == 0)
        this.ID = idCounter;
    }

    public bool IsUserCreated { get { return this.ID < 0; } }

    /// <summary>
    /// Advances the counter again and assigns only if ID is still 0, for example after a load left
    /// it at 0.
    /// </summary>
    public void Initialize()
    {
      idCounter++;
      if (this.ID == 0)
        this.ID = idCounter;
    }

    /// <summary>
    /// Sets MinimumServiceCost to 139 only when Name matches the compared literal exactly, case
    /// included; otherwise the cost is left unchanged.
    /// </summary>
    public void MinimoversData()
    {
      if (this.Name == "MiniMovers")
        this.MinimumServiceCost = 139;
    }

    /// <summary>
    /// True only in the Disconnections section, and only for Phone, Internet, PayTV, Power, Gas or
    /// Water.
    /// </summary>
    public bool IsUtilityService(Enums.ProgramSection programSection)
    {
      return programSection == Enums.ProgramSection.Disconnections &&
             (this.CompanyType == Enums.CompanyType.Phone ||
              this.CompanyType == Enums.CompanyType.Internet ||
              this.CompanyType == Enums.CompanyType.PayTV ||
              this.CompanyType == Enums.CompanyType.Power ||
              this.CompanyType == Enums.CompanyType.Gas ||
              this.CompanyType == Enums.CompanyType.Water);
    }

    public bool IsMovingService()
    {
      return this.CompanyType == Enums.CompanyType.Removalist ||
             this.CompanyType == Enums.CompanyType.Boxes ||
             this.CompanyType == Enums.CompanyType.Vehicle;
    }

    /// <summary>
    /// Depends only on the section passed in; the provider's own fields are not read.
    /// </summary>
    public bool IsChangeOfAddressService(Enums.ProgramSection programSection)
    {
      return (programSection == Enums.ProgramSection.ChangeAddress);
    }
  }

}
