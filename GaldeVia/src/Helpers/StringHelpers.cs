using System.Net;
using System.Text.RegularExpressions;

namespace GaldeVia.Helpers
{
    public static class StringHelpers
    {
        /// <summary>
        /// Plain text of an HTML fragment: source white space collapses as a browser would, line
        /// breaks and paragraph, block and list-item ends become new lines, other tags are dropped
        /// and entities decoded.
        /// </summary>
        public static string ParseFromHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                return "";

            var text = Regex.Replace(html, @"\s+", " ");
            text = Regex.Replace(text, @"<\s*br\s*/?\s*>|<\s*/\s*(p|div|li|h[1-6])\s*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            return Regex.Replace(text, @" *\n *", "\n").Trim();
        }

        /// <summary>
        /// Keeps the digits and a leading plus only, so "(03) 9123-4567" becomes "0391234567" for a
        /// tel: link.
        /// </summary>
        public static string ReformatPhone(string phone)
        {
            var digits = Regex.Replace(phone, "[^0-9]", "");
            return phone.TrimStart().StartsWith("+") ? "+" + digits : digits;
        }

        /// <summary>
        /// Trims the address and adds "http://" when it has no http or https scheme, so
        /// "www.example.com" becomes "http://www.example.com".
        /// </summary>
        public static string ReformatUrl(string url)
        {
            url = url.Trim();
            return Regex.IsMatch(url, "^https?://", RegexOptions.IgnoreCase) ? url : "http://" + url;
        }
    }
}
