/*
 * Shows a switch bound to an answer: on is stored as 1 and off as 2, and the switch starts on only
 * when Response parses to 1.
 */
using Xamarin.Forms;

namespace DriverApp
{
    public class VCSwitchControl : VCQuestionControl
    {
        private Switch mSwitch;

        public VCSwitchControl(bool ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            mSwitch = new Switch();
            mSwitch.HorizontalOptions = LayoutOptions.End;
            mSwitch.IsToggled = Answer.Response != null && int.TryParse(Answer.Response.ToString(), out int lResponse) && lResponse == 1;
            mSwitch.Toggled += MSwitch_Toggled;
            mSwitch.IsEnabled = !ReadOnly;

            Children.Add(mSwitch);
            Grid.SetColumn(mSwitch, 1);
        }

        private void MSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Response is written only after a toggle, so an untouched answer keeps its original
            // value.
            mAnswer.Response = mSwitch.IsToggled ? 1 : 2;
        }
    }
}
