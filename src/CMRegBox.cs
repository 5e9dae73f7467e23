/*
 * Shows a registration-style entry box: a fixed "GB" label column beside a yellow area that holds
 * either an editable text box or a read-only label in the same cell. ReadOnly chooses which of the
 * two is visible. Submit is raised when entry completes in editable mode, or when the box is
 * tapped in read-only mode. Text keeps both views in step.
 */
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class CMRegBox : Frame
    {
        public event EventHandler Submit;

        Grid mGrid = new Grid();
        Label mLabel = new Label();
        CMTextBox mText = new CMTextBox() { BorderRadius = 0, HasPadding = HasPaddingEnum.None };
        Label mRegLabel = new Label();

        public CMRegBox()
        {
            TapGestureRecognizer LTap = new TapGestureRecognizer();
            // The same tap recognizer is attached to the read-only label and to the whole frame,
            // so a tap anywhere on the box reaches LTap_Tapped.
            LTap.Tapped += LTap_Tapped;
            this.HeightRequest = 30;
            this.CornerRadius = 10;
            this.BackgroundColor = Color.FromHex("2053ab");
            this.Padding = new Thickness(0, 5, 5, 5);
            // Column 0 is a fixed 30 units for the GB label. Column 1 takes the rest and holds
            // both the text box and the read-only label, which overlap in that cell.
            mGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(30) });
            mGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

            mLabel.Text = "GB";
            mLabel.HorizontalOptions = LayoutOptions.Fill;
            mLabel.VerticalOptions = LayoutOptions.End;
            mLabel.HorizontalTextAlignment = TextAlignment.Center;

            mGrid.Children.Add(mLabel);
            Grid.SetColumn(mLabel, 0);

            mText.FontSize = 24;
            mText.HorizontalOptions = LayoutOptions.Fill;
            mText.VerticalOptions = LayoutOptions.Fill;
            mText.HorizontalTextAlignment = TextAlignment.Center;
            mText.VerticalTextAlignment = TextAlignment.Center;
            mText.BackgroundColor = Color.FromHex("e2c11c");
            mText.BorderColor = Color.Transparent;
            mText.TextColor = Color.Black;
            mText.PlaceholderColor = Color.Black;
            mText.Completed += MText_Completed;
            mGrid.Children.Add(mText);
            Grid.SetColumn(mText, 1);

            mRegLabel.FontSize = 24;
            mRegLabel.HorizontalOptions = LayoutOptions.Fill;
            mRegLabel.VerticalOptions = LayoutOptions.Fill;
            mRegLabel.HorizontalTextAlignment = TextAlignment.Center;
            mRegLabel.VerticalTextAlignment = TextAlignment.Center;
            mRegLabel.BackgroundColor = Color.FromHex("e2c11c");
            mRegLabel.TextColor = Color.Black;
            mRegLabel.GestureRecognizers.Add(LTap);
            mRegLabel.Padding = new Thickness(0);
            mRegLabel.Margin = new Thickness(0);
            // The label starts hidden, so the box begins editable until ReadOnly is set.
            mRegLabel.IsVisible = false;
            mGrid.Children.Add(mRegLabel);
            Grid.SetColumn(mRegLabel, 1);

            this.Content = mGrid;
            this.GestureRecognizers.Add(LTap);
        }

        /// <summary>
        /// Completing entry in the text box submits only while the box is editable.
        /// </summary>
        private void MText_Completed(object sender, EventArgs e)
        {
            if (!ReadOnly && Submit != null)
            {
                // Submit is raised with this box as sender and null event args.
                Submit(this, null);
            }
        }

        /// <summary>
        /// Taps submit only in read-only mode, so tapping an editable box to focus it does not
        /// raise Submit.
        /// </summary>
        private void LTap_Tapped(object sender, EventArgs e)
        {
            if (ReadOnly && Submit != null)
            {
                Submit(this, null);
            }
        }

        /// <summary>
        /// The getter is derived from the text box's visibility rather than a stored flag. Setting
        /// either value copies the text box's current text into the label, because typing only
        /// updates the text box. For example, typing AB12 and then setting ReadOnly to true shows
        /// AB12 on the label.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return !mText.IsVisible;
            }
            set
            {
                mText.IsVisible = !value;
                mRegLabel.IsVisible = value;
                mRegLabel.Text = mText.Text;
            }
        }

        public string Placeholder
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

        /// <summary>
        /// The setter writes both views so the right text shows in either mode, while the getter
        /// reads only the text box.
        /// </summary>
        public string Text
        {
            get
            {
                return mText.Text;
            }
            set
            {
                mRegLabel.Text = value;
                mText.Text = value;
            }
        }
    }
}
