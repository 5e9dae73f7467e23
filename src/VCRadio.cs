/*
 * Button used as a toggle option that carries an integer answer value. Setting IsToggled restyles
 * the button: themed selected colours when on, and the unselected colour and opacity when off. It
 * then stores the state, mirrors it into IsToggledProperty and raises Checked with the button, its
 * answer and the new state.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class VCRadio : Button
    {
        private bool mIsChecked;
        private int mAnswer;

        public Color SelectedColor = Color.FromHex("363636");
        public Color UnselectedColor = Color.Transparent;
        /// <summary>
        /// Opacity applied when the button is switched off. At 1.0, unselected buttons are not
        /// dimmed.
        /// </summary>
        public double UnselectedOpacity = 1.0;

        public event CheckedHandler Checked;

        public static readonly BindableProperty IsToggledProperty = BindableProperty.CreateAttached(propertyName: nameof(IsToggled), returnType: typeof(bool), declaringType: typeof(VCRadio), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);

        public VCRadio()
        {
            this.BackgroundColor = Color.Transparent;
            this.SetDynamicResource(Xamarin.Forms.Button.TextColorProperty, "TextColor");
            this.BorderWidth = 2;
            this.BorderColor = Color.FromHex("848484");
            this.CornerRadius = 4;
            this.Padding = new Thickness(3, 3, 3, 3);
        }

        #region Properties
        public int Answer
        {
            get
            {
                return mAnswer;
            }
            set
            {
                mAnswer = value;
            }
        }
        #endregion

        /// <summary>
        /// Checked is raised on every assignment, including false and repeated values, so handlers
        /// must check the flag passed with it.
        /// </summary>
        public virtual bool IsToggled
        {
            set
            {
                if (value)
                {
                    // Selected colours come from the ButtColor and ButtTextColor dynamic
                    // resources, so they follow theme changes. The unselected state uses
                    // UnselectedColor and the UnreadMessageColor resource.
                    this.SetDynamicResource(Xamarin.Forms.Button.BackgroundColorProperty, "ButtColor");
                    this.SetDynamicResource(Xamarin.Forms.Button.TextColorProperty, "ButtTextColor");

                    this.Opacity = 1.0;
                }
                else
                {
                    this.BackgroundColor = UnselectedColor;
                    this.SetDynamicResource(Xamarin.Forms.Button.TextColorProperty, "UnreadMessageColor");

                    this.Opacity = UnselectedOpacity;
                }
                mIsChecked = value;
                // The bindable property is written, but the getter below returns the private
                // field.
                this.SetValue(IsToggledProperty, value);
                if (Checked != null)
                {
                    Checked(this, mAnswer, mIsChecked);
                }
            }
            get { return mIsChecked; }
        }
    }
}
