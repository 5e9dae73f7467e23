/*
 * Shows completed checklists for a vehicle, loaded from App.Api by LoadChecklists, and hands a
 * tapped checklist to the LandingPage when that is the main page. The back button also routes
 * through the LandingPage.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using DriverApp.Models;
using Application = Xamarin.Forms.Application;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompletedChecklistsPage : ContentPage
    {
        public CompletedChecklistsPage()
        {
            InitializeComponent();

            LoadPage();
        }

        public void LoadPage()
        {
            // Keeps content inside the iOS safe area, clear of the notch and status bar; other
            // platforms ignore it.
            On<iOS>().SetUseSafeArea(true);
        }

        public async Task LoadChecklists(int Vehicle, bool TrailerChecks)
        {
            try
            {
                actBusy.IsRunning = true;

                lblTitle.Text = (TrailerChecks == true) ? "COMPLETED TRAILER CHECKS" : "COMPLETED VEHICLE CHECKS";

                // If this call fails, the exception is swallowed and the list keeps its previous
                // items, while finally still stops the indicator.
                lvwResults.ItemsSource = await App.Api.GetChecklists(ChecklistEnum.VehicleCheck, Vehicle);
            }
            catch (Exception)
            {
            }
            finally
            {
                actBusy.IsRunning = false;
            }
        }

        private async void lvwResults_ItemSelected(System.Object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                actBusy.IsRunning = true;

                if (lvwResults.SelectedItem is ChecklistModel)
                {
                    if (Application.Current.MainPage is LandingPage landing) { landing.Checklist((ChecklistModel)lvwResults.SelectedItem); }

                    // Clearing the selection lets the same row be tapped again; it re-raises
                    // ItemSelected, where the type check fails for null.
                    lvwResults.SelectedItem = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                actBusy.IsRunning = false;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (Application.Current.MainPage is LandingPage landing) { landing.Home(); }

            // Returning true consumes the back press, so the platform does not pop or close the
            // page itself.
            return true;
        }
    }
}
