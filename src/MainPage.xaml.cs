/*
 * Runs the login screen. On construction it loads cached settings from storage, assigns a device
 * serial number, applies a stored server address, picks a theme and logo by brand, and pre-fills
 * saved credentials before revealing the login frame. The cached settings object stays null until
 * that load finishes, and it is written back later when a new server address is confirmed. A
 * successful login fetches and stores the account logo, then replaces the application's main page
 * with the vehicle page. Seven rapid taps on the logo open a server address editor, and a label
 * starts a password-reset prompt loop.
 */
using DriverApp.Models;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Time of the previous logo tap. It starts at construction, so a first tap more than 500
        /// ms later resets the counter.
        /// </summary>
        DateTime mTappedAt = DateTime.Now;
        CacheModel mCache;
        /// <summary>
        /// Counts consecutive logo taps that each come within 500 ms of the one before. The first
        /// tap of a burst counts as 0.
        /// </summary>
        int mCount;

        public MainPage()
        {
            InitializeComponent();
            // LoadPage is async void, so the constructor returns before storage has loaded.
            LoadPage();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the hardware back button does not
            // leave the login screen.
            return true;
        }

        private async void LoadPage()
        {
            try
            {
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

                var lLogoTapper = new TapGestureRecognizer();
                lLogoTapper.Tapped += Logo_Tapped;
                imgLogo.GestureRecognizers.Add(lLogoTapper);

                var lForgotTapper = new TapGestureRecognizer();
                lForgotTapper.Tapped += ForgotPassword;
                lblForgot.GestureRecognizers.Add(lForgotTapper);

                // Every later step reads this cache. If loading throws, the rest of the setup is
                // skipped, but the finally block still shows the login frame.
                mCache = await App.Api.Storage.LoadFromStorage();
                if (App.SerialNo == null)
                {
                    // A missing UID is generated once and saved at once, so the same serial number
                    // is reused on later starts.
                    if (string.IsNullOrEmpty(mCache.UID))
                    {
                        mCache.UID = GenerateUID();
                        await App.Api.Storage.SaveToStorage(mCache);
                    }
                    App.SerialNo = mCache.UID;
                }

                if (!String.IsNullOrEmpty(mCache.ApiUrl))
                {
                    App.Api.ApiUrl = new Uri(mCache.ApiUrl);
                }

                if (App.Instance.Brand == BrandEnum.RennoMex)
                {
                    App.Api.UseTheme("RennoMex");
                    // The lambda decodes the base64 logo string anew each time the stream factory
                    // is invoked.
                    imgLogo.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(App.RennoMexLogo)));
                }
                else if (App.Instance.Brand == BrandEnum.Belrivex)
                {
                    App.Api.UseTheme("WelviNo");
                    imgLogo.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(App.WelviNoLogo)));
                }

                //  Always load login credentials if present in the cache
                if (mCache.Login != null)
                {
                    // The remember toggle shows whether a username was saved. An empty saved
                    // username leaves the toggle off but still fills both fields.
                    chkLogin.IsToggled = !String.IsNullOrEmpty(mCache.Login.Username);
                    txtUsername.Text = mCache.Login.Username;
                    txtPassword.Text = mCache.Login.Password;

                    if (App.Instance.Brand == BrandEnum.Default)
                    {
                        //  Always load the logo and the theme for the last login account if signed in
                        var lAccount = await App.Api.Storage.LoadAccountLogoFromStorage(mCache.Login.ID);
                        // This is stored even when null, in which case Login_Clicked has no
                        // earlier logo to fall back on.
                        App.Api.AccountLogo = lAccount;
                        if (lAccount != null)
                        {
                            if (lAccount.Logo != null)
                                imgLogo.Source = ImageSource.FromStream(() => new MemoryStream(lAccount.Logo));

                            if (!App.OverrideTheme)
                                App.Api.UseTheme(lAccount.Theme);
                        }
                    }
                }
                else
                {
                    chkLogin.IsToggled = false;
                }
            }
            catch (Exception) { }
            finally
            {
                // Runs after success or after any swallowed error, so the spinner stops and the
                // form appears either way.
                actLoading.IsRunning = false;
                LoginFrame.IsVisible = true;
            }
        }

        /// <summary>
        /// Hashes a fresh GUID string with MD5 and writes the 16 bytes as lowercase two-digit hex,
        /// so byte 10 becomes "0a" and the result is 32 characters. If anything throws, the string
        /// built so far is returned, and it may be empty.
        /// </summary>
        private string GenerateUID()
        {
            string lUID = "";
            try
            {
                string guid = Guid.NewGuid().ToString();
                MD5 lHasher = MD5.Create();
                byte[] bytes = Encoding.ASCII.GetBytes(guid);
                bytes = lHasher.ComputeHash(bytes);
                for (int i = 0; i < bytes.Length; i++)
                    lUID += bytes[i].ToString("x2");
            }
            catch { }
            return lUID;
        }

        /// <summary>
        /// Prompts until it gets a non-empty answer or a cancel. An empty entry shows an alert and
        /// prompts again, Cancel returns null and breaks out, and any other text gets exactly one
        /// reset attempt, after which the loop ends.
        /// </summary>
        private async void ForgotPassword(object sender, EventArgs e)
        {
            string email = null;
            try
            {
                while (String.IsNullOrEmpty(email))
                {
                    email = await DisplayPromptAsync("This will reset your password", "A re-activation email will be sent to:", "OK", "Cancel", "Your email address", initialValue: "");
                    if ((email) == "")
                    {
                        await DisplayAlert("Invalid Email", "Please enter a valid email address", "OK");
                    }
                    else if ((email) == null)
                    {
                        break;
                    }
                    else
                    {
                        if ((await App.Api.ResetPassword(email)) == LoginResult.Success)
                            await DisplayAlert("Password Reset", "Please respond to the reactivation email which has been sent to " + email, "OK");
                        else
                            await DisplayAlert("", "Unable to reset password at the moment", "OK");
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Each tap within 500 ms of the previous one adds 1, and a slower tap resets the count to
        /// 0. Taps 1 to 7 therefore give counts 0 to 6, and the seventh opens the server address
        /// page. More quick taps push the count past 6 and do not reopen it until a pause resets
        /// it.
        /// </summary>
        private void Logo_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (DateTime.Now.Subtract(mTappedAt).TotalMilliseconds > 500)
                    mCount = 0;
                else
                    mCount++;

                if (mCount == 6)
                {
                    var lStatusPage = new ServerUrlPage(App.Api.ApiUrl.ToString());
                    lStatusPage.OK += ServerUrl_OK;
                    // The push is not awaited, so the handler returns while the modal opens.
                    Application.Current.MainPage.Navigation.PushModalAsync(lStatusPage);
                }

                mTappedAt = DateTime.Now;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The Uri is built first, so a malformed address throws before either the live address or
        /// the cache changes.
        /// </summary>
        private async void ServerUrl_OK(object sender, EventArgs e)
        {
            string url = ((ServerUrlPage)sender).ServerUrl;
            try
            {
                App.Api.ApiUrl = new Uri(url);
                // If the cache was never loaded, this line throws after the live address has
                // already changed, so the new address lasts only for this session.
                mCache.ApiUrl = url;
                await App.Api.Storage.SaveToStorage(mCache);
            }
            catch (Exception) { }
        }

        private async void Login_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The running spinner doubles as a guard, so taps while a login is in progress are
                // ignored.
                if (!actLoading.IsRunning)
                {
                    lblError.Text = "";
                    lblError.IsVisible = false;
                    actLoading.IsRunning = true;                    

                    var lResult = await App.Api.Login(txtUsername.Text, txtPassword.Text, chkLogin.IsToggled);
                    if (lResult == LoginResult.Success)
                    {
                        var lAccount = await App.Api.GetAccountLogo();
                        if (lAccount != null)
                        {
                            // When the server returns no logo, the logo bytes held from before are
                            // carried over before the new record replaces the old one and is
                            // saved.
                            if (lAccount.Logo == null)
                            {
                                if (App.Api.AccountLogo != null)
                                    lAccount.Logo = App.Api.AccountLogo.Logo;
                            }
                            App.Api.AccountLogo = lAccount;
                            await App.Api.Storage.SaveAccountLogoToStorage(App.Api.AccountLogo);
                        }

                        var lPage = new VehiclePage();
                        App.Current.MainPage = lPage;
                        // Returning skips the error label, and the finally block still stops the
                        // spinner.
                        return;
                    }
                    else if(lResult == LoginResult.Network)
                    {
                        lblError.Text = "Unable to reach server. Please check your network settings.";                        
                    }
                    else
                    {
                        lblError.Text = "Invalid login details";
                    }
                    lblError.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
                // Exception text from the login path is shown as-is.
                lblError.Text = ex.Message;
                lblError.IsVisible = true;
            }
            finally
            {
                actLoading.IsRunning = false;
            }
        }

        private void Photo_Clicked(object sender, EventArgs e)
        {
            var lCamera = DependencyService.Get<ICameraAccess>();            
            // Get returns null when no platform implementation is registered, and then the tap
            // does nothing.
            if (lCamera != null)
            {
                lCamera.TakePhoto();
            }
        }

        private void Signature_Clicked(object sender, EventArgs e)
        {
            var lSignature = new SignaturePage();
            // Pushed as a modal without awaiting.
            Application.Current.MainPage.Navigation.PushModalAsync(lSignature);
        }
    }
}
