/*
 * Checks the sign-in screen: a good sign-in, a wrong password and a missing server, the
 * remember-me box across restarts, the forgot-password dialog loop, the server address page, and
 * the account logo fetch. Tests that restart call Start again on the same session, so settings
 * saved in its storage carry over to the next launch.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DriverApp.Models;
using Xamarin.Forms;
using Xunit;

namespace DriverApp.Tests
{
    public class SignInTests
    {
        [Fact]
        public async Task SignInAppliesTheAccountThemeKeepsItsLogoAndShowsTheVehicleScreen()
        {
            using var lSession = new AppSession().WithServer().Start();

            lSession.SignIn();

            Assert.IsType<VehiclePage>(Application.Current.MainPage);
            Assert.Contains("ENTER NEW VEHICLE", lSession.Screen);
            // After sign-in, the account's theme is the last merged resource dictionary.
            Assert.IsType<Themes.RaldatecTheme>(Application.Current.Resources.MergedDictionaries.Last());
            // The account logo is saved to storage under 1 together with the server's time stamp.
            DriverLogoModel lStored = await new StorageModel().LoadAccountLogoFromStorage(1);
            Assert.Equal("2026-01-05 09:00:00", lStored.LogoDateTime);
            Assert.NotNull(lStored.Logo);
        }

        [Fact]
        public void AWrongPasswordOrNoServerIsReported()
        {
            using var lSession = new AppSession().WithServer().Start();

            Assert.Contains("Invalid login details", lSession.SignIn(Password: "wrong"));

            lSession.StopServer();
            Assert.Contains("Unable to reach server. Please check your network settings.", lSession.SignIn());
            Assert.IsType<MainPage>(Application.Current.MainPage);
        }

        [Fact]
        public void RememberMeFillsTheNextStartAndUntickedLeavesItEmpty()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.SignIn(RememberMe: true);

            // A second Start acts as the next launch. With Remember Me ticked, the saved email
            // fills the form and the box shows ticked.
            lSession.Start();
            Assert.Contains("Your Email: ann@fleet.example", lSession.Screen);
            Assert.Contains("check box: [x]", lSession.Screen);

            // Unticking the box and logging in leaves the email empty on the next start.
            lSession.Do("tap {check box}", "tap {(Login)}");
            lSession.Start();
            Assert.Contains("Your Email: \n", lSession.Screen);
            Assert.Contains("check box: [ ]", lSession.Screen);
        }

        [Fact]
        public void ForgotPasswordAsksForTheAddressUntilGivenOrCancelled()
        {
            using var lSession = new AppSession().WithServer().Start();

            lSession.Do("tap {Forgot Password?}");
            Assert.Contains("-- dialog: This will reset your password", lSession.Screen);
            // A known address shows the Password Reset result. Answering the prompt empty then
            // closes it without another dialog.
            Assert.Contains("Password Reset", lSession.Do("answer ann@fleet.example"));
            Assert.DoesNotContain("-- dialog", lSession.Do("answer OK", "tap {Forgot Password?}", "answer"));

            lSession.Do("tap {Forgot Password?}");
            Assert.Contains("Unable to reset password at the moment", lSession.Do("answer nobody@fleet.example"));
            lSession.Do("answer OK", "tap {Forgot Password?}");
            // An empty quoted answer is rejected as an invalid email. After OK the prompt opens
            // again, and only an empty answer ends the loop.
            Assert.Contains("Invalid Email", lSession.Do("answer \"\""));
            Assert.Contains("This will reset your password", lSession.Do("answer OK"));
            Assert.DoesNotContain("-- dialog", lSession.Do("answer"));
        }

        [Fact]
        public async Task TheServerPageSetsTheAddressForThisAndTheNextStart()
        {
            using var lSession = new AppSession().Start();
            lSession.StartServer();

            // The tap sequence on the image opens the Change URL page, and an invalid value gives
            // an Invalid Url dialog.
            Assert.Contains("Change URL", lSession.Do("tap {image} *7"));
            lSession.Do("type {: https} not an address", "tap {(OK)}");
            Assert.Contains("-- dialog: Invalid Url", lSession.Screen);

            lSession.Do("answer OK", "type {: not an} " + lSession.ApiUrl, "tap {(OK)}");
            // A valid address takes effect in App.Api at once and is saved, so the next Start
            // signs in against it.
            Assert.Equal(lSession.ApiUrl, App.Api.ApiUrl.ToString());
            Assert.Equal(lSession.ApiUrl, (await new StorageModel().LoadFromStorage()).ApiUrl);
            lSession.Start().SignIn();
            Assert.IsType<VehiclePage>(Application.Current.MainPage);
        }

        [Fact]
        public void TheAccountLogoIsSentOnlyWhenItChanged()
        {
            using var lSession = new AppSession().WithServer().Start();
            lSession.SignIn();
            string lTaken = App.Api.AccountLogo.LogoDateTime;

            // A second fetch returns the same time stamp and a null Logo, since the logo has not
            // changed since sign-in.
            DriverLogoModel lAgain = App.Api.GetAccountLogo().Result;

            Assert.Equal(lTaken, lAgain.LogoDateTime);
            Assert.Null(lAgain.Logo);
        }
    }
}
