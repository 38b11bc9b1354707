// Stand-in for the Microsoft.AppCenter, .Analytics and .Crashes packages (not served by NuGet
// here): no reporting service can be had, so each start, event and error is written as one line to
// standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Error.WriteLine("AppCenter: started " + string.Join(", ", services.Select(s => s.Name)));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static Task SetEnabledAsync(bool enabled)
        {
            Console.Error.WriteLine("Analytics: enabled " + enabled);
            return Task.CompletedTask;
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            string text = properties == null ? name : name + " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
            Console.Error.WriteLine("Analytics: " + text.Replace("\n", " "));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception)
        {
            Console.Error.WriteLine("Crashes: " + (exception.GetType().FullName + ": " + exception.Message).Replace("\n", " "));
        }
    }
}
