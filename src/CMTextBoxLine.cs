/*
 * Entry with a transparent background and fixed white-smoke text.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class CMTextBoxLine : Entry
    {
        public CMTextBoxLine()
        {
            this.BackgroundColor = Color.Transparent;
            this.TextColor = Color.WhiteSmoke;
        }
    }
}
