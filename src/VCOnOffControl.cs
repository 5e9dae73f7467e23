/*
 * Shows a tappable square that cycles an answer through three states stored in Response: 0 is
 * empty on dark gray, 1 is a tick on green, and 2 is a cross on red. The constructor turns a null
 * Response into 0 and draws the current state. Each tap anywhere on the control moves to the next
 * state and redraws.
 */
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCOnOffControl : VCQuestionControl
    {
        private Image mImage;
        private Grid mGrid;
        /// <summary>
        /// A 50 by 50 box whose 3-unit padding leaves a frame of its background color around the
        /// image; that color shows the state.
        /// </summary>
        private Grid mBorder;
        private Grid mParent;

        public VCOnOffControl(bool ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            TapGestureRecognizer LTap = new TapGestureRecognizer();

            mParent = new Grid();
            mImage = new Image();
            mBorder = new Grid();
            mGrid = new Grid();

            mBorder.HeightRequest = 50;
            mBorder.WidthRequest = 50;
            mBorder.HorizontalOptions = LayoutOptions.End;
            mBorder.BackgroundColor = Color.DarkGray;
            mBorder.Padding = new Thickness(3, 3, 3, 3);

            mGrid.BackgroundColor = Color.Transparent;
            mGrid.HorizontalOptions = LayoutOptions.Fill;
            mGrid.VerticalOptions = LayoutOptions.Fill;

            mImage.HorizontalOptions = LayoutOptions.Center;
            mImage.VerticalOptions = LayoutOptions.Center;

            // Normalizing null to 0 here lets Tap call Response.ToString without a null check.
            if (mAnswer.Response == null)
            {
                mAnswer.Response = 0;
            }

            int.TryParse(mAnswer.Response.ToString(), out int lResponse);
            switch (lResponse)
            {
                case 0:
                    mImage.Source = "Empty.png";
                    break;

                case 1:
                    mImage.Source = "Tick.png";
                    mBorder.BackgroundColor = Color.FromHex("#00d000");
                    break;

                case 2:
                    mImage.Source = "Remove.png";
                    mBorder.BackgroundColor = Color.FromHex("#a1260d");
                    break;

                // An unknown value draws as empty but keeps its Response until the next tap.
                default:
                    mImage.Source = "Empty.png";
                    break;
            }

            mGrid.Children.Add(mImage);
            mBorder.Children.Add(mGrid);

            Children.Add(mBorder);

            mLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
            mLabel.VerticalOptions = LayoutOptions.Center;
            mLabel.VerticalTextAlignment = TextAlignment.Center;

            HorizontalOptions = LayoutOptions.FillAndExpand;

            LTap.Tapped += Tap;
            // The recognizer is on the control itself, so a tap anywhere on it advances the state.
            GestureRecognizers.Add(LTap);
        }

        void Tap(object Sender, EventArgs Args)
        {
            if (mAnswer != null)
            {
                // Cycle: 0 goes to 1, 1 goes to 2, and 2 or any other number resets to 0 with the
                // gray border. A Response that does not parse leaves everything unchanged.
                if (int.TryParse(mAnswer.Response.ToString(), out int Val))
                {
                    switch (Val)
                    {
                        case 0:
                            mAnswer.Response = 1;
                            mImage.Source = "Tick.png";
                            mBorder.BackgroundColor = Color.FromHex("#00d000");
                            break;

                        case 1:
                            mAnswer.Response = 2;
                            mImage.Source = "Remove.png";
                            mBorder.BackgroundColor = Color.FromHex("#a1260d");
                            break;

                        default:
                            mAnswer.Response = 0;

                            mImage.Source = "Empty.png";
                            mBorder.BackgroundColor = Color.DarkGray;
                            break;
                    }
                }
            }
        }
    }
}
