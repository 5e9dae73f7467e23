/*
 * VCSwitchList is a question control that lists labelled switches in its answer column. Each
 * switch carries an integer value, and every toggle updates the answer's response. In mutually
 * exclusive mode the response is the value of the single switch that is on. Otherwise each value
 * acts as a bit flag combined into the response. VCSwitch pairs a Switch with its title and
 * forwards changes together with its value.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCSwitchList : VCQuestionControl
    {
        public List<VCSwitch> mOptions = new List<VCSwitch>();
        StackLayout mLayout = new StackLayout();

        public VCSwitchList(bool ReadOnly, DriverApp.Models.VCAnswer Answer, bool Horizontal = false) : base(ReadOnly, Answer)
        {
            mLayout.Orientation = Horizontal ? StackOrientation.Horizontal : StackOrientation.Vertical;
            mLayout.HorizontalOptions = LayoutOptions.Center;
            mLayout.VerticalOptions = LayoutOptions.Center;
            this.RowSpacing = 0;

            this.Children.Add(mLayout);
            Grid.SetColumn(mLayout, 1);
        }

        private void LSwitch_Toggled(VCSwitch Sender, int Value, bool IsToggled)
        {
            // A null response is treated as 0, so the update below starts with no flags set.
            if (mAnswer.Response == null)
            {
                mAnswer.Response = 0;
            }
            int Response;
            // The response is parsed from its text form. If it does not parse, Response is left at
            // 0.
            int.TryParse(mAnswer.Response.ToString(), out Response);

            if (MutuallyExclusive)
            {
                // Turning another switch off re-enters this handler with IsToggled false, which
                // writes 0 to the answer. The assignment after the loop then restores this
                // switch's value, so that assignment must stay last.
                Response = IsToggled ? Value : 0;
                if (IsToggled)
                {
                    foreach (VCSwitch lSwitch in mOptions)
                    {
                        if (lSwitch != Sender) { lSwitch.IsToggled = false; }
                    }
                }
            }
            else
            {
                // Each value is a bit flag here. For example, response 5 with value 2 switched on
                // gives 5 | 2 = 7, and switching 4 off then gives 7 & ~4 = 3.
                Response = IsToggled ? (Response | Value) : (Response & ~Value);
            }
            mAnswer.Response = Response;
        }

        #region Properties
        public bool MutuallyExclusive { get; set; }
        #endregion

        public void Add(string Title, int Value)
        {
            VCSwitch lSwitch = new VCSwitch(Title, Value);
            lSwitch.Toggled += LSwitch_Toggled;
            lSwitch.VerticalOptions = LayoutOptions.Center;
            mOptions.Add(lSwitch);
            mLayout.Children.Add(lSwitch);
        }

        /// <summary>
        /// Each switch that was on reports the change through its Toggled event, so its value is
        /// also removed from the answer.
        /// </summary>
        public void ClearValues()
        {
            foreach (VCSwitch option in mOptions)
            {
                option.IsToggled = false;
            }
        }
    }

    /// <summary>
    /// Horizontal pair of a switch and its title label. It forwards the switch's changes as
    /// Toggled, passing its fixed value and the new state.
    /// </summary>
    public class VCSwitch : StackLayout
    {
        private int mValue;

        public event SwitchToggledHandler Toggled;

        public VCSwitch(string Title, int Value)
        {
            mValue = Value;
            this.Orientation = StackOrientation.Horizontal;

            mSwitchLabel.Text = Title;
            mSwitch.Toggled += MSwitch_Toggled;

            this.Children.Add(mSwitch);
            this.Children.Add(mSwitchLabel);
        }

        #region Properties
        public bool IsToggled
        {
            get
            {
                return mSwitch.IsToggled;
            }
            set
            {
                mSwitch.IsToggled = value;
            }
        }
        #endregion
        
        /// <summary>
        /// These field initializers run before the constructor body, so the switch and label
        /// already exist when the constructor uses them.
        /// </summary>
        Switch mSwitch = new Switch();
        Label mSwitchLabel = new Label();

        private void MSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (Toggled != null)
            {
                Toggled(this, mValue, e.Value);
            }
        }
    }
}
