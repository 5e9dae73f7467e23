/*
 * Shows a date picker for one answer and keeps the answer's Response as a "dd/MM/yyyy" string. The
 * constructor seeds or reads that string, and each date selection writes it back.
 */
using System;

using Xamarin.Forms;

namespace DriverApp
{
    public class VCDateControl : VCQuestionControl
    {
        private CMDatePicker mDate;

        public VCDateControl(Boolean ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            mDate = new CMDatePicker
            {
                BorderRadius = 10,
                BorderWidth = 10,
                HasPadding = HasPaddingEnum.Left,
                BorderColor = Xamarin.Forms.Color.FromHex("646464")
            };

            mDate.HorizontalOptions = LayoutOptions.End;
            mDate.DateSelected += MDate_DateSelected;
            mDate.IsEnabled = !ReadOnly;
            mDate.VerticalOptions = LayoutOptions.Center;
            mDate.HeightRequest = 32;   
            mDate.WidthRequest = 100; 

            DateTime lDate;

            // A null response is seeded with today's date. A response that does not parse exactly
            // as dd/MM/yyyy leaves the picker's own default date in place.
            if (Answer.Response == null)
            {
                this.mAnswer.Response = DateTime.Now.Date.ToString("dd/MM/yyyy");
            }
            else if (DateTime.TryParseExact(Answer.Response.ToString(), "dd/MM/yyyy", null, System.Globalization.DateTimeStyles.None, out lDate))
            {
                mDate.Date = lDate;
            }

            Children.Add(mDate);
            Grid.SetColumn(mDate, 1);
        }

        private void MDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Uses the same format the constructor parses, so the stored string loads back into
            // the picker.
            mAnswer.Response = mDate.Date.ToString("dd/MM/yyyy"); 
        }
    }
}
