using Xamarin.Forms;

namespace GaldeVia.CustomRenderers
{
    /// <summary>
    /// Entry for free text such as membership numbers; the platform renderer draws it.
    /// </summary>
    public class TextEntry : Entry
    {
        public TextEntry()
        {
            Keyboard = Keyboard.Text;
        }
    }
}
