/*
 * Xamarin.Forms page whose layout is defined in XAML, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccidentDetail : ContentPage
    {
        public AccidentDetail()
        {
            // Builds the XAML-declared controls, so named elements are usable only after this
            // call.
            InitializeComponent();
        }
    }
}
