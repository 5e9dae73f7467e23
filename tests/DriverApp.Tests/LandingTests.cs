/*
 * Checks the landing page reached after sign-in: the menu rows and their order, how the menu items
 * depend on the active vehicle's check and trailer types, the close mark and registration link,
 * the profile picture flow, and sign out. Each test starts its own session with the server
 * attached. Tests that need the server gone stop it partway through and, for sign out, start it
 * again.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DriverApp.Models;
using Xamarin.Forms;
using Xunit;

namespace DriverApp.Tests
{
    public class LandingTests
    {
        [Fact]
        public void TheMenuListsTheItemsForTheVehicleAndHidesAnEmptyQueue()
        {
            using var lSession = new AppSession().WithServer().Start();

            string lMenu = lSession.ToLanding();

            Assert.Contains("Ann Driver", lMenu);
            Assert.Contains("AB12 CDE", lMenu);
            // Keeps only lines with a row marker and takes the text after "row: " up to the first
            // " | ", which gives each row's title in screen order.
            string[] lRows = lMenu.Split('\n').Where(x => x.Contains("] row: ")).Select(x => x.Substring(x.IndexOf("row: ") + 5).Split(" | ")[0]).ToArray();
            // No queue row appears, since the queue is empty in the seed.
            Assert.Equal(new[] { "VEHICLE CHECK", "TRAILER CHECK", "COMPLETED VEHICLE CHECKS", "COMPLETED TRAILER CHECKS",
                "ACCIDENT REPORT FORM", "ROADSIDE INSPECTION REPORT", "MESSAGING", "SIGN OUT" }, lRows);
        }

        [Theory]
        [InlineData(VehicleCheckTypeEnum.Vehicle, TrailerEnum.None, new[] { 0, 5, 1, 8, 2, 7, 3 })]
        [InlineData(VehicleCheckTypeEnum.Trailer, TrailerEnum.IsTrailer, new[] { 6, 5, 9, 1, 8, 2, 7, 3 })]
        [InlineData(VehicleCheckTypeEnum.Disabled, TrailerEnum.None, new[] { 5, 1, 8, 2, 7, 3 })]
        public void TheMenuItemsFollowTheVehicleType(VehicleCheckTypeEnum Type, TrailerEnum Trailer, int[] Ids)
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();
            App.Api.ActiveVehicle = new VehicleModel { ID = 9, Name = "X", VehicleType = Type, TrailerType = Trailer };

            // The view model is built on the phone's UI thread after ActiveVehicle is replaced, so
            // it reads the new vehicle.
            var lModel = lSession.Phone.Thread.Invoke(() => new LandingPageMaster.LandingPageMasterViewModel());

            Assert.Equal(Ids, lModel.MenuItems.Select(x => x.Id));
        }

        [Fact]
        public void TheCloseMarkHidesTheMenuAndTheRegistrationChangesTheVehicle()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();

            lSession.Do("tap {<icon f00d>}");
            Assert.False(((LandingPage)Application.Current.MainPage).IsPresented);

            lSession.Do("menu", "tap {AB12 CDE}");
            Assert.IsType<VehiclePage>(Application.Current.MainPage);
        }

        [Fact]
        public async Task AProfilePictureIsPickedResizedSavedAndShownInTheMenu()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();
            string lPicture = Path.Combine(lSession.Storage, "me.png");
            File.WriteAllBytes(lPicture, Pictures.Png(600, 400));

            lSession.Do("tap {VIEW PROFILE}", "tap {images.png}");
            Assert.Contains("-- dialog: Pick a file", lSession.Screen);
            lSession.Do("answer " + lPicture);

            // A 600 by 400 picture is scaled to 256 wide with its 3:2 ratio kept: 400 * 256 / 600
            // = 170.67, which becomes 171.
            Size lSize = new Console.ImageResizer().GetSize(App.Api.DriverLogo.Logo);
            Assert.Equal(new Size(256, 171), lSize);
            // The logo read back from storage under 1 must match the one the app holds.
            Assert.Equal(App.Api.DriverLogo.LogoBase64, (await new StorageModel().LoadLogoFromStorage(1)).LogoBase64);
            lSession.Do("menu");
            Assert.DoesNotContain("images.png", lSession.Screen);

            // Tapping the shown picture opens the picker again, and an empty answer leaves the
            // picture at its earlier size.
            lSession.Do("tap {VIEW PROFILE}", "tap {image}", "answer");
            Assert.Equal(new Size(256, 171), new Console.ImageResizer().GetSize(App.Api.DriverLogo.Logo));
        }

        [Fact]
        public void ClearingTheProfilePictureNeedsTheServer()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();
            lSession.Do("tap {VIEW PROFILE}");

            Assert.Contains("toast: Logo cleared", lSession.Do("tap {(Clear Profile Picture)}"));

            // With the server stopped, clearing reports a failure toast.
            lSession.StopServer();
            Assert.Contains("toast: Unable to update logo at this time", lSession.Do("tap {(Clear Profile Picture)}"));
        }

        [Fact]
        public void BackOnTheProfilePageGoesHome()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();
            lSession.Do("tap {VIEW PROFILE}");

            lSession.Do("back");

            Assert.IsType<LandingPageDetail>(((NavigationPage)((LandingPage)Application.Current.MainPage).Detail).CurrentPage);
        }

        [Fact]
        public void SignOutNeedsTheServerAndReturnsToTheSignInScreen()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.ToLanding();

            lSession.StopServer();
            // Signing out with no server shows an error and stays on the landing page. Once the
            // server is back, signing out returns to MainPage.
            Assert.Contains("Unable to reach the server. You need an internet connection to sign out.", lSession.Do("select {SIGN OUT}"));
            Assert.IsType<LandingPage>(Application.Current.MainPage);

            lSession.StartServer();
            lSession.Do("menu", "select {SIGN OUT}");
            Assert.IsType<MainPage>(Application.Current.MainPage);
        }
    }
}
