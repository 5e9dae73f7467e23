// Stand-in for Syncfusion (not served here). The licence provider records the key and validates
// nothing; SfRangeSlider is a plain working slider: Value changes raise ValueChanging, a thumb
// release raises ThumbTouchUp.
using System;
using Xamarin.Forms;

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// The key is ignored and nothing is stored or checked, whereas Syncfusion's provider
        /// registers it for the library's licence validation.
        /// </summary>
        public static void RegisterLicense(string Key)
        {
        }
    }
}

namespace Syncfusion.SfRangeSlider.XForms
{
    public enum SnapsTo { None, Ticks, StepValues }
    public enum TickPlacement { None, TopLeft, BottomRight, Inline, Outside }
    public enum LabelPlacement { TopLeft, BottomRight, Inline, Outside }
    public enum Orientation { Horizontal, Vertical }

    public class ValueEventArgs : EventArgs
    {
        public ValueEventArgs(double Value) { this.Value = Value; }

        public double Value { get; }
    }

    public class DragThumbEventArgs : EventArgs
    {
    }

    public class SfRangeSlider : View
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(SfRangeSlider), 0d,
            coerceValue: (Bindable, Value) => ((SfRangeSlider)Bindable).Coerce((double)Value),
            propertyChanged: (Bindable, Old, New) => ((SfRangeSlider)Bindable).ValueChanging?.Invoke(Bindable, new ValueEventArgs((double)New)));
        public static readonly BindableProperty LabelColorProperty = BindableProperty.Create("LabelColor", typeof(Color), typeof(SfRangeSlider), Color.Default);
        public static readonly BindableProperty TickColorProperty = BindableProperty.Create("TickColor", typeof(Color), typeof(SfRangeSlider), Color.Default);
        public static readonly BindableProperty TrackColorProperty = BindableProperty.Create("TrackColor", typeof(Color), typeof(SfRangeSlider), Color.Default);
        public static readonly BindableProperty TrackSelectionColorProperty = BindableProperty.Create("TrackSelectionColor", typeof(Color), typeof(SfRangeSlider), Color.Default);
        public static readonly BindableProperty KnobColorProperty = BindableProperty.Create("KnobColor", typeof(Color), typeof(SfRangeSlider), Color.Default);
        public static readonly BindableProperty ThumbBorderColorProperty = BindableProperty.Create("ThumbBorderColor", typeof(Color), typeof(SfRangeSlider), Color.Default);

        public event EventHandler<ValueEventArgs> ValueChanging;
        public event EventHandler<DragThumbEventArgs> ThumbTouchUp;

        /// <summary>
        /// Only Minimum, Maximum, SnapsTo, TickFrequency and StepFrequency have an effect, through
        /// Coerce. The other settings and the colour properties are only stored, because nothing
        /// here draws the slider as Syncfusion's renderer does.
        /// </summary>
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double ThumbSize { get; set; }
        public SnapsTo SnapsTo { get; set; }
        public double TickFrequency { get; set; }
        public double StepFrequency { get; set; }
        public TickPlacement TickPlacement { get; set; }
        public bool ShowValueLabel { get; set; }
        public bool ShowRange { get; set; }
        public double TrackThickness { get; set; }
        public double TrackSelectionThickness { get; set; }
        public Orientation Orientation { get; set; }
        public LabelPlacement LabelPlacement { get; set; }
        public string LabelFormat { get; set; }
        public double FontSize { get; set; }
        public double ThumbBorderThickness { get; set; }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>What the platform calls when the finger leaves the thumb.</summary>
        public void ReleaseThumb()
        {
            ThumbTouchUp?.Invoke(this, new DragThumbEventArgs());
        }

        double Coerce(double Wanted)
        {
            double lValue = Math.Max(Minimum, Math.Min(Maximum, Wanted));
            double lStep = SnapsTo == SnapsTo.Ticks ? TickFrequency : SnapsTo == SnapsTo.StepValues ? StepFrequency : 0;
            if (lStep > 0)
            {
                lValue = Minimum + Math.Round((lValue - Minimum) / lStep) * lStep;
            }
            return lValue;
        }
    }
}
