using Xamarin.Forms;

namespace DriverApp
{
    /// <summary>
    /// Button subclass with no members of its own, kept as a separate type.
    /// </summary>
    public class VCRoundedButton : Button
    {
        public VCRoundedButton()
        {
        }
    }
}
