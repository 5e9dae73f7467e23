/*
 * A bindable menu entry: each set of Title or IsVisible raises PropertyChanged named after that
 * property, even when the value is unchanged, while Id, Image and FAImage raise nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DriverApp
{
    public class LandingPageMenuItem : INotifyPropertyChanged
    {
        string mTitle;
        /// <summary>
        /// Entries start visible until IsVisible is set to false.
        /// </summary>
        bool mIsVisible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public string Image { get; set; }
        public string FAImage { get; set; }

        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; OnPropertyChanged(); }
        }

        public bool IsVisible
        {
            get { return mIsVisible; }
            set { mIsVisible = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, such as "Title" or "IsVisible".
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string PropertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
