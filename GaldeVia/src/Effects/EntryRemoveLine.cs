using Xamarin.Forms;

namespace GaldeVia.Effects
{
    /// <summary>
    /// Removes the underline of an entry, so the surrounding EntryFrame is its only outline; the platform
    /// effect "GaldeVia.EntryRemoveLine" does the drawing.
    /// </summary>
    public class EntryRemoveLine : RoutingEffect
    {
        public EntryRemoveLine() : base("GaldeVia.EntryRemoveLine")
        {
        }
    }
}
