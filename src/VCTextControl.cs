/*
 * Shows a single-line text box in column 1 for a text answer. It loads any existing response and
 * saves the text back when focus leaves.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    public class VCTextControl : VCQuestionControl
    {
        /// <summary>
        /// Protected so subclasses such as VCNumericControl can change the keyboard and read the
        /// text.
        /// </summary>
        protected CMTextBox mText;

        public VCTextControl(Boolean ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            mText = new CMTextBox
            {
                BorderRadius = 10,
                BorderWidth = 10,
                HasPadding = HasPaddingEnum.Left,
                BorderColor = Xamarin.Forms.Color.FromHex("868686"),
                IsReadOnly = ReadOnly
            };

            mText.VerticalOptions = LayoutOptions.Center;
            mText.HeightRequest = 32;  

            mText.Unfocused += MText_Unfocused;
            if (Answer.Response != null)
            {
                mText.Text = Answer.Response.ToString();
            }

            Children.Add(mText);
            Grid.SetColumn(mText, 1);
        }

        /// <summary>
        /// Virtual so VCNumericControl can replace the plain text save with number parsing.
        /// </summary>
        protected virtual void MText_Unfocused(object sender, FocusEventArgs e)
        {
            this.mAnswer.Response = mText.Text;
        }
    }
}
