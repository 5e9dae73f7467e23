/*
 * Picker subclass with an empty constructor that adds no behaviour beyond being a distinct type.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class VCDropdownLine : Picker
    {
        public VCDropdownLine()
        {
        }
    }
}
