/*
 * Builds the application object that configures the driver app for one brand at startup. The
 * constructor registers the Syncfusion license, creates the shared AppModel, points its ApiUrl at
 * the brand's endpoint, and for the two named brands also sets the logo bytes and merges a brand
 * theme before showing MainPage. Static properties then give the rest of the app shared access to
 * that model, the running instance, location state and base64 image text. DefaultPhoto turns the
 * DefaultVan text into one reusable Image, and CheckedBase64 picks between two image strings by a
 * flag.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DriverApp.Models;
using Syncfusion.Licensing;

namespace DriverApp
{
    public partial class App : Application
    {
        /// <summary>
        /// Backing field for Api; it stays null until the first App is constructed, so Api must not
        /// be read before then.
        /// </summary>
        static Models.AppModel mApi;
        /// <summary>
        /// Cache for DefaultPhoto, filled on the first read of that property.
        /// </summary>
        static Xamarin.Forms.Image mDefaultImage;
        public static Coordinates CurrentLocation { get; set; }
        Coordinates mLocation = null;
        public static string OneSignalAppID { get; set; }
        public static string SerialNo { get; set; }
        /// <summary>
        /// Static field rather than a property, defaulting to false until some caller sets it.
        /// </summary>
        public static bool LocationAllowed = false;
        public static string PhotoFilename { get; set; }

        /// <summary>
        /// Set once in the constructor and exposed read-only through Brand.
        /// </summary>
        BrandEnum mBrand;
        /// <summary>
        /// Base64 PNG text; DefaultPhoto decodes it into the image source.
        /// </summary>
        public static string DefaultVan { get; } = "iVBORw0KGgoAAAANSUhEUgAAACcAAAAnCAYAAACMo1E1AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAVCSURBVFhHzZjrU1RlHMe/e3ZZkNsCC8lVBAQWkLtykZsKlb6wGEuql029bab+gCaL0ppe10yvmsYCo5kmSUQcNcyaNIubICQXBQVluYMLy3V7fj/OWUVWCPYs0+fFnuc5z9nd73me3+15NHDAqW8rbOahYVgePcLi4qJ8V10kSYK7hwf8/QzYERGBw4dfZC1JSVX6trayOWqvElf+8UnbwsKC3NsaNBoNDAYD3nv3HbtAukr0ofDB8fItF0bYbDaMj4+jvPyETb7F2GeOhNFVp9MhOCQYqcnJCA0LgU6r43G1WVpawvjEBG62tqGnuwdWq1UeAT48/j7r4o+PhGKyLbKD9PQ0FBbkw9fXh4ZchtU6i4cPH2Lnzkg0t9xEff2vPHtEREQ43n7rTY1Exq8Y/fbt21FUWOByYaNjY/il/gpqauswOTmJpIQEpKelws3NbXl8dIyv0gOhXiEzMx0+Pt5yzzV0dXWjovJ79Ny5g+IDRfDy8oLOTYfomCgxKb78zOzsLF+lacs0N4jQ0BC5pS5k8HNzc6i/chXfVZyGh94dpS8dgckUD61Wy88YfA3Yts2D28pKSvRFBa2wObWh3zebh/BzzTn8ce0a4uJicfRoKcLCQuUnlpEkDYcUQtGkvpqnGBgYQM25WnR1diMzIwOlLx9BQIC/PLo2LhV3u7MLVT/8iCGRbXJyskUUyBNLt00eXR+XiKNl6RSGX119FtPT08jK2oP8vFx4iHS1EVQXR8G1s6sLFy5cZCfIEHGzID/PbvgbQXVx3SLaX7x4GWMilmVn7UVx8QHOOptBVXGdwsbO1tSyjaWmpiA3Nwd6PefwTaGauIGBB/jpTDVH/KionWz8np7/3fgd4bQ4JY7Vnq8Txj+DoKBAHNhfxCWQszgtbmbGiqu//c4zR2GiuPggJ241cFpcU1MzOv65zV66v6gQsbti5BHncUpcT4/wzEuXsTA/j5SUZOEEyVx2qcWKXyL7uXu3F5Wnq/DJic/w9Ten0N8/YM91TzI4aMaZ6hoeMxqN2LsnE+7u7vKoOqwS1y9y4cjICKhc7+vtQ50IpsPDI/ITy1gsFrazqakpDhXp6akIEdWz2qwQR0uSk52FEmHUSm1FibuhsdFeY5Ft3Wrv4LqMXiY4OFgUimmbygDrscpA6E/i4+O4MiWotmptvcWBlaDIf/36DbvYEpEBnI1nz8Kh9VJdRcna09OT+4/E/rWpuYWF/nnjb152IkukJ7XChiMciiNI2PMlB+Ue0NbWjvaODrHETdz38/NDriiDXMkzxRGJiQm86SGs1hlRaVzisEGkidzp6v3GmuLIE1OSd8s9sHcSRmMAYnZFu8QJnmRNcQQlccVzl9EgPCwMgSK2uZp1xfn5GRAdHWXffHh7e4lZi9lwVbsZVoijGPY0JCIycgdfw8PDcOjQC6rmTwXOQnIiUiZComMoheGRUbn1GHqQ9rN5Yg9QduwVJCaYXDJrFrF/np2TN9OyLUtBgYHcIBobmh2exz0XFIS8fbnCO33sb6UmNGv3+/sxMTHJfb18LCHFCHtSKonevl7c+KvBHv23inv37nPppfwvTQLB0/DFl1/ZzGYz36Czi91JiYiLjYUx0Ag3N9ccgS0uLnHm6e3rQ0tLK/jMhuxOUCKCv9ixPV6jk59+blPOyCh+eYqqVu+uF8u4rkNvDiGEKh/LzDTm55YDO2EymfDG68dY1woD4iNXsjn5DbYSpeB4rexVu6YV4oiKyiqxxIOwiM3KvNgUs4u7AHIsrU7LJ07+Af584pSft2+Vnv8pwL/6cAB3vr9LBwAAAABJRU5ErkJggg==";
        public static string RennoMexLogo { get; } = "";
        public static string WelviNoLogo { get; } = "";
        /// <summary>
        /// Endpoint used by the default branch of the constructor's brand switch.
        /// </summary>
        public static string DefaultApi { get; } = "https://login.brand-c.example/api/api/driver/";

        // The level and camera art is missing: each is a blank 1x1 placeholder PNG.
        const string BlankImage = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";
        public static string Green { get; } = BlankImage;
        public static string GreenSolid { get; } = BlankImage;
        public static string Amber { get; } = BlankImage;
        public static string AmberSolid { get; } = BlankImage;
        public static string Red { get; } = BlankImage;
        public static string RedSolid { get; } = BlankImage;
        public static string Camera { get; } = BlankImage;
        public static string Tick { get; } = BlankImage;

        /// <summary>
        /// The order of steps matters: mApi is created before the switch because every branch
        /// writes to Api, which would still be null otherwise.
        /// </summary>
        public App(BrandEnum Brand)
        {
            // Initialize Syncfusion
            SyncfusionLicenseProvider.RegisterLicense("YOUR-SYNCFUSION-LICENSE-KEY");
            InitializeComponent();

            mApi = new Models.AppModel();
            mBrand = Brand;
            // Example: BrandEnum.Belrivex sets the second endpoint, decodes WelviNoLogo into
            // AppLogo and merges WelviNoTheme; any other value only sets DefaultApi, leaving
            // AppLogo unchanged and adding no theme.
            switch (mBrand)
            {
                case BrandEnum.RennoMex:
                    Api.ApiUrl = new Uri("https://login.brand-a.example/api/api/driver/");
                    Api.AppLogo = System.Convert.FromBase64String(RennoMexLogo);
                    // Merging the theme into the application resources lets brand styles apply to
                    // every page created afterwards, including the MainPage built below.
                    Application.Current.Resources.MergedDictionaries.Add(new Themes.RennoMexTheme());
                    break;
                case BrandEnum.Belrivex:
                    Api.ApiUrl = new Uri("https://login.brand-b.example/api/api/driver/");
                    Api.AppLogo = System.Convert.FromBase64String(WelviNoLogo);
                    Application.Current.Resources.MergedDictionaries.Add(new Themes.WelviNoTheme());
                    break;
                default:
                    Api.ApiUrl = new Uri(DefaultApi);
                    break;
            }

            // Instance is assigned before MainPage is created, so code run while the page is built
            // can already reach this app through App.Instance.
            Instance = this;
            MainPage = new MainPage();
        }

        /// <summary>
        /// Exposes the brand passed to the constructor; it has no setter, so it cannot change after
        /// startup.
        /// </summary>
        public BrandEnum Brand
        {
            get
            {
                return mBrand; 
            }
        }

        /// <summary>
        /// Holds the most recently constructed App; the public setter lets other code replace it.
        /// </summary>
        public static App Instance
        {
            get;
            set;
        }
          
        /// <summary>
        /// Static access to the AppModel created in the constructor; reading it earlier returns
        /// null.
        /// </summary>
        public static AppModel Api
        {
            get
            {
                return mApi;
            }
        }

        /// <summary>
        /// Lazily builds one Image and hands that same object to every caller.
        /// </summary>
        public static Xamarin.Forms.Image DefaultPhoto
        {
            get
            {
                // The null check makes the setup below run on the first read only.
                if (mDefaultImage == null)
                {
                    mDefaultImage = new Xamarin.Forms.Image();

                    mDefaultImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                    mDefaultImage.VerticalOptions = LayoutOptions.FillAndExpand;
                    mDefaultImage.Aspect = Aspect.AspectFill;
                    // The stream factory decodes DefaultVan afresh and wraps it in a new
                    // MemoryStream each time the source asks for a stream, so the image can be
                    // loaded more than once.
                    mDefaultImage.Source = ImageSource.FromStream(() => new MemoryStream(System.Convert.FromBase64String(DefaultVan)));
                }
                return mDefaultImage;
            }
        }

        /// <summary>
        /// Returns one of two fixed base64 PNG strings: the first when IsChecked is true, the
        /// second otherwise.
        /// </summary>
        public static string CheckedBase64(bool IsChecked)
        {
            if (IsChecked)
            {
                return "iVBORw0KGgoAAAANSUhEUgAAACcAAAAnCAYAAACMo1E1AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAVCSURBVFhHzZjrU1RlHMe/e3ZZkNsCC8lVBAQWkLtykZsKlb6wGEuql029bab+gCaL0ppe10yvmsYCo5kmSUQcNcyaNIubICQXBQVluYMLy3V7fj/OWUVWCPYs0+fFnuc5z9nd73me3+15NHDAqW8rbOahYVgePcLi4qJ8V10kSYK7hwf8/QzYERGBw4dfZC1JSVX6trayOWqvElf+8UnbwsKC3NsaNBoNDAYD3nv3HbtAukr0ofDB8fItF0bYbDaMj4+jvPyETb7F2GeOhNFVp9MhOCQYqcnJCA0LgU6r43G1WVpawvjEBG62tqGnuwdWq1UeAT48/j7r4o+PhGKyLbKD9PQ0FBbkw9fXh4ZchtU6i4cPH2Lnzkg0t9xEff2vPHtEREQ43n7rTY1Exq8Y/fbt21FUWOByYaNjY/il/gpqauswOTmJpIQEpKelws3NbXl8dIyv0gOhXiEzMx0+Pt5yzzV0dXWjovJ79Ny5g+IDRfDy8oLOTYfomCgxKb78zOzsLF+lacs0N4jQ0BC5pS5k8HNzc6i/chXfVZyGh94dpS8dgckUD61Wy88YfA3Yts2D28pKSvRFBa2wObWh3zebh/BzzTn8ce0a4uJicfRoKcLCQuUnlpEkDYcUQtGkvpqnGBgYQM25WnR1diMzIwOlLx9BQIC/PLo2LhV3u7MLVT/8iCGRbXJyskUUyBNLt00eXR+XiKNl6RSGX119FtPT08jK2oP8vFx4iHS1EVQXR8G1s6sLFy5cZCfIEHGzID/PbvgbQXVx3SLaX7x4GWMilmVn7UVx8QHOOptBVXGdwsbO1tSyjaWmpiA3Nwd6PefwTaGauIGBB/jpTDVH/KionWz8np7/3fgd4bQ4JY7Vnq8Txj+DoKBAHNhfxCWQszgtbmbGiqu//c4zR2GiuPggJ241cFpcU1MzOv65zV66v6gQsbti5BHncUpcT4/wzEuXsTA/j5SUZOEEyVx2qcWKXyL7uXu3F5Wnq/DJic/w9Ten0N8/YM91TzI4aMaZ6hoeMxqN2LsnE+7u7vKoOqwS1y9y4cjICKhc7+vtQ50IpsPDI/ITy1gsFrazqakpDhXp6akIEdWz2qwQR0uSk52FEmHUSm1FibuhsdFeY5Ft3Wrv4LqMXiY4OFgUimmbygDrscpA6E/i4+O4MiWotmptvcWBlaDIf/36DbvYEpEBnI1nz8Kh9VJdRcna09OT+4/E/rWpuYWF/nnjb152IkukJ7XChiMciiNI2PMlB+Ue0NbWjvaODrHETdz38/NDriiDXMkzxRGJiQm86SGs1hlRaVzisEGkidzp6v3GmuLIE1OSd8s9sHcSRmMAYnZFu8QJnmRNcQQlccVzl9EgPCwMgSK2uZp1xfn5GRAdHWXffHh7e4lZi9lwVbsZVoijGPY0JCIycgdfw8PDcOjQC6rmTwXOQnIiUiZComMoheGRUbn1GHqQ9rN5Yg9QduwVJCaYXDJrFrF/np2TN9OyLUtBgYHcIBobmh2exz0XFIS8fbnCO33sb6UmNGv3+/sxMTHJfb18LCHFCHtSKonevl7c+KvBHv23inv37nPppfwvTQLB0/DFl1/ZzGYz36Czi91JiYiLjYUx0Ag3N9ccgS0uLnHm6e3rQ0tLK/jMhuxOUCKCv9ixPV6jk59+blPOyCh+eYqqVu+uF8u4rkNvDiGEKh/LzDTm55YDO2EymfDG68dY1woD4iNXsjn5DbYSpeB4rexVu6YV4oiKyiqxxIOwiM3KvNgUs4u7AHIsrU7LJ07+Af584pSft2+Vnv8pwL/6cAB3vr9LBwAAAABJRU5ErkJggg==";
            }
            else
            {
                return "iVBORw0KGgoAAAANSUhEUgAAACcAAAAnCAYAAACMo1E1AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAAAJqSURBVFhH7ZjPa9NgGMe/SWhL283u0M50k21u1Tlr1dY59NCjMFDsVfQs4j8gKIxNxcPAk4IKk4n/hjo8KR6GPy6Tzc5ZmdRM6mrW2h+0jXmfJXGxIhLabId8aPs+z5sePsn7PoH34fAX7j+YUWRZRqlchtJoaLOtheM4uFwu+P1+hEJBXDh/rsmlaeL6jVuqT3uE/oXH48G1q1dMPqZkcuqmwkb9rgRBoPl2wR5CrVZDvV7XZtSHMzVhOBmBLub1ehGJDGFk5AC61cfN8zxdbzWNhoJCoYDljytYWHiPXC6nXfktSD/6UgoCj2QyibHjx0jSLtLpZczNPcdXSaJcDIu4fOkix88+emzssd7ePTh5YsxWMcbg4F4cjR+B2+2mXP4h08hLa98oYIyOxo0/2AnbOv19fQgEApRXKhUa+XKpRAEjFAxqkf10dPipYhn6Spp2e7s2///A3hDqh1AUqk2z3E7DkbOKI2cVR84qjpxVHDmrOHJWceSs4shZxZGziiNnFZNcfRsaODqsPaGfuthJjMF7fT4KGJK0pkX2s1HYQFk7TOsNJF7c3U0BY37+NUpbDtl2wbpMn1YyRhtC7zrw+yJDhmk2m8WLl69QLBYpt4ulD2m8efsO1WqV8q6uzbYELe7Mw1lldfULTTDrgYF+RKMHERZFo0XQalhfbj2fx+LiEn1ZJ1UnlTqDRDyuNwCA6enbys9tWNI/SSQSSJ09TV6GHOPO3XtKXr2brZ1GO2DV6VML83AshvHxU4aTSY7x5OkzJZP5jNz39c3i0Mq7HbjULbSrsxM9PWEMD+9H7FC0yWeHAvwCOLPFbBbQdK4AAAAASUVORK5CYII=";
            }
        }
    }
}
