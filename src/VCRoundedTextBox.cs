using Xamarin.Forms;

namespace DriverApp
{
    /// <summary>
    /// Subclass with no members of its own; it exists only as a distinct type.
    /// </summary>
    public class VCRoundedTextBox : Entry
    {
        public VCRoundedTextBox()
        {
        }
    }
}
