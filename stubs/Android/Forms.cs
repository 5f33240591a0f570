// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init sets Xamarin.Forms going on this machine
// (platform services, the main thread, alerts and action sheets, opened links, appearing pages),
// and FormsApplicationActivity passes the activity's lifecycle to the Application. No renderer:
// AndroidHost shows the screen as text.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone; on Android, Xamarin.Forms reports Tablet on large
            // screens.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            MessagingCenter.Subscribe<Page, AlertArguments>(activity, Page.AlertSignalName, (page, args) =>
                AndroidDevice.Dialog = new DeviceDialog(
                    $"alert \"{args.Title}\": {args.Message} [{args.Accept}]{(args.Cancel == null ? "" : $" [{args.Cancel}]")}",
                    answer => args.SetResult(answer == args.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(activity, Page.ActionSheetSignalName, (page, args) =>
                AndroidDevice.Dialog = new DeviceDialog(
                    $"action sheet \"{args.Title}\": {string.Join(" ", args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).Where(b => b != null).Select(b => $"[{b}]"))}",
                    args.SetResult));
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// System resources are an empty dictionary, so system styles looked up by key are not
            /// found, unlike on Android.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        private class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Pixels equal scaled units with a factor of 1, unlike Android, where the factor is
            /// the screen density.
            /// </summary>
            public override Size PixelScreenSize => ScaledScreenSize;
            public override Size ScaledScreenSize => new Size(AndroidDevice.ScreenWidth, AndroidDevice.ScreenHeight);
            public override double ScalingFactor => 1;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>A dialog that the device shows until its user answers it.</summary>
    public class DeviceDialog
    {
        public DeviceDialog(string text, Action<string> answer)
        {
            Text = text;
            Answer = answer;
        }

        public string Text { get; }
        public Action<string> Answer { get; }
    }

    /// <summary>The device: its screen, its main thread and what it shows.</summary>
    public static class AndroidDevice
    {
        private static readonly BlockingCollection<Action> mainQueue = new BlockingCollection<Action>();
        private static Thread mainThread;

        public static int ScreenWidth => int.TryParse(Environment.GetEnvironmentVariable("DEVICE_SCREEN_WIDTH"), out var width) ? width : 360;
        public static int ScreenHeight => 640;

        public static DeviceDialog Dialog { get; set; }

        public static bool IsMainThread => Thread.CurrentThread == mainThread;

        public static void Show(string line) => Console.WriteLine($"device: {line}");

        public static void Post(Action action) => mainQueue.Add(action);

        /// <summary>Runs the main thread's queue on the calling thread, which becomes the main thread.</summary>
        public static void RunMainLoop()
        {
            mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            foreach (var action in mainQueue.GetConsumingEnumerable())
            {
                action();
            }
        }

        public static void StopMainLoop() => mainQueue.CompleteAdding();

        private class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => AndroidDevice.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    AndroidDevice.Post(() => { d(state); done.Set(); });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class FormsApplicationActivity : global::Android.App.Activity
    {
        private Application application;
        private bool paused;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(Application.MainPage))
                    application.MainPage?.SendAppearing();
            };
            application.MainPage?.SendAppearing();
        }

        protected override void OnStart()
        {
            application?.SendStart();
        }

        protected override void OnResume()
        {
            if (paused)
                application?.SendResume();
            paused = false;
        }

        protected override void OnPause()
        {
            paused = true;
            application?.SendSleep();
        }
    }

    internal class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !AndroidDevice.IsMainThread;

        /// <summary>
        /// Always dark, where Xamarin.Forms on Android reports the system's light or dark setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => AndroidDevice.Post(action);

        public Ticker CreateTicker() => new MainThreadTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                var response = await client.GetAsync(uri, cancellationToken);
                return new MemoryStream(await response.Content.ReadAsByteArrayAsync());
            }
        }

        /// <summary>
        /// Files go to a folder under the machine's temporary folder, not to the app's private
        /// storage as on Android.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => new CacheStorage();

        /// <summary>
        /// Only prints the link; on Android, Xamarin.Forms starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => AndroidDevice.Show($"opened {uri.OriginalString}");

        private static readonly System.Collections.Generic.HashSet<Timer> timers = new System.Collections.Generic.HashSet<Timer>();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(state => AndroidDevice.Post(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                    lock (timers) timers.Remove(timer);
                }
            }), null, interval, interval);
            lock (timers) timers.Add(timer);
        }

        public void QuitApplication() => AndroidDevice.StopMainLoop();

        /// <summary>The size a native control would ask for: text by its length, images by their request.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = (view as Label)?.Text ?? (view as Button)?.Text ?? string.Empty;
            // Estimates the size instead of measuring a native control: a button reading "Save"
            // asks for 4×8+24 = 56 by 40, and with a width constraint of 28 it wraps to 28 by 80.
            var width = view is Image ? Math.Max(view.WidthRequest, 24) : text.Length * 8 + (view is Button ? 24 : 0);
            var height = view is Image ? Math.Max(view.HeightRequest, 24) : view is Button ? 40 : 20;
            if (!double.IsInfinity(widthConstraint) && width > widthConstraint && widthConstraint > 0)
            {
                height *= Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }

            return new SizeRequest(new Size(width, height));
        }

        /// <summary>The app's store for cached files: a folder in the system's temporary folder.</summary>
        private class CacheStorage : IIsolatedStorageFile
        {
            private static readonly string root = Path.Combine(Path.GetTempPath(), "DeckSuggester.cache");

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Path.Combine(root, path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Path.Combine(root, path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Path.Combine(root, path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Path.Combine(root, path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
                Task.FromResult<Stream>(new FileStream(Path.Combine(root, path), mode, access, share));
        }

        private class MainThreadTicker : Ticker
        {
            private Timer timer;

            protected override void EnableTimer()
            {
                timer = new Timer(state => AndroidDevice.Post(() => SendSignals()), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }
}
