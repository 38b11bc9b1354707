// Stand-in for the Plugin.DeviceInfo package (not served by NuGet here): the app's version and
// build come from the app's assembly, the manufacturer and model from this machine.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfoImplementation Current { get; } = new DeviceInfoImplementation();
    }

    public class DeviceInfoImplementation
    {
        static Version AppAssemblyVersion =>
            (Xamarin.Forms.Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly()).GetName().Version;

        /// <summary>
        /// major.minor.build of the app's assembly.
        /// </summary>
        public string AppVersion => AppAssemblyVersion.ToString(3);

        /// <summary>
        /// The revision number of the app's assembly.
        /// </summary>
        public string AppBuild => AppAssemblyVersion.Revision.ToString();

        public string Manufacturer => RuntimeInformation.OSDescription;

        public string Model => Environment.MachineName;
    }
}
