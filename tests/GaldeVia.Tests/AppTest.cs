using System;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.Generic;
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
            // The app blocks pool threads while it waits for its loads; a 2-core machine starts with 2.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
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

        protected static void Start()
        {
            // On the phone a new start is a new process: the earlier app's subscriptions end with it.
            if (Helpers.AppManager.GetInstance() is Helpers.AppManager old)
            {
                MessagingCenter.Unsubscribe<Helpers.AppManager>(old, "RefreshDashboard");
                MessagingCenter.Unsubscribe<Helpers.AppManager, int>(old, "PopPages");
                MessagingCenter.Unsubscribe<Helpers.AppManager, Models.Enums.CompanyType>(old, "ChangeCompanyListTab");
                MessagingCenter.Unsubscribe<Helpers.AppManager>(old, Helpers.AppManager.APP_RESUMED);
            }
            Host.Program.StartApp();
        }

        protected static async Task<T> Shows<T>() where T : Page
        {
            Assert.True(await PhonePlatform.WaitUntil(() => Current is T, Timeout), $"{typeof(T).Name} expected, {Current?.GetType().Name} shown");
            return (T)Current;
        }

        protected static async Task Until(Func<bool> condition, string what) => Assert.True(await PhonePlatform.WaitUntil(condition, Timeout), what);

        protected static T On<T>(Func<T> func) => PhonePlatform.Invoke(func);

        protected static void On(Action action) => PhonePlatform.Run(action);

        /// <summary>The view model of the current page.</summary>
        protected static T ViewModel<T>() => On(() => (T)Current.BindingContext);

        protected static T Named<T>(string name) => On(() => Current.FindByName<T>(name));

        protected static string Text(string labelName) => On(() => Current.FindByName<Label>(labelName).Text);

        protected static void Type(string entryName, string text) => On(() => Current.FindByName<Entry>(entryName).Text = text);

        protected static void Click(string buttonName) => On(() => Tap(Current.FindByName<Button>(buttonName)));

        /// <summary>A finger on a button: Pressed, Released, Clicked (some pages act on Pressed).</summary>
        static void Tap(IButtonController button)
        {
            button.SendPressed();
            button.SendReleased();
            button.SendClicked();
        }

        protected static void Command(object viewModelCommand, object parameter = null) => On(() => ((System.Windows.Input.ICommand)viewModelCommand).Execute(parameter));

        /// <summary>The page's elements, list headers included.</summary>
        protected static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.Concat(new[] { (element as ListView)?.Header as Element }.Where(h => h != null))
                .SelectMany(child => new[] { child }.Concat(Descendants(child)));

        /// <summary>The texts of the labels, buttons and entries on the current page.</summary>
        protected static List<string> Texts() => On(() => Descendants(Current).Select(e => (e as Label)?.Text ?? (e as Button)?.Text ?? (e as Entry)?.Text).Where(t => t != null).ToList());

        /// <summary>The rows of a list, those of a grouped list inside its groups.</summary>
        static IEnumerable<object> Rows(ListView list) =>
            list.ItemsSource?.Cast<object>().SelectMany(r => list.IsGroupingEnabled ? ((IEnumerable)r).Cast<object>() : new[] { r }) ?? Enumerable.Empty<object>();

        /// <summary>Taps the row of this item in the list on the current page that shows it.</summary>
        protected static void Tap(object item) => On(() => Descendants(Current).OfType<ListView>().First(l => Rows(l).Contains(item)).SelectedItem = item);

        /// <summary>Taps the first matching row of a list on the current page, once it is listed.</summary>
        protected static async Task Tap<T>(Func<T, bool> match) where T : class
        {
            T item = null;
            await Until(() => (item = Descendants(Current).OfType<ListView>().SelectMany(Rows).OfType<T>().FirstOrDefault(match)) != null, "a row to tap");
            Tap(item);
        }

        /// <summary>Selects the item in the named list, as a tap on its row does.</summary>
        protected static void Select(string listName, object item) => On(() => Named<ListView>(listName).SelectedItem = item);

        /// <summary>Presses the button, or taps the label, with this text on the current page.</summary>
        protected static void Press(string text) => On(() =>
        {
            // A text, else an image's file name (the tap is on the image or a view around it).
            var view = Descendants(Current).OfType<View>().FirstOrDefault(v => ((v as Label)?.Text ?? (v as Button)?.Text) == text)
                ?? Descendants(Current).OfType<Image>().First(i => (i.Source as FileImageSource)?.File == text);
            while (!(view is Button) && !view.GestureRecognizers.Any() && view.Parent is View parent)
                view = parent;
            if (view is IButtonController button)
                Tap(button);
            else
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    tap.SendTapped(view);
        });

        protected static async Task<string> AlertAfter(Action action)
        {
            var count = PhonePlatform.Alerts.Count;
            action();
            await Until(() => PhonePlatform.Alerts.Count > count, "an alert");
            var alert = PhonePlatform.Alerts[count];
            return alert.Title + " | " + alert.Message;
        }

        /// <summary>Sign-in as a user does it: phone number, the code from the server's outbox, ConfirmAddressPage.</summary>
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

        /// <summary>Sets both PIN entries of EnterNewPinPage and presses Next.</summary>
        protected static void EnterNewPin(string pin, string confirm)
        {
            var entries = On(() => Descendants(Current).OfType<Entry>().ToList());
            On(() => { entries[0].Text = pin; entries[1].Text = confirm; });
            Press("Next");
        }

        /// <summary>Sign-in and onboarding with no moving address and no calendar, up to EnterNewPinPage.</summary>
        protected static async Task OnboardAsync(string mobile = Olivia)
        {
            await ToCalendarPageAsync(mobile);
            Press("No Thanks");
            await Shows<Views.WelcomePage>();
            Press("Skip");
            await Shows<Views.EnterNewPinPage>();
        }

        /// <summary>Sign-in and onboarding with no moving address, up to AddCalendarEventsPage.</summary>
        protected static async Task ToCalendarPageAsync(string mobile = Olivia)
        {
            await SignInAsync(mobile);
            Press("Confirm Address");
            await Shows<Views.ConfirmDatePage>();
            Press("Confirm Date");
            await Shows<Views.ConfirmMovingAddressPage>();
            Press("Not Sure Yet");
            await Shows<Views.AddCalendarEventsPage>();
        }

        /// <summary>Restarts the app as the phone does after it was closed, then unlocks it with the PIN.</summary>
        protected static async Task<Views.Dashboard> RestartToDashboardAsync()
        {
            Start();
            await Shows<Views.EnterPinPage>();
            Type("enterPIN", "1234");
            Click("nextButton");
            return await Shows<Views.Dashboard>();
        }

        /// <summary>
        /// Signs in, onboards, saves PIN 1234 as EnterNewPinPage would (it waits 10 s before the
        /// dashboard, which NewPinIsSavedAndOpensTheDashboard goes through) and unlocks the restarted app.
        /// </summary>
        protected static async Task<Views.Dashboard> ToDashboardAsync(string mobile = Olivia)
        {
            await OnboardAsync(mobile);
            Helpers.AppManager.SavePIN("1234");
            return await RestartToDashboardAsync();
        }
    }
}
