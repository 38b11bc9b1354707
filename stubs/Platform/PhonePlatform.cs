// Stand-in for the Xamarin.Forms phone platform (what Forms.Init and the Android activity set up):
// Device.PlatformServices and Device.Info, one main thread that runs the app's UI work in order,
// timers and the animation ticker, OpenUri, alerts and action sheets, and the page lifecycle that
// the renderers drive (Appearing / Disappearing, a pop that ends after its animation). No
// renderer: nothing is drawn. Each URI opened and each alert shown is recorded and printed as
// one line; alerts are answered from a queue.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GaldeVia.Platform
{
    /// <summary>
    /// An alert or action sheet the app showed, with the button that answered it.
    /// </summary>
    public class Alert
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public List<string> Buttons { get; set; }
        public string Answer { get; set; }
    }

    public static class PhonePlatform
    {
        static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        static readonly ConcurrentQueue<string> answers = new ConcurrentQueue<string>();
        static readonly List<string> openedUris = new List<string>();
        static readonly List<Alert> alerts = new List<Alert>();
        static readonly List<Exception> errors = new List<Exception>();
        static readonly ManualResetEventSlim quit = new ManualResetEventSlim();
        static readonly object gate = new object();
        static Thread mainThread;
        static Page shownRoot, shownPage;
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<NavigationPage, object> popHooked = new System.Runtime.CompilerServices.ConditionalWeakTable<NavigationPage, object>();

        /// <summary>
        /// Sets up Xamarin.Forms as Forms.Init does on the phone and starts the main thread.
        /// Later calls do nothing.
        /// </summary>
        public static void Start()
        {
            lock (gate)
            {
                if (mainThread != null)
                    return;

                Device.PlatformServices = new PlatformServices();
                Device.Info = new PhoneInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());

                MessagingCenter.Subscribe<Page, AlertArguments>(gate, Page.AlertSignalName, (page, args) => ShowAlert(args));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(gate, Page.ActionSheetSignalName, (page, args) => ShowActionSheet(args));

                mainThread = new Thread(Loop) { Name = "main", IsBackground = true };
                mainThread.Start();
            }
        }

        /// <summary>
        /// Blocks until the token is cancelled or the app quits (Application.Quit).
        /// </summary>
        public static void RunMainLoop(CancellationToken token) => WaitHandle.WaitAny(new[] { token.WaitHandle, quit.WaitHandle });

        /// <summary>
        /// The page on screen: the top modal page or the main page, down to the current page of its
        /// navigation page.
        /// </summary>
        public static Page CurrentPage => shownPage;

        public static IReadOnlyList<string> OpenedUris { get { lock (gate) return openedUris.ToList(); } }

        public static IReadOnlyList<Alert> Alerts { get { lock (gate) return alerts.ToList(); } }

        /// <summary>
        /// Exceptions that escaped work on the main thread (on the phone, a crash).
        /// </summary>
        public static IReadOnlyList<Exception> Errors { get { lock (gate) return errors.ToList(); } }

        /// <summary>
        /// The button text that answers the next alert or action sheet not yet answered.
        /// </summary>
        public static void QueueAnswer(string answer) => answers.Enqueue(answer);

        public static void Reset()
        {
            lock (gate)
            {
                openedUris.Clear();
                alerts.Clear();
                errors.Clear();
            }
            while (answers.TryDequeue(out _)) { }
        }

        public static bool IsMainThread => Thread.CurrentThread == mainThread;

        internal static void Post(Action action) => work.Add(action);

        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
                return func();

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Run(Action action) => Invoke(() => { action(); return true; });

        /// <summary>
        /// Starts the work on the main thread; the task ends when the work's own task ends.
        /// </summary>
        public static Task RunAsync(Func<Task> func)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    await func();
                    done.SetResult(true);
                }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        /// <summary>
        /// Evaluates the condition on the main thread every 20 ms until it holds (true) or the
        /// timeout passes (false).
        /// </summary>
        public static async Task<bool> WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!Invoke(condition))
            {
                if (DateTime.UtcNow >= end)
                    return false;
                await Task.Delay(20);
            }
            return true;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in work.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    UpdateShownPage();
                }
                catch (Exception e)
                {
                    lock (gate)
                        errors.Add(e);
                    Console.Error.WriteLine("error: " + e);
                }
            }
        }

        // What the renderers do once the UI work is done: the page that left the screen gets
        // Disappearing, the page now on screen Appearing (both only once, Page keeps track).
        static void UpdateShownPage()
        {
            var app = Application.Current;
            if (app?.MainPage == null)
                return;

            var modals = app.NavigationProxy.ModalStack;
            var root = modals.Count > 0 ? modals[modals.Count - 1] : app.MainPage;
            // A page on screen has its renderer: alerts it shows reach the platform from then on.
            var page = root;
            page.IsPlatformEnabled = true;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
            {
                if (page is NavigationPage navigationPage && !popHooked.TryGetValue(navigationPage, out _))
                {
                    popHooked.Add(navigationPage, null);
                    ((INavigationPageController)navigationPage).PopRequested += OnPopRequested;
                }
                page = container.CurrentPage;
                page.IsPlatformEnabled = true;
            }

            if (root == shownRoot && page == shownPage)
                return;

            var leftPage = shownPage;
            var leftRoot = shownRoot;
            shownRoot = root;
            shownPage = page;

            leftPage?.SendDisappearing();
            if (leftRoot != root)
                leftRoot?.SendDisappearing();
            root.SendAppearing();
            page.SendAppearing();
        }

        // The navigation renderer animates a pop: the page leaves the stack when the animation
        // ends, after UI work already queued (as later main-thread work here).
        static void OnPopRequested(object sender, NavigationRequestedEventArgs args)
        {
            var done = new TaskCompletionSource<bool>();
            Post(() => done.SetResult(true));
            args.Task = done.Task;
        }

        static void ShowAlert(AlertArguments args)
        {
            var buttons = new[] { args.Accept, args.Cancel }.Where(b => b != null).ToList();
            var answer = Answer(args.Title, args.Message, buttons, args.Cancel);
            // The user taps the button after the dialog is up, so the answer comes as later work.
            Post(() => args.SetResult(answer != null && answer == args.Accept));
        }

        static void ShowActionSheet(ActionSheetArguments args)
        {
            var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).ToList();
            var answer = Answer(args.Title, null, buttons, args.Cancel);
            Post(() => args.SetResult(answer));
        }

        static string Answer(string title, string message, List<string> buttons, string cancel)
        {
            var answer = answers.TryDequeue(out var queued) ? queued : cancel;
            lock (gate)
                alerts.Add(new Alert { Title = title, Message = message, Buttons = buttons, Answer = answer });
            Console.WriteLine($"alert: {title} | {message} | [{string.Join(", ", buttons)}] -> {answer}");
            return answer;
        }

        internal static void OpenUri(Uri uri)
        {
            lock (gate)
                openedUris.Add(uri.OriginalString);
            Console.WriteLine("open: " + uri.OriginalString);
        }

        internal static void Quit() => quit.Set();

        // Continuations of awaits made on the main thread come back to it, as on the phone.
        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => PhonePlatform.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        // A phone screen: 1080 x 2340 pixels at 420 dpi, held upright.
        class PhoneInfo : DeviceInfo
        {
            public PhoneInfo() => CurrentOrientation = DeviceOrientation.Portrait;

            public override Size PixelScreenSize => new Size(1080, 2340);

            public override double ScalingFactor => 2.625;

            public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
        }

        // The platform's own styles (Device.Styles): the app uses none, so there are none.
        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}
