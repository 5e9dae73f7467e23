/*
 * Shows a time picker for one answer and keeps Response as an "HH:mm" string. The constructor
 * seeds or parses that string, and losing focus writes the picked time back.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    public class VCTimeControl : VCQuestionControl
    {
        private CMTimePicker mTime;

        public VCTimeControl(Boolean ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            mTime = new CMTimePicker
            {
                BorderRadius = 10,
                BorderWidth = 10,
                HasPadding = HasPaddingEnum.Left,
                BorderColor = Xamarin.Forms.Color.FromHex("646464")
            };

            mTime.HorizontalOptions = LayoutOptions.End;
            mTime.VerticalOptions = LayoutOptions.Center;
            mTime.WidthRequest = 100;
            mTime.HeightRequest = 32;  

            mTime.Unfocused += MTime_Unfocused;
            mTime.IsEnabled = !ReadOnly;

            TimeSpan lTime;

            // A null response is seeded with the current time as HH:mm. A value that TimeSpan
            // cannot parse leaves the picker's default time.
            if (Answer.Response == null)
            {
                this.mAnswer.Response = DateTime.Now.ToString("HH:mm");
            }
            if (TimeSpan.TryParse(Answer.Response.ToString(), out lTime))
            {
                mTime.Time = lTime;
            }

            Children.Add(mTime);
            Grid.SetColumn(mTime, 1);
        }

        private void MTime_Unfocused(object sender, FocusEventArgs e)
        {
            // Hours and minutes are zero-padded and seconds are dropped, e.g. a time of 9 hours 5
            // minutes is stored as "09:05".
            this.mAnswer.Response = mTime.Time.Hours.ToString("00") + ":" + mTime.Time.Minutes.ToString("00");
        }
    }
}
