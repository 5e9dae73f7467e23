/*
 * Requires a photo for a checklist answer: the answer is made the active checklist's photo answer,
 * the photo button opens the platform camera, and either the answer's PhotoTaken event or Cancel
 * closes the page through Dismissed.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoRequiredPage : ContentPage
    {
        public event DefectPageHandler Dismissed;
        Models.VCAnswer mAnswer;
        
        public PhotoRequiredPage()
        {
            InitializeComponent();
        }


        public PhotoRequiredPage(Models.VCQuestion Q,Models.VCAnswer A)
        {
            InitializeComponent();
            mAnswer = A;
            App.Api.ActiveChecklist.PhotoAnswer = A;
            // Photo is reset to null before any capture is started from this page.
            App.Api.ActiveChecklist.PhotoAnswer.Photo = null;
            LoadPage(Q);
        }

        private void LoadPage(Models.VCQuestion Q)
        {
            lblPhoto.Text = $"Based on your response to question '{Q.Name}', a photo of the subject is now required.";
            mAnswer.PhotoTaken += new SuccessEventHandler(MAnswer_PhotoTaken);
        }

        async void MAnswer_PhotoTaken(bool Cancelled=false)
        {
            // A cancelled capture re-enables the buttons disabled in Photo_Clicked, so the driver
            // can try again.
            if (Cancelled)
            {
                this.btnCancel.IsEnabled = true;
                this.btnPhoto.IsEnabled = true;
            }
            else
            {
                Dismissed?.Invoke("",false);
            }
        }

        private void Cancel_Clicked(object sender, EventArgs e)
        {
            // True marks a cancel, while the PhotoTaken path passes false after a photo is taken.
            Dismissed?.Invoke("", true);
        }

        private void Photo_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Both buttons stay disabled until PhotoTaken reports back, so a second capture or
                // a cancel cannot start in the meantime.
                this.btnCancel.IsEnabled = false;
                this.btnPhoto.IsEnabled = false;
                DependencyService.Get<ICameraAccess>().TakePhoto();
            }
            catch (Exception)
            {

            }
        }
    }
}
