// Stand-in for the Android platform services of Xamarin.Forms (Device.PlatformServices): the main
// thread and timers of PhonePlatform, named font sizes as Android gives them, hashes, HTTP streams,
// a per-app file store in a folder, and text measured roughly since nothing is drawn.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GaldeVia.Platform
{
    class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => !PhonePlatform.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light in this stub, whereas Xamarin.Forms on Android reports Dark when the system
        /// runs in night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => PhonePlatform.Post(action);

        public Ticker CreateTicker() => new MainThreadTicker();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => PhonePlatform.Post(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }));
        }

        public void OpenUriAction(Uri uri) => PhonePlatform.OpenUri(uri);

        public void QuitApplication() => PhonePlatform.Quit();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Hex(SHA256.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Hex(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        static string Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

        // Android's sizes in scaled pixels.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        // No platform colour names are known here.
        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync(cancellationToken);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore();

        // A text is laid out at half an em a character, wrapped to the width, 1.2 em a line.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var (text, fontSize) = view switch
            {
                Label label => (label.Text, label.FontSize),
                Button button => (button.Text, button.FontSize),
                Entry entry => (entry.Text ?? entry.Placeholder, entry.FontSize),
                Editor editor => (editor.Text, editor.FontSize),
                _ => ("", 14d),
            };
            var width = (text ?? "").Length * fontSize / 2;
            var lines = double.IsInfinity(widthConstraint) || width <= widthConstraint ? 1 : Math.Ceiling(width / widthConstraint);
            var size = new Size(Math.Min(width, widthConstraint), Math.Min(lines * fontSize * 1.2, heightConstraint));
            return new SizeRequest(size, size);
        }

        // The animation ticker: while animations run, it signals every 16 ms on the main thread.
        class MainThreadTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() =>
                timer = new Timer(_ => PhonePlatform.Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }

        // The app's private files, in a folder under the temporary folder.
        class FolderStore : IIsolatedStorageFile
        {
            static readonly string root = Path.Combine(Path.GetTempPath(), "GaldeVia.Platform", "files");

            static string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }
    }
}
