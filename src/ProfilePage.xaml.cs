/*
 * Lets a driver view, replace or clear a logo image. The page shows the cached App.Api.DriverLogo
 * bytes or a default image, and tapping the image opens the file picker. A picked file is resized
 * through a platform IImageResizer and shown at once. It is then sent to the server, and only if
 * that succeeds is it written to local storage and LogoChanged raised. The activity indicator also
 * serves as a busy flag that Logo_Tapped checks before starting a pick.
 */
using DriverApp.Models;
using System;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Event to let the parent form know that the driver logo has been updated
        /// </summary>
        public event EventHandler LogoChanged;

        public ProfilePage()
        {
            InitializeComponent();

            // Must run after InitializeComponent, because LoadPage uses the actBusy and imgProfile
            // controls that it creates.
            LoadPage();
        }

        /// <summary>
        /// Load the existing logo and prepare the page
        /// </summary>
        private void LoadPage()
        {

            TapGestureRecognizer lTap = new TapGestureRecognizer();

            try
            {
                actBusy.IsRunning = true;
                this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

                //Will display the logo if it exists
                if (App.Api.DriverLogo == null || App.Api.DriverLogo.Logo == null)
                    imgProfile.Source = "images.png";
                else
                {
                    // FromStream takes a factory, so a new MemoryStream over the same stored bytes
                    // is made each time the image loads.
                    imgProfile.Source = ImageSource.FromStream(() => { return new MemoryStream(App.Api.DriverLogo.Logo); });
                }

                lTap.Tapped += Logo_Tapped;
                imgProfile.GestureRecognizers.Add(lTap);
            }
            catch (Exception lError)
            { }
            finally
            {
                actBusy.IsRunning = false;
            }
        }

        /// <summary>
        /// Tapped the driver logo, choose one from the library
        /// </summary>
        private async void Logo_Tapped(object sender, EventArgs e)
        {
            byte[] lContent;

            try
            {
                // A running indicator means a pick is already in progress, so this tap is ignored.
                if (!actBusy.IsRunning)
                {
                    actBusy.IsRunning = true;
                    var lResult = await FilePicker.PickAsync(PickOptions.Images);
                    if (lResult != null)
                    {
                        // The resizer receives the file path and a fixed 256; the width and height
                        // arguments are not forwarded.
                        lContent = ResizeImage(lResult.FullPath, 100, 100);

                        // The lambda captures lContent, so the image reads the resized bytes
                        // whenever it loads.
                        imgProfile.Source = ImageSource.FromStream(() => { return new MemoryStream(lContent); });

                        Models.DriverLogoModel lLogoData = new DriverLogoModel();
                        lLogoData.ID = App.Api.ActiveLogin.ID;
                        lLogoData.Logo = lContent;

                        // Not awaited, so the finally below stops the indicator while the upload
                        // may still be running; UploadAndSave catches its own exceptions.
                        UploadAndSave(lLogoData);
                    }
                }
            }
            catch (Exception lError)
            { }
            finally
            {
                actBusy.IsRunning = false;
            }
        }

        /// <summary>
        /// Save the driver image to storage and to the server
        /// </summary>
        /// <param name="Logo"></param>
        private async void UploadAndSave(DriverLogoModel Logo)
        {
            try
            {
                // The server is updated first; local storage and listeners are touched only after
                // it reports success, so a rejected upload leaves the stored logo as it was.
                if (await App.Api.SaveLogo(Logo))
                {
                    await App.Api.Storage.SaveLogoToStorage(Logo);

                    // Raised with null EventArgs, so subscribers must not rely on the argument.
                    if (LogoChanged != null)
                        LogoChanged(this, null);
                }
                else
                    App.Api.MessageHandler("Unable to update logo at this time");
            }
            catch (Exception lError)
            { }
        }

        /// <summary>
        /// Clear the logo from the storage and the server
        /// </summary>
        private async void Clear_Clicked(object sender, EventArgs e)
        {
            try
            {
                actBusy.IsRunning = true;

                // Replaces the shared logo with a model that carries only the login ID and no Logo
                // bytes, which LoadPage treats as no logo.
                App.Api.DriverLogo = new DriverLogoModel();
                App.Api.DriverLogo.ID = App.Api.ActiveLogin.ID;

                // Storage is written before the server call, so the local copy is cleared even
                // when the server then rejects the change.
                await App.Api.Storage.SaveLogoToStorage(App.Api.DriverLogo);

                if (await App.Api.SaveLogo(App.Api.DriverLogo))
                {
                    imgProfile.Source = "images.png";
                    App.Api.MessageHandler("Logo cleared");
                    if (LogoChanged != null)
                        LogoChanged(this, null);
                }
                else
                    App.Api.MessageHandler("Unable to update logo at this time");
            }
            catch (Exception lError)
            { }
            finally
            {
                actBusy.IsRunning = false;
            }
        }

        /// <summary>
        /// Resize the driver logo image
        /// </summary>
        /// <param name="imageData"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public byte[] ResizeImage(byte[] imageData, int width, int height)
        {
            IImageResizer lResizer = null;
            byte[] lContent = null;

            try
            { 
                // Load the bitmap 
                lResizer = DependencyService.Get<IImageResizer>(); // platform implemented service

                if (lResizer != null)
                {
                    // Returns null when no IImageResizer is registered or the resize throws.
                    lContent = lResizer.Resize(imageData, 256);
                }
            }
            catch (Exception lError)
            { }

            return lContent;
        }

        /// <summary>
        /// Overloaded method to resize the driver logo image
        /// </summary>
        /// <param name="imageData"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public byte[] ResizeImage(string imageData, int width, int height)
        {
            IImageResizer lResizer = null;
            byte[] lContent = null;

            try
            {
                // Load the bitmap 
                lResizer = DependencyService.Get<IImageResizer>(); // platform implemented service

                if (lResizer != null)
                {
                    // Same path as the byte overload, but the resizer is given a file path instead
                    // of image bytes.
                    lContent = lResizer.Resize(imageData, 256);
                }
            }
            catch (Exception lError)
            { }

            return lContent;
        }

        /// <summary>
        /// Returning true consumes the back press, so the page is never popped here. When the main
        /// page is a LandingPage, its Home method is called; otherwise nothing happens.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Xamarin.Forms.Application.Current.MainPage is LandingPage)
            {
                ((LandingPage)Xamarin.Forms.Application.Current.MainPage).Home();
            }

            return true;
        }


    }
}
