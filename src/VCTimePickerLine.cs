/*
 * Time picker that also exposes its time as a nullable bindable value, always using the short "t"
 * format. Setting NullableTime to a value copies it into Time, while setting it to null leaves
 * Time unchanged. Any change to Time is copied back into NullableTime, and a new binding context
 * reapplies the nullable value.
 */
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCTimePickerLine : TimePicker
    {
        private string mFormat = "t";
        public VCTimePickerLine()
        {

        }

        public static readonly BindableProperty NullableTimeProperty = BindableProperty.Create<VCTimePickerLine, TimeSpan?>(p => p.NullableTime, null, BindingMode.OneWay);

        public string NullText { get; set; }

        public TimeSpan? NullableTime
        {
            get
            {
                return (TimeSpan?)GetValue(NullableTimeProperty);
            }
            set
            {
                SetValue(NullableTimeProperty, value);
                UpdateTime();
            }

        }

        private void UpdateTime()
        {
            if (NullableTime.HasValue)
            {
                this.Format = mFormat;
                this.Time = NullableTime.Value;
            }
            else
            {
                this.Format = mFormat;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateTime();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Setting NullableTime here calls UpdateTime, which writes the same Time back. An
            // unchanged value raises no further change, so the round trip stops.
            if (propertyName == nameof(Time))
            {
                this.NullableTime = this.Time;
            }
        }
    }
}
