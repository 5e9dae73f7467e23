/*
 * Date picker with a transparent background, the themed TextColor resource, a 12-point font and
 * the fixed day/month/year format. Its border and padding members are plain properties with no
 * effect inside this class.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class CMDatePicker : DatePicker
    {
        public CMDatePicker()
        {
            // The field initializer for mFormat runs before this constructor body, so Format
            // already receives "dd/MM/yyyy" here.
            this.Format = mFormat;
            this.BackgroundColor = Color.Transparent;
            this.SetDynamicResource(Xamarin.Forms.DatePicker.TextColorProperty, "TextColor");
            this.BorderRadius = 5;
            this.BorderWidth = 1;
            this.FontSize = 12;
        }

        #region Properties
        string mFormat = "dd/MM/yyyy";
        public int BorderRadius { get; set; }
        public int BorderWidth { get; set; }
        public Color BorderColor { get; set; }

        public HasPaddingEnum HasPadding { get; set; }
        #endregion
    }
}
