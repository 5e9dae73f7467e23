/*
 * Tests of the vehicle screen shown after sign-in, each against a running test server. A searched
 * and selected vehicle is saved through StorageModel and listed as a registration to tap. Tapping
 * it opens the LandingPage with that vehicle active. Wrong steps give messages or a dialog, and
 * back signs the driver out.
 */
using System.Threading.Tasks;
using DriverApp.Models;
using Xamarin.Forms;
using Xunit;

namespace DriverApp.Tests
{
    public class VehicleTests
    {
        [Fact]
        public async Task AFoundVehicleIsKeptAndTappingItOpensTheLandingPage()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.SignIn();

            // Search text "ab12" matches AB12 CDE, which is then selected and confirmed.
            lSession.Do("type {SEARCH} ab12", "select {AB12 CDE}", "tap {(Select)}");
            Assert.Contains("TAP REGISTRATION TO CONTINUE WITH", lSession.Screen);
            // The choice is saved to storage before the registration is tapped.
            Assert.Equal("AB12 CDE", (await new StorageModel().LoadFromStorage()).Vehicle.Name);

            lSession.Do("tap {AB12 CDE}");
            Assert.IsType<LandingPage>(Application.Current.MainPage);
            Assert.Equal(1, App.Api.ActiveVehicle.ID);
            Assert.Contains("== Ann Driver ==", lSession.Screen);
        }

        [Fact]
        public void TheVehicleScreenReportsWhatItCannotDo()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.SignIn();

            // Each step sends a wrong action and checks the message it returns: no search yet, an
            // empty search, no match, and a Select with nothing chosen.
            Assert.Contains("Please search for a vehicle reg first", lSession.Do("tap {(tap)}"));
            Assert.Contains("Unknown vehicle reg", lSession.Do("type {SEARCH} "));
            Assert.Contains("No vehicles were found", lSession.Do("type {SEARCH} zz99"));
            Assert.Contains("SELECT VEHICLE", lSession.Do("type {SEARCH} tr"));
            Assert.Contains("-- dialog: Please select a vehicle first", lSession.Do("tap {(Select)}"));
            Assert.IsType<VehiclePage>(Application.Current.MainPage);
            // Answering OK closes the dialog, and Cancel goes back to entering a new vehicle.
            Assert.Contains("ENTER NEW VEHICLE", lSession.Do("answer OK", "tap {(Cancel)}"));
        }

        [Fact]
        public void BackOnTheVehicleScreenSignsOut()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.SignIn();

            // Back on the vehicle screen signs out and returns to the sign-in page.
            lSession.Do("back");

            Assert.IsType<MainPage>(Application.Current.MainPage);
            Assert.Contains("(Login)", lSession.Screen);
        }
    }
}
