/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPageDetail : ContentPage
    {
        public LandingPageDetail()
        {
            // Builds the XAML-defined controls; named elements are null until this runs.
            InitializeComponent ();
        }
    }
}
