/*
 * Tests of the app's start-up, each run through its own AppSession that the using statement
 * disposes at the end. They check the sign-in screen's fields, the 32-character device serial that
 * is stored as the UID and kept over a second Start, that a brand's theme is added to the merged
 * resource dictionaries, that a cached login fills the fields, and that the back button is ignored
 * on the sign-in screen.
 */
using System.Linq;
using System.Threading.Tasks;
using DriverApp.Models;
using Xamarin.Forms;
using Xunit;

namespace DriverApp.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task StartShowsTheSignInScreenAndKeepsTheDeviceSerial()
        {
            using var lSession = new AppSession().Start();

            Assert.Contains("Your Email:", lSession.Screen);
            Assert.Contains("Password:", lSession.Screen);
            Assert.Contains("check box: [ ]", lSession.Screen);
            Assert.Contains("(Login)", lSession.Screen);
            Assert.Contains("Forgot Password?", lSession.Screen);
            // The serial must also be the UID that StorageModel reads back, so it is written to
            // storage at start-up and not only kept in memory.
            string lSerial = App.SerialNo;
            Assert.Equal(32, lSerial.Length);
            Assert.Equal(lSerial, (await new StorageModel().LoadFromStorage()).UID);

            // Starting the same session again must reuse the stored serial, not make a new one.
            lSession.Start();
            Assert.Equal(lSerial, App.SerialNo);
        }

        [Fact]
        public void ABrandAppliesItsOwnThemeAndDefaultNone()
        {
            using (new AppSession().WithServer().Start(BrandEnum.RennoMex))
            {
                // The brand theme is checked as the last merged dictionary, so it is added after
                // any default ones.
                Assert.IsType<Themes.RennoMexTheme>(Application.Current.Resources.MergedDictionaries.Last());
                Assert.NotNull(App.Api.GetAccountLogo().Result);
            }
            using (new AppSession().Start())
            {
                // Without a brand, only one dictionary is merged.
                Assert.Single(Application.Current.Resources.MergedDictionaries);
            }
        }

        [Fact]
        public async Task ACachedSignInFillsTheFields()
        {
            using var lSession = new AppSession();
            // The cache is saved before Start, so Start reads it and fills the sign-in fields from
            // it.
            await new StorageModel().SaveToStorage(new CacheModel { Login = new DriverModel { ID = 1, Username = "ann@fleet.example", Password = "pw" } });

            lSession.Start();

            Assert.Contains("Your Email: ann@fleet.example", lSession.Screen);
            // The two-character password "pw" is shown as two asterisks, and the remember box is
            // ticked.
            Assert.Contains("Password: **", lSession.Screen);
            Assert.Contains("check box: [x]", lSession.Screen);
        }

        [Fact]
        public void TheSignInScreenIgnoresTheBackButton()
        {
            using var lSession = new AppSession().Start();

            lSession.Do("back");

            Assert.IsType<MainPage>(Application.Current.MainPage);
            Assert.Contains("(Login)", lSession.Screen);
        }
    }
}
