/*
 * Extends the yes/no radio answer with a third Other choice worth 3, plus a comment box in an
 * added row spanning both columns. The Other radio goes first in the inherited stack. The comment
 * box shows only while Other is chosen, and its text reaches Answer.Text when it loses focus. The
 * click and check handlers clear the other radios. The check handler also writes Response and
 * raises OnPhotoRequired when the value equals the question's photo criteria.
 */
using DriverApp.Models;
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCYesNoOtherControl : VCYesNoControl
    {
        public override event PhotoRequiredHandler OnPhotoRequired;
        private VCRadio mOther;
        private CMTextArea mText;
        /// <summary>
        /// Answer value that needs a photo: PhotoCriteria when a photo is required, otherwise 0,
        /// which no radio value matches.
        /// </summary>
        private int mPhotoRequirements = 0;

        public VCYesNoOtherControl(bool ReadOnly, VCAnswer Answer, VCQuestion Question) : base(ReadOnly, Answer, Question)
        {
            mOther = new VCRadio();
            mOther.Text = "Other";
            mOther.HorizontalOptions = LayoutOptions.Fill;
            mOther.VerticalOptions = LayoutOptions.Center;
            mOther.Margin = new Thickness(-2, 0, 0, 0);
            mOther.WidthRequest = 80;
            mOther.HeightRequest = 32;
            mOther.Answer = 3;

            if (!ReadOnly)
            {
                mOther.Checked += opt_Checked;
                mOther.Clicked += opt_Clicked;
            }

            mOther.IsToggled = Answer.Response != null && Answer.Response.ToString() == "3";

            // Index 0 puts Other before the inherited radios in the stack.
            mStack.Children.Insert(0, mOther);

            // Add extra row for the text input
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });

            mText = new CMTextArea() { HeightRequest = 50, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center, BorderRadius = 10, BorderWidth = 10, HasPadding = HasPaddingEnum.Full, BorderColor = Color.FromHex("868686"), PlaceholderColor = Color.FromHex("868686"), IsReadOnly = ReadOnly };
            mText.Placeholder = "OTHER COMMENTS";
            mText.IsVisible = mOther.IsToggled;
            mText.Unfocused += MText_Unfocused;

            if(Answer.Text != null)
            {
                mText.Text = Answer.Text;
            }

            Children.Add(mText);
            Grid.SetRow(mText, 1);
            Grid.SetColumn(mText, 0);
            Grid.SetColumnSpan(mText, 2);

            if(Question.PhotoRequired)
            {
                mPhotoRequirements = Question.PhotoCriteria;
            }
        }

        private void MText_Unfocused(object sender, FocusEventArgs e)
        {
            // The comment is saved only on unfocus, not on every keystroke.
            mAnswer.Text = mText.Text;
        }

        protected override void opt_Clicked(object sender, EventArgs e)
        {
            VCRadio Button = (VCRadio)sender;
            Button.IsToggled = true;

            if (Button == mYes)
            {
                mNo.IsToggled = false;
                mOther.IsToggled = false;
                mText.IsVisible = false;
            }
            else if (Button == mNo)
            {
                mYes.IsToggled = false;
                mOther.IsToggled = false;
                mText.IsVisible = false;
            }
            else
            {
                mYes.IsToggled = false;
                mNo.IsToggled = false;
                mText.IsVisible = true;
            }
        }

        protected override void opt_Checked(VCRadio Sender, int Value, bool IsChecked)
        {
            if (IsChecked)
            {
                // Response becomes the radio's answer value, so the cast to int below unboxes the
                // int set here.
                mAnswer.Response = Value;

                if(mYes.Answer != Value)
                {
                    mYes.IsToggled = false;
                }

                if(mNo != null && mNo.Answer != Value)
                {
                    mNo.IsToggled = false;
                }

                if(mOther != null && mOther.Answer != Value)
                {
                    mOther.IsToggled = false;
                }

                // Example: criteria 3 with a photo required raises the event when Other (value 3)
                // is checked; criteria 0 never does.
                if(OnPhotoRequired != null && mPhotoRequirements == (int)mAnswer.Response)
                {
                    OnPhotoRequired(mAnswer, null);
                }
            }
        }

        public override void SetAnswer(VCAnswer Answer)
        {
            // Each radio is set by comparing the response's text with its value; a null Response
            // clears all three.
            mYes.IsToggled = Answer.Response != null && Answer.Response.ToString() == "1";
            mNo.IsToggled = Answer.Response != null && Answer.Response.ToString() == "2";
            mOther.IsToggled = Answer.Response != null && Answer.Response.ToString() == "3";

            // The box is only shown here, and Text is filled only when a comment exists.
            if (mOther.IsToggled)
            {
                mText.IsVisible = true;

                if (Answer.Text != null)
                {
                    mText.Text = Answer.Text;
                }
            }
        }
    }
}
