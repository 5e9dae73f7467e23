/*
 * Modal page for choosing the API base URL and, optionally, forcing a visual theme. LoadPage fills
 * the server and theme pickers and mirrors the theme currently merged into the app resources.
 * Confirming applies either the chosen theme or the theme from the cached account logo, then sets
 * App.Api.ApiUrl, raises OK and closes the modal; cancelling closes it without changes.
 */
using DriverApp.Models;
using System;
using System.Linq;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServerUrlPage : ContentPage
    {
        /// <summary>
        /// Raised only after the theme is applied and the URL parses, just before the modal is
        /// popped.
        /// </summary>
        public event EventHandler OK;

        public ServerUrlPage(string CustomUrl = null)
        {
            InitializeComponent();
            LoadPage(CustomUrl);
        }

        private async void LoadPage(string CustomUrl = null)
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            txtCustom.Text = CustomUrl;
            // Picking any entry copies it into txtCustom through CmbServers_SelectedIndexChanged,
            // and that text box is what is saved.
            string[] Servers = new string[3] { "https://api.telematics.example/api/driver/", "https://dev.telematics-staging.example/telematicsapi/api/driver/", App.DefaultApi };
            cmbServers.ItemsSource = Servers;
            cmbThemes.ItemsSource = App.AvailableThemes;

            int SelectedIndex = 0;
            // The last merged dictionary is taken as the active theme; with one dictionary or no
            // matching type the index stays 0. Indices 1 to 5 match the switch in CMBlue_Clicked.
            if (Application.Current.Resources.MergedDictionaries.Count > 1)
            {
                ResourceDictionary Theme = Application.Current.Resources.MergedDictionaries.Last();
                if (Theme is Themes.RaldatecTheme) SelectedIndex = 1;
                else if (Theme is Themes.TI247Theme) SelectedIndex = 2;
                else if (Theme is Themes.WelviNoTheme) SelectedIndex = 3;
                else if (Theme is Themes.RenbeToTheme) SelectedIndex = 4;
                else if (Theme is Themes.RennoMexTheme) SelectedIndex = 5;
            }
            chkTheme.IsToggled = App.OverrideTheme;
            cmbThemes.SelectedIndex = SelectedIndex;
            cmbThemes.IsEnabled = App.OverrideTheme;
        }

        public string ServerUrl
        {
            get { return txtCustom.Text; }
            set { txtCustom.Text = value; }
        }

        private void CmbServers_SelectedIndexChanged(object sender, EventArgs e)
        {
            txtCustom.Text = cmbServers.SelectedItem.ToString();
        }

        private async void CMBlue_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The theme is applied before the URL is parsed, so an invalid URL still leaves
                // the theme change in place.
                App.OverrideTheme = chkTheme.IsToggled;
                if (chkTheme.IsToggled)
                {
                    string Theme = null;
                    // Index 0, or -1 when nothing is selected, falls to "Default".
                    switch (cmbThemes.SelectedIndex)
                    {
                        case 1: Theme = "Raldatec"; break;
                        case 2: Theme = "SYRETIX"; break;
                        case 3: Theme = "WelviNo"; break;
                        case 4: Theme = "RenbeTo"; break;
                        case 5: Theme = "RennoMex"; break;
                        default: Theme = "Default"; break;
                    }
                    App.Api.UseTheme(Theme);
                }
                else
                {
                    CacheModel Cache = await App.Api.Storage.LoadFromStorage();
                    // Without a stored login the current theme is left unchanged.
                    if (Cache.Login != null)
                    {
                        DriverLogoModel Logo = await App.Api.Storage.LoadAccountLogoFromStorage(Cache.Login.ID);
                        App.Api.UseTheme(Logo.Theme);
                    }
                }
                // Relative, malformed or null text throws here; the catch shows "Invalid Url", OK
                // is not raised and the page stays open.
                App.Api.ApiUrl = new Uri(ServerUrl);
                OK?.Invoke(this, new EventArgs());
                await App.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Invalid Url", ex.Message, "OK");
            }
        }

        private void CMBlack_Clicked(object sender, EventArgs e)
        {
            // Closes without saving; the pop is not awaited.
            App.Current.MainPage.Navigation.PopModalAsync();
        }

        private void chkTheme_Toggled(bool Result)
        {
            // Keeps the theme picker usable only while the override switch is on.
            cmbThemes.IsEnabled = Result;
        }
    }
}
