/*
 * A message thread between a driver and an admin. Its latest message time and unread flag drive
 * how it is shown: bold weight, a colour from the app resources and a formatted timestamp.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace DriverApp.Models
{
    public class ThreadModel : BaseModel
    {
        public int DriverID { get; set; }
        public int AdminID { get; set; }

        public string DriverName { get; set; }
        public string AdminName { get; set; }
        public bool HasUnreadMessages { get; set; }
        public DateTime LastMessage { get; set; }

        /// <summary>
        /// Gives day, month, two-digit year and 24-hour time; the "/" is replaced by the current
        /// culture's date separator, so some locales show dots or dashes.
        /// </summary>
        public string LastMessageStr => LastMessage.ToString("dd/MM/yy HH:mm");

        [JsonIgnore]
        public FontAttributes FontWeight => (HasUnreadMessages) ? FontAttributes.Bold : FontAttributes.None;

        [JsonIgnore]
        public Color FontColor
        {
            get
            {
                // Falls back to white when the app, the resource or the Color cast fails, because
                // the exception is caught.
                Color color = Color.White;
                try
                {
                    if (HasUnreadMessages)
                        color = (Color)App.Current.Resources["UnreadMessageColor"];
                    else
                        color = (Color)App.Current.Resources["ReadMessageColor"];

                }
                catch(Exception Ex)
                {

                }
                return color;
            }
        }
    }
}
