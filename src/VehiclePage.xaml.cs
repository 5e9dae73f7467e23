/*
 * Handles vehicle selection for the signed-in driver. Loading the page clears the active vehicle,
 * reads the stored cache, and shows the last saved vehicle's name and the account logo. Submitting
 * the search box opens a modal list, and the vehicle picked there becomes active and is saved back
 * to the cache. Submitting the vehicle box activates the cached vehicle, makes sure a driver logo
 * is available, and then replaces the root page with the landing page.
 */
using DriverApp.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using System.IO;
using Application = Xamarin.Forms.Application;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiclePage : ContentPage
    {
        /// <summary>
        /// Set by LoadPage. The Submit handlers are attached only after it loads, so they never see
        /// it null; if loading throws first, they are never attached.
        /// </summary>
        private CacheModel mCache = null;

        public VehiclePage()
        {
            InitializeComponent();
             
            LoadPage();
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the user is logged out and sent to a
            // fresh MainPage instead of the platform popping this page.
            App.Api.Logout();
            Application.Current.MainPage = new MainPage();
            return true;
        }
        private async void LoadPage()
        {
            try
            {
                Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
                // The active vehicle is cleared so that only a search selection or LoadMainPage
                // can set it again.
                App.Api.ActiveVehicle = null;
                // LoadPage is async void because the constructor cannot await, so any failure
                // surfaces only through lblError.
                mCache = await App.Api.Storage.LoadFromStorage(null);

                if (mCache.Vehicle != null)
                {
                    txtVehicle.Text = mCache.Vehicle.Name;
                }
                else
                {
                    txtVehicle.Text = "";
                }

                txtVehicle.Submit += TxtVehicle_Submit;
                txtSearch.Submit += TxtSearch_Submit;

                if (App.Api.AccountLogo != null && App.Api.AccountLogo.Logo != null)
                {
                    imgLogo.Source = ImageSource.FromStream(() => new MemoryStream(App.Api.AccountLogo.Logo));
                }
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }

        private async void TxtSearch_Submit(object sender, EventArgs e)
        {
            // lBusy records whether the indicator was already running. If it was, the body is
            // skipped and finally leaves the indicator alone. The early returns still pass through
            // finally, which stops the indicator.
            bool lBusy = actLoading.IsRunning;
            try
            {
                if (!actLoading.IsRunning)
                {
                    actLoading.IsRunning = true;
                    lblError.Text = "";
                    if (string.IsNullOrEmpty(txtSearch.Text))
                    {
                        lblError.Text = "Unknown vehicle reg";
                        return;
                    }
                    List<VehicleModel> list = await App.Api.SearchVehicles(txtSearch.Text);
                    // When the search returns null, no message is shown; only an empty list
                    // reports "No vehicles were found".
                    if (list != null)
                    {
                        if (list.Count == 0)
                        {
                            lblError.Text = "No vehicles were found";
                            return;
                        }
                        var page = new VehiclesPage(list, false, false);
                        // The chosen vehicle arrives through the VehicleSelected callback, not
                        // through the awaited push.
                        page.VehicleSelected += LPage_VehicleSelected;
                        await Application.Current.MainPage.Navigation.PushModalAsync(page);
                    }
                }
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
            finally
            {
                if (!lBusy)
                    actLoading.IsRunning = false;
            }
        }
        private async void LPage_VehicleSelected(bool Result, VehicleModel Vehicle, bool CompletedChecks)
        {
            try
            {
                txtSearch.Text = "";
                // A successful pick becomes active, is shown in txtVehicle and is saved to
                // storage, so the next LoadPage displays it. Otherwise focus goes back to the
                // search box. Exceptions are swallowed.
                if (Result && Vehicle != null)
                {
                    App.Api.ActiveVehicle = Vehicle;
                    lblReg.Text = "TAP REGISTRATION TO CONTINUE WITH";
                    txtVehicle.Text = App.Api.ActiveVehicle.Name;
                    mCache.Vehicle = App.Api.ActiveVehicle;
                    await App.Api.Storage.SaveToStorage(mCache, null);
                }
                else
                {
                    txtSearch.Focus();
                }
            }
            catch { }
        }
        private async void TxtVehicle_Submit(object sender, EventArgs e)
        {
            lblError.Text = "";
            if (txtVehicle.Text == "")
            {
                lblError.Text = "Please search for a vehicle reg first";
            }
            else
            {
                LoadMainPage();
            }
        }
        private async void LoadMainPage()
        {
            try
            {
                
                if (mCache.Vehicle == null)
                {
                    lblError.Text = "No valid vehicle";
                    return;
                }
                // When activation succeeds, the API's active vehicle is cached. When it returns
                // false, the cached vehicle is still made active locally and navigation continues.
                if (await App.Api.ActivateVehicle(mCache.Vehicle.ID, false))
                {
                    mCache.Vehicle = App.Api.ActiveVehicle;
                    await App.Api.Storage.SaveToStorage(mCache, null);
                }
                else
                {
                    App.Api.ActiveVehicle = mCache.Vehicle;
                }
                // The stored logo is keyed by the active login's ID. It is fetched from the API
                // and saved only when storage has no logo or no logo bytes.
                App.Api.DriverLogo = await App.Api.Storage.LoadLogoFromStorage(App.Api.ActiveLogin.ID);
                if (App.Api.DriverLogo == null || App.Api.DriverLogo.Logo == null)
                {
                    App.Api.DriverLogo = await App.Api.GetLogo();
                    await App.Api.Storage.SaveLogoToStorage(App.Api.DriverLogo);
                }
                var lPage = new LandingPage();
                // Assigning MainPage replaces the navigation root, so this page is discarded
                // rather than kept on a stack.
                Application.Current.MainPage = lPage;
            }
            catch (Exception ex)
            {
                lblError.Text = ex.Message;
            }
        }
    }
}
