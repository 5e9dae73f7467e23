/*
 * Single-line entry with a transparent background, the themed TextColor resource and a 12-point
 * font. Its border and padding members are plain properties with no effect inside this class.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class CMTextBox : Entry
    {
        public CMTextBox()
        {
            this.BackgroundColor = Color.Transparent;
            this.SetDynamicResource(Xamarin.Forms.Entry.TextColorProperty, "TextColor");
            this.BorderRadius = 5;
            this.BorderWidth = 1;
            this.FontSize = 12;
        }

        #region Properties
        public int BorderRadius { get; set; }
        public int BorderWidth { get; set; }
        public Color BorderColor { get; set; }

        public HasPaddingEnum HasPadding { get; set; }
        #endregion
    }
}
