// Stands in for Xamarin.Forms.Forms of Xamarin.Forms.Platform.Android: Init sets Forms up on the
// Android stand-in (platform services, device info, the services Forms asks DependencyService for),
// with no renderers.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo(activity);
            // The idiom is always Phone here; Forms on Android sets Tablet when the smallest
            // screen width is 600 dp or more.
            Device.SetIdiom(TargetIdiom.Phone);
            // The direction is always left to right here; Forms on Android takes it from the
            // configuration's layout direction.
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            IsInitialized = true;
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            readonly Android.Util.DisplayMetrics metrics;
            /// <summary>
            /// The orientation stays Portrait here; Forms on Android follows the configuration as
            /// it changes.
            /// </summary>
            public AndroidDeviceInfo(Context context) { metrics = context.Resources.DisplayMetrics; CurrentOrientation = DeviceOrientation.Portrait; }
            public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);
            public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);
            public override double ScalingFactor => metrics.Density;
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();
            readonly Context context;
            public AndroidPlatformServices(Context context) { this.context = context; }

            Handler MainHandler => new Handler(Looper.MainLooper);
            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// The theme is always Light here; Forms on Android gives Dark when the system's night
            /// mode is on.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => MainHandler.Post(action);
            public Ticker CreateTicker() => new AndroidTicker(MainHandler);
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(input)));
            public string GetMD5Hash(string input) => Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)));
            static string Hex(byte[] bytes) => string.Concat(bytes.Select(b => b.ToString("x2")));

            /// <summary>The sizes (in dp) Forms uses on Android.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return useOldSizes ? 12 : 14;
                    case NamedSize.Medium: return useOldSizes ? 14 : 17;
                    case NamedSize.Large: return useOldSizes ? 18 : 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default:
                        return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// The token is ignored here and an unsuccessful status throws; Forms on Android passes
            /// the token on and returns null for such a status.
            /// </summary>
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => http.GetStreamAsync(uri);
            public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();

            /// <summary>An ACTION_VIEW intent for the uri: the phone opens it outside the app.</summary>
            public void OpenUriAction(Uri uri) => context.StartActivity(new Intent(Intent.ActionView) { DataString = uri.ToString() });

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                var handler = MainHandler;
                void Tick() { if (callback()) handler.PostDelayed(Tick, (long)interval.TotalMilliseconds); }
                handler.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }

            public void QuitApplication() => Looper.MainLooper.Quit();
            /// <summary>
            /// Every view measures zero by zero here; Forms on Android asks the view's renderer.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        }

        /// <summary>Animation frames every 16 ms on the main looper while any animation runs.</summary>
        sealed class AndroidTicker : Ticker
        {
            readonly Handler handler;
            bool enabled;
            public AndroidTicker(Handler handler) { this.handler = handler; }

            protected override void EnableTimer()
            {
                if (enabled) return;
                enabled = true;
                // Each frame reports 16 ms, however long it took; Forms' Android ticker reports
                // the time that actually passed.
                void Frame() { if (!enabled) return; SendSignals(16); handler.PostDelayed(Frame, 16); }
                handler.PostDelayed(Frame, 16);
            }

            protected override void DisableTimer() => enabled = false;
        }

        /// <summary>The app's private storage: a folder of the phone's storage.</summary>
        sealed class AppStorage : IIsolatedStorageFile
        {
            static string Full(string path) => Path.Combine(Android.Phone.StorageDir, path);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(Full(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
        }
    }
}
