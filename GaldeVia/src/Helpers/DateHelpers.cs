/*
 * Turns a past DateTime into a short English phrase such as "3 hours ago", choosing the unit from
 * the time elapsed on the local clock.
 */
using System;

namespace GaldeVia.Helpers
{
    public static class DateHelpers
    {
       public static string TimeAgo(this DateTime dateTime)
        {
            string result = string.Empty;
            var timeSpan = DateTime.Now.Subtract(dateTime);

            // DateTime.MinValue is treated as no date and gives an empty string.
            if (dateTime == DateTime.MinValue)
            {
                return "";
            }

            // A future date gives a negative span and also lands in this branch.
            if (timeSpan <= TimeSpan.FromSeconds(60))
            {
                result = string.Format("{0} seconds ago", timeSpan.Seconds);
            }
            else if (timeSpan <= TimeSpan.FromMinutes(60))
            {
                // Only the Minutes component of the span is used, so 5 minutes 40 seconds reads "5
                // minutes ago".
                result = timeSpan.Minutes > 1 ? string.Format("{0} minutes ago", timeSpan.Minutes) : "1 minute ago";
            }
            else if (timeSpan <= TimeSpan.FromHours(24))
            {
                result = timeSpan.Hours > 1 ? string.Format("{0} hours ago", timeSpan.Hours) : "1 hour ago";
            }
            else if (timeSpan <= TimeSpan.FromDays(30))
            {
                result = timeSpan.Days > 1 ? string.Format("{0} days ago", timeSpan.Days) : "yesterday";
            }
            else if (timeSpan <= TimeSpan.FromDays(365))
            {
                // Months are whole 30-day blocks: 95 days gives floor(95/30) = 3, shown as "3
                // months ago", while 31–59 days reads "one month ago".
                int months = Convert.ToInt32(Math.Floor((double)timeSpan.Days / 30));
                result = months <= 1 ? "one month ago" : months.ToString() + " months ago";
            }
            else
            {
                // Years are whole 365-day blocks: 800 days gives 800 / 365 = 2 by integer
                // division.
                result = timeSpan.Days > 365 ? string.Format("{0} years ago", timeSpan.Days / 365) : "1 year ago";
            }
          
            return result;
        }
    }
}
