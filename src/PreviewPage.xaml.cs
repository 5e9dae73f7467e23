/*
 * Shows a camera preview where tapping the image starts a capture via PreviewPanel, with the busy
 * indicator on and Cancel disabled; Cancel closes the modal page.
 */
using DriverApp.Models;
using PCLStorage;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewPage : ContentPage
    {
        public event PhotoTakenHandler PhotoTaken;

        public PreviewPage()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which creates imgPhoto.
            LoadPage();
        }

        private void LoadPage()
        {
            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += Photo_Tapped;
            imgPhoto.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void Photo_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The running indicator serves as a busy flag, so repeated taps during a capture
                // don't call TakePhoto again.
                if (!actLoading.IsRunning)
                {
                    btnCancel.IsEnabled = false;
                    actLoading.IsRunning = true;
                    PreviewPanel.TakePhoto();
                }
            }
            catch (Exception)
            {
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await App.Current.MainPage.Navigation.PopModalAsync(true);
        }
    }
}
