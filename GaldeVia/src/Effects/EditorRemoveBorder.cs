using Xamarin.Forms;

namespace GaldeVia.Effects
{
    /// <summary>
    /// Removes the border of an editor, so the surrounding EntryFrame is its only outline; the platform
    /// effect "GaldeVia.EditorRemoveBorder" does the drawing.
    /// </summary>
    public class EditorRemoveBorder : RoutingEffect
    {
        public EditorRemoveBorder() : base("GaldeVia.EditorRemoveBorder")
        {
        }
    }
}
