// What the Android head's MainActivity does, and no more: the platform (here the stand-in in
// stubs/Platform), the head's IDeviceInformation, then App created, made current and started on
// the main thread. Each page that comes on screen is printed; Ctrl+C stops.
using System;
using System.Threading;
using GaldeVia.DependencyServices;
using GaldeVia.Platform;
using Xamarin.Forms;

namespace GaldeVia.Host
{
    class DeviceInformation : IDeviceInformation
    {
        // The version name of the app, as the package gives it on the phone.
        public string GetDeviceVersion() => typeof(App).Assembly.GetName().Version.ToString(3);
    }

    public static class Program
    {
        /// <summary>
        /// Starts the platform, registers the head's services and starts the app on the main thread.
        /// </summary>
        public static void StartApp()
        {
            PhonePlatform.Start();
            DependencyService.Register<IDeviceInformation, DeviceInformation>();

            PhonePlatform.Run(() =>
            {
                var app = new App();
                Application.SetCurrentApplication(app);
                app.PageAppearing += (sender, page) =>
                {
                    if (!(page is IPageContainer<Page>))
                        Console.WriteLine("page: " + page.GetType().Name);
                };
                app.SendStart();
            });
        }

        static void Main()
        {
            StartApp();

            using var stop = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Cancel();
            };
            PhonePlatform.RunMainLoop(stop.Token);
        }
    }
}
