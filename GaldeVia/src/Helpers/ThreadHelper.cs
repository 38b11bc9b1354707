using System;
using Xamarin.Forms;

namespace GaldeVia.Helpers
{
    /// <summary>
    /// Knows the UI thread's id, given once by App, so work already on it runs at once.
    /// </summary>
    public static class ThreadHelper
    {
        private static int mainThreadId;

        public static void Initialize(int mainThreadId)
        {
            ThreadHelper.mainThreadId = mainThreadId;
        }

        /// <summary>
        /// Runs the action inline on the main thread; from any other thread it is queued there and
        /// this returns before it has run.
        /// </summary>
        public static void RunOnMainThread(Action action)
        {
            if (Environment.CurrentManagedThreadId == mainThreadId)
                action();
            else
                Device.BeginInvokeOnMainThread(action);
        }
    }
}
