/*
 * Records the startup thread, starts App Center analytics and crash reporting at launch, then
 * creates the AppManager. On resume it sends a resumed message through MessagingCenter and fetches
 * messages on a background task. Any exceptions from starting telemetry or from the resume work
 * are logged, not rethrown.
 */
using System;
using System.Threading.Tasks;
using GaldeVia.Helpers;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GaldeVia.Views;
using GaldeVia.ViewModels;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;
using Plugin.Settings;

namespace GaldeVia {
    public partial class App : Application {
        private AppManager appManager;

        public App() {
            InitializeComponent();

            ThreadHelper.Initialize(System.Environment.CurrentManagedThreadId);
        }

        protected override void OnStart() {
            // Handle when your app starts
            base.OnStart();

            // Catching failures here means the AppManager below is still created even if App
            // Center cannot start.
            try {
                AppCenter.Start("ios=YOUR_IOS_APP_SECRET;" + 
                                    "android=YOUR_ANDROID_APP_SECRET;",
                                    typeof(Analytics), typeof(Crashes));
                Analytics.SetEnabledAsync(true);
            } catch (Exception e) {
                Debug.LogException(e);
            }


            appManager = new AppManager(this);
        }

        protected override void OnSleep() {

        }

        protected override async void OnResume() {
            try {
                MessagingCenter.Send(AppManager.GetInstance(), AppManager.APP_RESUMED);

                // Task.Run starts GetMessagesAsync on a pool thread. Awaiting it keeps its
                // exceptions inside this try, which matters because an async void method has no
                // caller to receive them.
                await Task.Run(() => AppManager.GetInstance().GetMessagesAsync());
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }
    }
}
