/*
 * Plain contact record for a person or company, with phones, email, web and address, tagged with a
 * program section, a company type and an optional ServiceProvider.
 */
using GaldeVia.Helpers;
using Newtonsoft.Json;

namespace GaldeVia.Models
{
  public class Contact
  {
    public string FirstName { get; set; }
    public string LastName { get; set; }
    /// <summary>
    /// Joins the names with one space; a null LastName gives "First " with a trailing space.
    /// </summary>
    public string FullName { get { return this.FirstName + " " + this.LastName; } }
    public string CompanyName { get; set; }
    public string MobilePhone { get; set; }
    public string WorkPhone { get; set; }
    public string Email { get; set; }
    public string Website { get; set; }
    public string Address { get; set; }
    public string ImageUrl { get; set; }
    public string ContactType { get; set; }
    public Xamarin.Forms.Color ContactTypeColor { get; set; }
    public Enums.ProgramSection ProgramSection { get; set; }
    public Enums.CompanyType CompanyType { get; set; }
    public ServiceProvider ServiceProvider { get; set; }
  }
}
