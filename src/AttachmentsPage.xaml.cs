/*
 * Modal page that shows the active checklist's general photos in a list when it is built, and
 * closes when cancel is tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachmentsPage : ContentPage
    {
        public AttachmentsPage()
        {
            InitializeComponent();

            // Must run after InitializeComponent, which creates lvwPhotos.
            LoadPage();

        }

        #region Local Methods

        private void LoadPage()
        {
            // If reading the photos throws, the list is left without items.
            try
            {
                lvwPhotos.ItemsSource = App.Api.ActiveChecklist.GeneralPhotos;

            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Events
        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            // Removes the topmost modal page from the main page's stack.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        #endregion

    }
}
