/*
 * Lists the items of App.Api.MQ within the iOS safe area, and turns the back button into a call to
 * the landing page's Home view.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageQPage : ContentPage
    {
        public MessageQPage()
        {
            InitializeComponent();

            LoadPage();
        }

        public void LoadPage()
        {
            On<iOS>().SetUseSafeArea(true);

            lvwUploads.ItemsSource = App.Api.MQ;
        }

        protected override bool OnBackButtonPressed()
        {
            if (App.Current.MainPage is LandingPage)
                ((LandingPage)App.Current.MainPage).Home();

            // Returning true consumes the back press, so the platform never pops this page, even
            // when the main page is not a LandingPage.
            return true;
        }

        private void lvwUploads_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }
    }
}
