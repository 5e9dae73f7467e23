/*
 * Shows a modal list of vehicle models, titled for trailers or vehicles, for the user to pick one.
 * Each button raises VehicleSelected and then pops the modal page, passing whether a choice was
 * made, the chosen model or null, and the completed-checks flag given at construction.
 */
using DriverApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehiclesPage : ContentPage
    {
        /// <summary>
        /// Raised just before the modal is popped, so handlers run while this page is still on the
        /// modal stack.
        /// </summary>
        public event VehicleFlagEventHandler VehicleSelected;

        /// <summary>
        /// The page itself never reads this flag; it only hands it back unchanged to
        /// VehicleSelected handlers.
        /// </summary>
        private bool mCompletedChecks;

        public VehiclesPage(System.Collections.Generic.List<VehicleModel> Results, bool CompletedChecks, bool Trailers = false)
        {
            InitializeComponent();
            LoadPage(Results, CompletedChecks, Trailers);
        }

        private void LoadPage(System.Collections.Generic.List<VehicleModel> Results, bool CompletedChecks, bool Trailers)
        {
            On<iOS>().SetUseSafeArea(true);
            if (Trailers == true)
            {
                lblTitle.Text = "SELECT TRAILER";
            }
            else
            {
                lblTitle.Text = "SELECT VEHICLE";
            }
            lvwResults.ItemsSource = Results;
            mCompletedChecks = CompletedChecks;
        }

        async void Cancel_Clicked(object sender, System.EventArgs e)
        {
            // Cancel reports false with a null vehicle, and the page closes whether or not anyone
            // subscribed.
            if (VehicleSelected != null)
            {
                VehicleSelected(false, null, mCompletedChecks);
            }
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        async void Select_Clicked(object sender, System.EventArgs e)
        {
            // If nothing is selected, or the selection is not a VehicleModel, the page stays open
            // and shows an alert.
            if(lvwResults.SelectedItem is VehicleModel)
            {
                if (VehicleSelected != null)
                {
                    VehicleSelected(true, (VehicleModel)lvwResults.SelectedItem, mCompletedChecks);
                }
                await Application.Current.MainPage.Navigation.PopModalAsync();
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("", "Please select a vehicle first", "OK");
            }
        }
    }
}
