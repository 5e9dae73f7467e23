/*
 * Draws a checkbox as two images stacked in one grid cell, one for each state, with one shown at a
 * time. Both images share one tap recognizer, which flips the state through IsToggled. The
 * IsToggled setter swaps which image is visible and raises Toggled.
 */
using System;
using Xamarin.Forms;
using DriverApp.Models;

namespace DriverApp
{
    public class CMCheckbox : Grid
    {
        public event FlagEventHandler Toggled;

        Image mChecked;
        Image mUnchecked;
        bool mIsChecked;

        public CMCheckbox()
        {
            TapGestureRecognizer LChecked = new TapGestureRecognizer();
            mChecked = new Image();
            // Each image's bytes come from a base64 string that the app supplies for the checked
            // or unchecked state, decoded into a memory stream by the source's stream factory.
            mChecked.Source = ImageSource.FromStream(() => { return new System.IO.MemoryStream(Convert.FromBase64String(App.CheckedBase64(true))); });
            mChecked.WidthRequest = 30;
            // mIsChecked is still false at this point, so the unchecked image starts visible and
            // the checked one hidden.
            mChecked.IsVisible = this.IsToggled;
            this.Children.Add(mChecked);

            mUnchecked = new Image();
            mUnchecked.Source = ImageSource.FromStream(() => { return new System.IO.MemoryStream(Convert.FromBase64String(App.CheckedBase64(false))); });
            mUnchecked.WidthRequest = 30;
            mUnchecked.IsVisible = !this.IsToggled;
            this.Children.Add(mUnchecked);

            LChecked.Tapped += LChecked_Tapped;

            mChecked.GestureRecognizers.Add(LChecked);
            mUnchecked.GestureRecognizers.Add(LChecked);
        }

        private void LUnchecked_Tapped(object sender, EventArgs e)
        {
            this.IsToggled = false;
        }

        private void LChecked_Tapped(object sender, EventArgs e)
        {
            this.IsToggled = !this.IsToggled;
        }

        /// <summary>
        /// The setter raises Toggled on every assignment, even when the value does not change.
        /// </summary>
        public bool IsToggled
        {
            get
            {
                return mIsChecked;
            }
            set
            {
                mIsChecked = value;
                mChecked.IsVisible = value;
                mUnchecked.IsVisible = !value;
                if (Toggled != null)
                {
                    Toggled(mIsChecked);
                }
            }
        }
    }
}
