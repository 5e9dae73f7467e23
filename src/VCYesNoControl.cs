/*
 * Yes/No question row made of two radio-style buttons, where Yes stores 1 and No stores 2 in the
 * answer. Clicking a button turns it on and the other off. When a button turns on, it writes its
 * value to the answer and may ask for a photo. Read-only rows get no handlers and only show the
 * stored response. SetAnswer redraws both buttons from a response.
 */
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCYesNoControl : VCQuestionControl
    {
        protected VCRadio mYes;
        protected VCRadio mNo;
        protected StackLayout mStack = new StackLayout();

        private int mPhotoRequirements;

        public override event PhotoRequiredHandler OnPhotoRequired;

        public VCYesNoControl(bool ReadOnly, DriverApp.Models.VCAnswer Answer, DriverApp.Models.VCQuestion Question) : base(ReadOnly, Answer)
        {
            mStack.Padding = new Thickness(0, 0, 0, 0);
            mStack.Margin = new Thickness(0, 0, 0, 0);
            mStack.Orientation = StackOrientation.Horizontal;
            // Right-to-left flow places the first child, No, at the right edge, so Yes appears to
            // its left.
            mStack.FlowDirection = FlowDirection.RightToLeft;
            mStack.HorizontalOptions = LayoutOptions.Fill;
            mStack.VerticalOptions = LayoutOptions.Center;
            mStack.HeightRequest = 32;
            mStack.Spacing = 0;

            mNo = new VCRadio();
            mNo.Text = "No";
            mNo.HorizontalOptions = LayoutOptions.Fill;
            mNo.VerticalOptions = LayoutOptions.Center;
            mNo.Margin = new Thickness(-2, 0, 0, 0);
            mNo.WidthRequest = 80;
            mNo.HeightRequest = 32;
            mNo.Answer = 2;
            // Without these handlers, a read-only row's buttons show the stored answer but taps
            // change nothing.
            if (!ReadOnly)
            {
                mNo.Checked += opt_Checked;
                mNo.Clicked += opt_Clicked;
            }
            mStack.Children.Add(mNo);

            mYes = new VCRadio();
            mYes.Text = "Yes";
            mYes.HorizontalOptions = LayoutOptions.Fill;
            mYes.VerticalOptions = LayoutOptions.Center;
            mYes.Margin = new Thickness(0, 0, 0, 0);
            mYes.WidthRequest = 80;
            mYes.HeightRequest = 32;
            mYes.Answer = 1;
            if (!ReadOnly)
            {
                mYes.Checked += opt_Checked;
                mYes.Clicked += opt_Clicked;
            }
            mStack.Children.Add(mYes);

            this.Children.Add(mStack);
            Grid.SetColumn(mStack, 1);

            // The response is compared by its text form, and any value other than 1 or 2 leaves
            // both buttons off. In editable mode these assignments already pass through
            // opt_Checked, which writes the same value back.
            if (Answer.Response != null)
            {
                mYes.IsToggled = (Answer.Response != null && Answer.Response.ToString() == "1");
                mNo.IsToggled = (Answer.Response != null && Answer.Response.ToString() == "2");
            }

            if (Question.PhotoRequired)
            {
                // Without a required photo this stays 0, which never equals the 1 or 2 that a
                // button writes, so no photo request is raised.
                mPhotoRequirements = Question.PhotoCriteria;
            }
        }

        /// <summary>
        /// Turning the clicked button on before clearing the other means the answer is written by
        /// the button that is on. The clear that follows raises Checked with false, which
        /// opt_Checked ignores. Clicking an already selected button writes its value again.
        /// </summary>
        protected virtual void opt_Clicked(object sender, EventArgs e)
        {
            VCRadio lRadio = (VCRadio)sender;
            lRadio.IsToggled = true;
            if (lRadio == mYes)
            {
                mNo.IsToggled = false;
            }
            else
            {
                mYes.IsToggled = false;
            }
        }

        /// <summary>
        /// Only a button turning on has any effect. It stores its value as the response and clears
        /// the other button. For example, with photo criteria 2, choosing No raises OnPhotoRequired
        /// with this answer.
        /// </summary>
        protected virtual void opt_Checked(VCRadio Sender, int Value, bool IsChecked)
        {
            if (IsChecked)
            {
                mAnswer.Response = Value;
                if (mYes.Answer != Value) { mYes.IsToggled = false; }
                if (mNo.Answer != Value) { mNo.IsToggled = false; }
                if (OnPhotoRequired != null && mPhotoRequirements == (int)mAnswer.Response) { OnPhotoRequired(this.mAnswer, null); }
            }
        }

        /// <summary>
        /// The buttons are set from the given response with the same text comparison the
        /// constructor uses.
        /// </summary>
        public override void SetAnswer(DriverApp.Models.VCAnswer Answer)
        {
            mYes.IsToggled = (Answer.Response != null && Answer.Response.ToString() == "1");
            mNo.IsToggled = (Answer.Response != null && Answer.Response.ToString() == "2");
        }
    }
}
