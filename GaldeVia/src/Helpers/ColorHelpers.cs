/*
 * Converts a Xamarin.Forms color to an eight-digit hex string with alpha first, as #AARRGGBB.
 */
using Xamarin.Forms;

namespace GaldeVia.Helpers
{
    public static class ColorHelpers
    {
        public static string ToHex(this Color color)
        {
            int red = (int)(color.R * 255);
            int green = (int)(color.G * 255);
            int blue = (int)(color.B * 255);
            int alpha = (int)(color.A * 255);
            // Each 0–1 component is scaled to 0–255 and truncated, so R=0.5 gives 127, written 7F.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", alpha, red, green, blue);
        }
    }
}
