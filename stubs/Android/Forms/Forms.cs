// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android.dll): Forms.Init
// and what it installs for Xamarin.Forms - platform services (main-thread queue, ticker for
// animations, timers, RuntimePlatform = Android), the system resources provider and the
// IDeserializer that keeps Application.Properties in a file in the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AndroidStandIn;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>Stand-in for Xamarin.Forms.Forms (Android): Init as Android's.</summary>
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            var looper = MainLooper.Current;
            Device.PlatformServices = new AndroidPlatformServices(looper);
            Device.Info = new AndroidDeviceInfo();
            // Always Phone here, while Xamarin.Forms on Android picks Phone or Tablet from the
            // screen size.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            Ticker.SetDefault(new LooperTicker(looper));
            DependencyService.Register<IDeserializer, PropertiesDeserializer>();
            DependencyService.Register<ISystemResourcesProvider, AndroidResourcesProvider>();
            IsInitialized = true;
        }
    }
}

namespace AndroidStandIn
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly MainLooper _looper;

        public AndroidPlatformServices(MainLooper looper) => _looper = looper;

        public bool IsInvokeRequired => !_looper.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light, unlike Android's platform, which follows the system night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _looper.Post(action);

        public Ticker CreateTicker() => new LooperTicker(_looper);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                return string.Concat(bytes.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>Android's named font sizes (sp).</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The cancellation token is ignored here.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Http.GetStreamAsync(uri);

        /// <summary>
        /// Throws here, whereas Xamarin.Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() =>
            throw new NotSupportedException("Isolated storage is not part of the Android stand-in.");

        /// <summary>
        /// Only logs the URI, where Android's platform starts a view intent to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Logcat.WriteLine("I/OpenUri: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => _looper.StartTimer(interval, callback);

        public void QuitApplication() => AndroidLauncher.RequestFinish(null);

        /// <summary>
        /// A fixed size capped at 100 by 40 instead of measuring a native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 40)));
    }

    /// <summary>The animation ticker: 60 signals a second on the main thread while animations run.</summary>
    internal sealed class LooperTicker : Ticker
    {
        private readonly MainLooper _looper;
        private Timer _timer;
        private int _pending;

        public LooperTicker(MainLooper looper) => _looper = looper;

        protected override void EnableTimer()
        {
            _timer?.Dispose();
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _pending, 1) == 1) return;
                _looper.Post(() =>
                {
                    Interlocked.Exchange(ref _pending, 0);
                    SendSignals(-1);
                });
            }, null, 0, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        /// <summary>
        /// Fixed screen metrics here, while Android's platform reads them from the device display.
        /// </summary>
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(411.43, 891.43);
        public override double ScalingFactor => 2.625;
    }

    /// <summary>The default styles Android's platform provides (Device.Styles keys).</summary>
    internal sealed class AndroidResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            void Add(string key, double size) =>
                dictionary[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            Add(Device.Styles.TitleStyleKey, 24);
            Add(Device.Styles.SubtitleStyleKey, 16);
            Add(Device.Styles.BodyStyleKey, 16);
            Add(Device.Styles.CaptionStyleKey, 12);
            Add(Device.Styles.ListItemTextStyleKey, 16);
            Add(Device.Styles.ListItemDetailTextStyleKey, 14);
            return dictionary;
        }
    }

    /// <summary>
    /// Keeps Application.Properties in PropertyStore.forms in the app's data folder, written with
    /// a DataContractSerializer as Android's platform does.
    /// </summary>
    internal sealed class PropertiesDeserializer : IDeserializer
    {
        private static readonly object Gate = new object();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (Gate)
            {
                var path = AndroidEnvironment.PropertiesFile;
                if (!File.Exists(path)) return Task.FromResult<IDictionary<string, object>>(null);
                try
                {
                    using (var stream = File.OpenRead(path))
                    using (var reader = XmlDictionaryReader.CreateTextReader(stream, XmlDictionaryReaderQuotas.Max))
                    {
                        var dcs = new DataContractSerializer(typeof(Dictionary<string, object>));
                        return Task.FromResult<IDictionary<string, object>>((IDictionary<string, object>)dcs.ReadObject(reader));
                    }
                }
                catch (Exception ex)
                {
                    Logcat.WriteLine("W/Xamarin.Forms: could not read properties: " + ex.Message);
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (Gate)
            {
                var path = AndroidEnvironment.PropertiesFile;
                var temp = path + ".tmp";
                using (var stream = File.Create(temp))
                using (var writer = XmlDictionaryWriter.CreateTextWriter(stream, Encoding.UTF8))
                {
                    var dcs = new DataContractSerializer(typeof(Dictionary<string, object>));
                    dcs.WriteObject(writer, new Dictionary<string, object>(properties));
                    writer.Flush();
                }
                File.Move(temp, path, true);
            }
            return Task.CompletedTask;
        }
    }
}
