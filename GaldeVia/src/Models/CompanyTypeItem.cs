/*
 * Plain data for one selectable company type: its display text, enum value, colour and image.
 */
using Xamarin.Forms;

namespace GaldeVia.Models
{
  public class CompanyTypeItem
  {
    public string Description { get; set; }
    public Enums.CompanyType CompanyType { get; set; }
    public Color BackgroundColor { get; set; }
    public string ImageSource { get; set; }
  }
}
