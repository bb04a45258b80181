// Part of the Android stand-in: the Xamarin.Forms platform services of the phone (Device.PlatformServices,
// Device.Info, the animation ticker, the system resources).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Android.StandIn
{
    sealed class PlatformServices : IPlatformServices
    {
        static readonly HttpClient http = new HttpClient();
        readonly Handset handset;

        public PlatformServices(Handset handset)
        {
            this.handset = handset;
        }

        public bool IsInvokeRequired => !handset.Main.IsCurrent;

        /// <summary>
        /// RequestedTheme is always Light here, whatever the system setting; Forms on Android
        /// follows the device's night mode.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            handset.Main.Enqueue(action);
        }

        public Ticker CreateTicker()
        {
            handset.Ticker = new FrameTicker(handset);
            return handset.Ticker;
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        public string GetHash(string input)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public string GetMD5Hash(string input)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        /// <summary>Font sizes in dp, as a phone's default text appearance gives them.</summary>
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
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name)
        {
            // Every name gives Color.Default here, where Forms on Android looks the name up among
            // the system's colours.
            return Color.Default;
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication()
        {
            return new IsolatedStorage(Path.Combine(handset.Dir, "storage"));
        }

        public void OpenUriAction(Uri uri)
        {
            handset.Open(uri.OriginalString);
        }

        /// <summary>Runs the callback on the main thread after each interval until it returns false.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            handset.StartTimer(interval, callback);
        }

        public void QuitApplication()
        {
            handset.Activity?.Finish();
        }

        /// <summary>
        /// No native view measures here, so a view's size is estimated from what it shows: its text
        /// at its font size, or a touch-sized box.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14;
            switch (view)
            {
                case Label label:
                    text = ScreenReader.LabelText(label);
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    fontSize = entry.FontSize;
                    break;
            }
            if (text == null)
                return new SizeRequest(new Size(40, 40));
            var lines = text.Split('\n');
            // A phone measures the native view. Here each character is taken as 0.55 of the font
            // size wide and each line as 1.4 of it high: "Save" at 14 gives 4 × 14 × 0.55 = 30.8
            // by 19.6.
            var width = lines.Max(l => l.Length) * fontSize * 0.55;
            var rows = lines.Length;
            if (!double.IsInfinity(widthConstraint) && width > widthConstraint && widthConstraint > 0)
            {
                rows += (int)(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, rows * fontSize * 1.4));
        }
    }

    /// <summary>Animation frames: while an animation runs, a frame every 16 ms on the main thread.</summary>
    sealed class FrameTicker : Ticker, IDisposable
    {
        readonly Handset handset;
        Timer timer;

        public FrameTicker(Handset handset)
        {
            this.handset = handset;
        }

        public bool Running => Volatile.Read(ref timer) != null;

        protected override void EnableTimer()
        {
            Volatile.Write(ref timer, new Timer(_ => handset.Main.Enqueue(Frame), null, 16, Timeout.Infinite));
        }

        protected override void DisableTimer()
        {
            Interlocked.Exchange(ref timer, null)?.Dispose();
        }

        public void Dispose()
        {
            DisableTimer();
        }

        void Frame()
        {
            if (!Running)
                return;
            SendSignals();
            Volatile.Read(ref timer)?.Change(16, Timeout.Infinite);
        }
    }

    /// <summary>A phone screen of 360 x 640 dp at three pixels a dp.</summary>
    sealed class PhoneDisplay : DeviceInfo
    {
        public PhoneDisplay()
        {
            // The size and orientation are fixed here, where a phone reports its own display and
            // turns to landscape as it rotates.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>The system's resources the app may look up: none beyond Forms' own.</summary>
    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            // The dictionary is empty, where the Android platform supplies the Device.Styles
            // entries such as BodyStyle and TitleStyle, so a DynamicResource to one of them finds
            // nothing here.
            return new ResourceDictionary();
        }
    }
}
