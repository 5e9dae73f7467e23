/*
 * Compiled XAML resource dictionary; InitializeComponent fills it from XAML, and ToString keeps
 * the type name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DriverApp.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RenbeToTheme : ResourceDictionary
    {
        public RenbeToTheme()
        {
            InitializeComponent();
        }
    }
}
