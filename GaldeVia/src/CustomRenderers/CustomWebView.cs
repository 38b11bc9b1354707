using Xamarin.Forms;

namespace GaldeVia.CustomRenderers
{
    /// <summary>
    /// Web view of the change-of-address email; the platform renderer draws it.
    /// </summary>
    public class CustomWebView : WebView
    {
    }
}
