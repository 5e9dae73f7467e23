/*
 * Restricts the inherited text box to a numeric keyboard and stores the answer as a Double instead
 * of raw text.
 */
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCNumericControl : VCTextControl
    {
        public VCNumericControl(Boolean ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            mText.Keyboard = Keyboard.Numeric;
        }

        protected override void MText_Unfocused(object sender, FocusEventArgs e)
        {
            Double lNumeric;

            // Parsed text is stored as a Double and empty text clears the response. Any other text
            // leaves the previous response unchanged.
            if (Double.TryParse(mText.Text, out lNumeric))
            {
                this.mAnswer.Response = lNumeric;
            }
            else if (String.IsNullOrEmpty(mText.Text))
            {
                this.mAnswer.Response = null;
            }
        }
    }
}
