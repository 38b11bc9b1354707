using System.Globalization;
using System.Text.RegularExpressions;

namespace GaldeVia.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Splits a Pascal-case name into words, keeping runs of capitals together: "LocalCouncil"
        /// gives "Local Council" and "PayTV" gives "Pay TV".
        /// </summary>
        public static string ToSentence(this string text)
        {
            return Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        /// <summary>
        /// Capitalises the first letter of each word and lowers the rest: "PAY TV" gives "Pay Tv".
        /// </summary>
        public static string ToProper(this string text)
        {
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(text.ToLowerInvariant());
        }
    }
}
