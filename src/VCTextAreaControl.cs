/*
 * Shows a multi-line text box for free-text answers. It copies any existing response into the box
 * and writes the text back to the answer when the box loses focus.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    public class VCTextAreaControl : VCQuestionControl
    {
        protected CMTextArea mText;

        public VCTextAreaControl(Boolean ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            mText = new CMTextArea
            {
                BorderRadius = 10,
                BorderWidth = 10,
                HasPadding = HasPaddingEnum.Full,
                BorderColor = Xamarin.Forms.Color.FromHex("868686"),
                PlaceholderColor = Xamarin.Forms.Color.FromHex("868686"),
                IsReadOnly = ReadOnly
            };

            mText.Margin = new Thickness(0, 0, 0, 0);
            mText.HorizontalOptions = LayoutOptions.FillAndExpand;
            mText.VerticalOptions = LayoutOptions.Fill;

            mText.Unfocused += MText_Unfocused;
            if (Answer.Response != null)
            {
                mText.Text = Answer.Response.ToString();
            }

            // The first row is fixed at 150 units and the box spans both columns, giving it the
            // control's full width.
            RowDefinitions[0].Height = new GridLength(150, GridUnitType.Absolute);
            Children.Add(mText);
            Grid.SetColumn(mText, 0);
            Grid.SetColumnSpan(mText, 2);
        }

        /// <summary>
        /// Response is only updated on focus loss, so text that is typed but not yet unfocused is
        /// not in the answer. The method is virtual so a subclass can store the text differently.
        /// </summary>
        protected virtual void MText_Unfocused(object sender, FocusEventArgs e)
        {
            this.mAnswer.Response = mText.Text;
        }

        /// <summary>
        /// The prompt is kept in the text area's placeholder, which is shown while the box is
        /// empty.
        /// </summary>
        public override string Prompt
        {
            get
            {
                return mText.Placeholder;
            }
            set
            {
                mText.Placeholder = value;
            }
        }
    }
}
