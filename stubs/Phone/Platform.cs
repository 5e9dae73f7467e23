// Part of the phone stand-in: what the Forms platform of an Android phone provides to Forms itself.
// No renderer is rebuilt: sizes are estimated from text and images, the screen is plain text.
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

namespace DriverApp.Stubs
{
    class PhonePlatform : IPlatformServices
    {
        readonly AppThread mThread;

        public PhonePlatform(AppThread Thread) { mThread = Thread; }

        public bool IsInvokeRequired => !mThread.IsAppThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always light, unlike Android, which reports the dark theme when the phone's night mode
        /// is on.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action Work) => mThread.Enqueue(Work);

        public void StartTimer(TimeSpan Interval, Func<bool> Callback) => mThread.StartTimer(Interval, Callback);

        public Ticker CreateTicker() => new PhoneTicker(mThread);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string Input) => GetMD5Hash(Input);

        public string GetMD5Hash(string Input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(Input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize Size, Type TargetElementType, bool UseOldSizes)
        {
            switch (Size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: case NamedSize.Caption: return 12;
                case NamedSize.Medium: case NamedSize.Subtitle: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Header: return 18;
                case NamedSize.Title: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string Name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri Uri, CancellationToken Cancellation) =>
            await new HttpClient().GetStreamAsync(Uri, Cancellation);

        /// <summary>
        /// Throws here, where Android returns the app's isolated user storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Does nothing, where Android hands the link to a matching app such as the browser.
        /// </summary>
        public void OpenUriAction(Uri Uri) { }

        public void QuitApplication() { }

        /// <summary>The size a native view would ask for: text by its length, images by their pixels.</summary>
        public SizeRequest GetNativeSize(VisualElement View, double WidthConstraint, double HeightConstraint)
        {
            double lWidth = double.IsInfinity(WidthConstraint) ? Phone.ScreenWidth : WidthConstraint;
            Size lSize;
            switch (View)
            {
                case Label lLabel:
                    lSize = TextSize(lLabel.Text ?? lLabel.FormattedText?.ToString(), lLabel.FontSize, lWidth);
                    break;
                case Button lButton:
                    lSize = TextSize(lButton.Text, lButton.FontSize, lWidth - 32);
                    lSize = new Size(lSize.Width + 32, Math.Max(40, lSize.Height + 16));
                    break;
                case Editor _:
                    lSize = new Size(lWidth, 80);
                    break;
                case InputView _: case Picker _: case DatePicker _: case TimePicker _:
                    lSize = new Size(lWidth, 40);
                    break;
                case Image lImage:
                    lSize = ImageSize(lImage, lWidth);
                    break;
                case ListView _:
                    lSize = new Size(lWidth, double.IsInfinity(HeightConstraint) ? 400 : HeightConstraint);
                    break;
                default:
                    lSize = new Size(Math.Min(lWidth, 40), 40);
                    break;
            }
            return new SizeRequest(lSize, new Size(Math.Min(lSize.Width, 40), Math.Min(lSize.Height, 40)));
        }

        static Size TextSize(string Text, double FontSize, double Width)
        {
            double lCharWidth = FontSize * 0.55;
            double lTextWidth = (Text ?? "").Length * lCharWidth;
            int lLines = Math.Max(1, (int)Math.Ceiling(lTextWidth / Math.Max(lCharWidth, Width)));
            return new Size(Math.Min(lTextWidth, Width), lLines * FontSize * 1.3);
        }

        static Size ImageSize(Image Picture, double Width)
        {
            Size lPixels = new Size(40, 40);
            var lResizer = DependencyService.Get<IImageResizer>();
            if (Picture.Source is StreamImageSource lSource && lResizer != null)
            {
                try
                {
                    using var lStream = lSource.Stream(CancellationToken.None).GetAwaiter().GetResult();
                    using var lCopy = new MemoryStream();
                    lStream.CopyTo(lCopy);
                    Size lRead = lResizer.GetSize(lCopy.ToArray());
                    if (lRead.Width > 0 && lRead.Height > 0)
                    {
                        lPixels = lRead;
                    }
                }
                catch (Exception)
                {
                }
            }
            double lScale = Math.Min(1, Width / lPixels.Width);
            return new Size(lPixels.Width * lScale, lPixels.Height * lScale);
        }
    }

    class PhoneTicker : Ticker
    {
        readonly AppThread mThread;
        Timer mTimer;

        public PhoneTicker(AppThread Thread) { mThread = Thread; }

        protected override void EnableTimer()
        {
            var lClock = System.Diagnostics.Stopwatch.StartNew();
            mTimer = new Timer(_ => mThread.Enqueue(() => SendSignals(lClock.ElapsedMilliseconds)), null, 0, 16);
        }

        protected override void DisableTimer()
        {
            mTimer?.Dispose();
            mTimer = null;
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.ScreenWidth * 2, Phone.ScreenHeight * 2);

        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);

        /// <summary>
        /// Fixed at 2 for every run, where Android reads the density of its actual display.
        /// </summary>
        public override double ScalingFactor => 2;
    }

    class PhoneResources : ISystemResourcesProvider
    {
        /// <summary>
        /// An empty dictionary, so lookups of the Device.Styles keys find no style here, while
        /// Android fills them with its own text appearances.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
