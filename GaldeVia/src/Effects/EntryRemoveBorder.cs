using Xamarin.Forms;

namespace GaldeVia.Effects
{
    /// <summary>
    /// Removes the border of an entry, so the surrounding EntryFrame is its only outline; the platform
    /// effect "GaldeVia.EntryRemoveBorder" does the drawing.
    /// </summary>
    public class EntryRemoveBorder : RoutingEffect
    {
        public EntryRemoveBorder() : base("GaldeVia.EntryRemoveBorder")
        {
        }
    }
}
