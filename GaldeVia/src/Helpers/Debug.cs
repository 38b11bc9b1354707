/*
 * Logging front end in which only errors and exceptions do anything: error messages become App
 * Center Analytics events and exceptions go to App Center Crashes, while the other levels discard
 * their input.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;

namespace GaldeVia.Helpers
{
    public static class Debug
    {
        public static void Log(string message) {
        }

        public static void LogInfo(string message) {
        }

        public static void LogDebug(string message) {
        }

        public static void LogError(string message) {
            Analytics.TrackEvent(message);
        }

        public static void LogException(Exception ex) {
            Crashes.TrackError(ex);
        }

        public static void LogWarning(string message) {

        }

    }
}
