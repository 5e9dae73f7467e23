/*
 * A modal page collects a defect description; Back and Next each raise the Dismissed event with
 * the entered text and a flag, then pop the modal page. Next requires non-empty text and shows an
 * error toast instead of closing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefectPage : ContentPage
    {
        DefectModel mDefect;
        /// <summary>
        /// Subscribers get the entry text and true when Back was pressed, false when Next was
        /// pressed.
        /// </summary>
        public event DefectPageHandler Dismissed;
        public DefectPage()
        {
            InitializeComponent();
        }

        public DefectPage(DefectModel Defect)
        {
            InitializeComponent();
            mDefect = Defect;
        }

        private void Back_Clicked(object sender, EventArgs e)
        {
            // Back skips validation, so the text passed may be null or empty.
            if (Dismissed != null)
            {
                Dismissed(txtDefect.Text,true);
            }

            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void Next_Clicked(object sender, EventArgs e)
        {
            // Stopping here means a false flag is only ever sent with a non-empty description.
            if(String.IsNullOrEmpty(txtDefect.Text))
            {
                ErrorHandler("Please describe the defect");
                return;
            }
            if (Dismissed != null)
            {
                Dismissed(txtDefect.Text, false);
            }

            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void ErrorHandler(string Message)
        {
            // The toast comes from the platform's IToastMessage implementation registered with
            // DependencyService.
            DependencyService.Get<IToastMessage>().LongMessage("Error Occcured", Message);
        }

        private void TxtDefect_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
