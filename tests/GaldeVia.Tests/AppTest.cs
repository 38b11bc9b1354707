using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GaldeVia.Platform;
using Plugin.Calendars;
using Plugin.Permissions;
using Xamarin.Forms;
using Xunit;

// AppManager, Settings and the platform are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GaldeVia.Tests
{
    /// <summary>
    /// The backend replacement (stubs/Server), started once on a free 127.0.0.1 port with its own outbox.
    /// </summary>
    static class Backend
    {
        public static readonly string Outbox = Path.Combine(Path.GetTempPath(), "galdevia-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Url;
        static readonly HttpClient http = new HttpClient();

        static Backend()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();

            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Server.dll"));
            start.ArgumentList.Add("--urls");
            start.ArgumentList.Add(Url.TrimEnd('/'));
            start.Environment["GALDEVIA_OUTBOX"] = Outbox;
            var server = Process.Start(start);
            server.OutputDataReceived += (sender, e) => { };
            server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Kill();

            for (var tries = 0; ; tries++)
            {
                try { http.GetStringAsync(Url + "api/Checklist/GetCleaningVideos").Wait(); break; }
                catch when (tries < 100) { Task.Delay(100).Wait(); }
            }
        }

        public static JsonNode State(int vacateID) => JsonNode.Parse(http.GetStringAsync(Url + "api/State?vacateID=" + vacateID).Result);

        /// <summary>The last verification code the server sent to the mobile.</summary>
        public static string LastCode(string mobile)
        {
            var file = Directory.GetFiles(Outbox, $"sms-{mobile}-*").OrderBy(f => f).Last();
            return Regex.Match(File.ReadAllText(file), @"\b\d{4}\b").Value;
        }

        public static string[] Mail(string to) => Directory.Exists(Outbox) ? Directory.GetFiles(Outbox, $"mail-{to}-*").Select(File.ReadAllText).ToArray() : new string[0];
    }

    /// <summary>
    /// Each test starts the app as the example host does, with a fresh settings file, against the backend replacement.
    /// </summary>
    public abstract class AppTest
    {
        protected const string Olivia = "0412345678", James = "0423456789", NoBond = "0434567890";
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("GALDEVIA_SERVER", Backend.Url);
            Environment.SetEnvironmentVariable("GALDEVIA_SETTINGS", Path.Combine(Path.GetTempPath(), "galdevia-settings-" + Guid.NewGuid().ToString("N") + ".json"));
            PhonePlatform.Start();
            PhonePlatform.Reset();
            CrossCalendars.Current.Reset();
            CrossPermissions.Current.Reset();
        }

        /// <summary>Points the app at a port where nothing answers.</summary>
        protected static void ServerDown() => Environment.SetEnvironmentVariable("GALDEVIA_SERVER", "http://127.0.0.1:9/");

        protected static Page Current => PhonePlatform.CurrentPage;

        protected static void Start() => Host.Program.StartApp();

        protected static async Task<T> Shows<T>() where T : Page
        {
            Assert.True(await PhonePlatform.WaitUntil(() => Current is T, Timeout), $"{typeof(T).Name} expected, {Current?.GetType().Name} shown");
            return (T)Current;
        }

        protected static async Task Until(Func<bool> condition, string what) => Assert.True(await PhonePlatform.WaitUntil(condition, Timeout), what);

        protected static T On<T>(Func<T> func) => PhonePlatform.Invoke(func);

        protected static void On(Action action) => PhonePlatform.Run(action);

        protected static T Named<T>(string name) => On(() => Current.FindByName<T>(name));

        protected static string Text(string labelName) => On(() => Current.FindByName<Label>(labelName).Text);

        protected static void Type(string entryName, string text) => On(() => Current.FindByName<Entry>(entryName).Text = text);

        protected static void Click(string buttonName) => On(() => ((IButtonController)Current.FindByName<Button>(buttonName)).SendClicked());

        protected static void Command(object viewModelCommand, object parameter = null) => On(() => ((System.Windows.Input.ICommand)viewModelCommand).Execute(parameter));

        protected static async Task<string> AlertAfter(Action action)
        {
            var count = PhonePlatform.Alerts.Count;
            action();
            await Until(() => PhonePlatform.Alerts.Count > count, "an alert");
            var alert = PhonePlatform.Alerts[count];
            return alert.Title + " | " + alert.Message;
        }

        /// <summary>J1 as a user does it: phone number, the code from the server's outbox, ConfirmAddressPage.</summary>
        protected static async Task<Views.ConfirmAddressPage> SignInAsync(string mobile)
        {
            Start();
            await Shows<Views.EnterPhoneNumberPage>();
            Type("phoneNumber", mobile);
            Click("nextButton");
            await Shows<Views.EnterVerificationCodePage>();
            Type("verificationCode", Backend.LastCode(mobile));
            Click("nextButton");
            return await Shows<Views.ConfirmAddressPage>();
        }
    }
}
