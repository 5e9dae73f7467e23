/*
 * Multi-line editor that fills horizontally, with a transparent background, themed text colour and
 * a 12-point font. It has a border width of 3 where the single-line controls use 1. Its border and
 * padding members are plain properties with no effect inside this class.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class CMTextArea : Editor
    {
        public CMTextArea()
        {
            this.BackgroundColor = Color.Transparent;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.SetDynamicResource(Xamarin.Forms.Entry.TextColorProperty, "TextColor");
            this.BorderRadius = 5;
            this.BorderWidth = 3;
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
