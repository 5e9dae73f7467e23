/*
 * Lets the user pick a percentage from 0 to 100 on a slider and may ask for a photo once the thumb
 * is released. The constructor loads any existing response into the slider and reads the
 * question's photo settings into mPhotoRequirements and mPhotoValue. While the user drags, each
 * change is written to the answer as a whole number. On touch-up, those stored settings decide
 * whether OnPhotoRequired fires.
 */
using System;

using DriverApp.Models;

using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    public class VCPercentageControl : VCQuestionControl
    {
        private SfRangeSlider mSlider;
        private Label mValue;

        /// <summary>
        /// Null unless the question requires a photo. Otherwise it holds the comparison mode used
        /// in MSlider_ThumbTouchUp: 0 always, 1 below, 2 equal to, 3 above mPhotoValue.
        /// </summary>
        private Int32? mPhotoRequirements;
        /// <summary>
        /// Threshold compared with the slider value. It stays 0 when the question gives no value or
        /// one that does not parse.
        /// </summary>
        private Double mPhotoValue;

        public override event PhotoRequiredHandler OnPhotoRequired;

        public VCPercentageControl(Boolean ReadOnly, Models.VCAnswer Answer, Models.VCQuestion Question) : base(ReadOnly, Answer) 
        {
            // Range 0 to 100 snapping to steps of 10, so the thumb lands on 0, 10, 20 and so on up
            // to 100.
            mSlider = new SfRangeSlider
            {
                Minimum = 0,
                Maximum = 100,
                ThumbSize = 1,
                SnapsTo = SnapsTo.Ticks,
                TickFrequency = 10,
                StepFrequency = 10,
                TickPlacement = TickPlacement.None,
                ShowValueLabel = true,
                ShowRange = false,
                TrackThickness = 5,
                TrackSelectionThickness = 3,
                Orientation = Orientation.Horizontal
            };

            mSlider.HorizontalOptions = LayoutOptions.Fill;
            mSlider.VerticalOptions = LayoutOptions.End;
            mSlider.Margin = new Thickness(0, 0, 0, 0);
            mSlider.LabelPlacement = LabelPlacement.Outside;
            // The n0 format drops decimals, so a value of 30 shows as "30%".
            mSlider.LabelFormat = "{0:n0}%";
            mSlider.FontSize = 12;
            mSlider.ThumbBorderThickness = 2;

            mValue = new Label 
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            StackLayout lLayout = new StackLayout();

            lLayout.HorizontalOptions = LayoutOptions.Fill;
            lLayout.VerticalOptions = LayoutOptions.Fill;
            lLayout.BackgroundColor = Xamarin.Forms.Color.LightGray;

            mLabel.Margin = new Thickness(0, 0, 0, 0);
            mLabel.VerticalOptions = LayoutOptions.Start;
            mLabel.Margin = new Thickness(0, 5, 0, 0);

            RowDefinitions[0].Height = 100;
            RowSpacing = 0;

            mSlider.IsEnabled = !ReadOnly;

            mSlider.ValueChanging += MSlider_ValueChanging;
            mSlider.ThumbTouchUp += MSlider_ThumbTouchUp;

            mSlider.SetDynamicResource(SfRangeSlider.LabelColorProperty, "ButtColor");
            mSlider.SetDynamicResource(SfRangeSlider.TickColorProperty, "ButtColor");
            mSlider.SetDynamicResource(SfRangeSlider.TrackColorProperty, "PlaceholderColor");
            mSlider.SetDynamicResource(SfRangeSlider.TrackSelectionColorProperty, "ButtColor");
            mSlider.SetDynamicResource(SfRangeSlider.KnobColorProperty, "ButtColor");
            mSlider.SetDynamicResource(SfRangeSlider.ThumbBorderColorProperty, "TextColor");

            // A null response shows 0. A response that does not parse as a number still shows its
            // text in mValue but leaves the slider value unchanged.
            if (Answer.Response == null)
            {
                mValue.Text = "0";
                mSlider.Value = 0;
            } 
            else
            {
                mValue.Text = Answer.Response.ToString();
                Double lValue;
                if (Double.TryParse(Answer.Response.ToString(), out lValue))
                {
                    mSlider.Value = lValue;
                }
            }

            lLayout.Children.Add(mSlider);
            lLayout.Children.Add(mValue);
            Children.Add(mSlider);

            Grid.SetColumnSpan(mLabel, 2);
            Grid.SetColumnSpan(mSlider, 2);
            Grid.SetRow(mSlider, 0);

            if (Question.PhotoRequired)
            {
                mPhotoRequirements = Question.PhotoCriteria;
                if (Question.PhotoCriteriaValue != null) 
                {
                    Double.TryParse(Question.PhotoCriteriaValue.ToString(), out mPhotoValue);
                }
            }
        }

        void MSlider_ThumbTouchUp(object sender, DragThumbEventArgs e)
        {
            Boolean lRequirePhoto = false;
            // The check runs only when a handler is attached, the question requires a photo and
            // the answer does not already hold a valid photo. A mode outside 0 to 3 never asks for
            // one.
            if (OnPhotoRequired != null && mPhotoRequirements != null && !this.mAnswer.IsPhotoValid) 
            {
                switch (mPhotoRequirements.Value) 
                {
                    case 0:
                        lRequirePhoto = true;
                        break;
                    case 1:
                        // Example: with mode 1 and threshold 50, releasing the thumb at 40 asks
                        // for a photo, but releasing it at 50 does not.
                        lRequirePhoto = mSlider.Value < mPhotoValue;
                        break;
                    case 2:
                        lRequirePhoto = mSlider.Value == mPhotoValue;
                        break;
                    case 3:
                        lRequirePhoto = mSlider.Value > mPhotoValue;
                        break;
                }

                if (lRequirePhoto) 
                {
                    // The request is raised once after a 250 ms delay, because returning false
                    // stops the timer from repeating.
                    Device.StartTimer(new TimeSpan(0, 0, 0, 0, 250), () =>
                    {
                        OnPhotoRequired(mAnswer, null);
                        return false;
                    });
                }
            }
        }

        void MSlider_ValueChanging(object sender, ValueEventArgs e)
        {
            // The cast truncates any fraction, e.g. 39.9 is stored as 39, and the label shows the
            // same whole number.
            mAnswer.Response = (Int32)mSlider.Value;
            mValue.Text = mAnswer.Response.ToString();
        }
    }
}
