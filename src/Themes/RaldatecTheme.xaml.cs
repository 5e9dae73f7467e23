/*
 * Compiled XAML resource dictionary whose constructor loads its resources; ToString returns the
 * full type name.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RaldatecTheme : ResourceDictionary
    {
        public RaldatecTheme()
        {
            InitializeComponent();
        }
    }
}
