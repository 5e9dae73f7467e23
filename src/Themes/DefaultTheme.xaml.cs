/*
 * Code-behind for a XAML resource dictionary compiled at build time; the constructor loads its
 * resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DriverApp.Themes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultTheme : ResourceDictionary
    {
        public DefaultTheme()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Replaces the default fully qualified type name with a fixed short name.
        /// </summary>
        public override string ToString()
        {
            return "DefaultTheme";
        }

    }
}
