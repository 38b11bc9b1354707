using Xamarin.Forms;

namespace GaldeVia.CustomRenderers
{
    /// <summary>
    /// Search bar of the company lists; the platform renderer draws it.
    /// </summary>
    public class CustomSearchBar : SearchBar
    {
    }
}
