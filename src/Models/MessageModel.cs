/*
 * A message between a driver and an admin. Its read state drives how it is shown: unread messages
 * are bold and use a different colour from read ones.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DriverApp.Models
{
    public enum DirectionEnum { FromDriver, ToDriver }

    public class MessageModel : BaseModel
    {
        public int Driver { get; set; }
        public int Admin { get; set; }
        /// <summary>
        /// Stored as an int; by the order of DirectionEnum, 0 means FromDriver and 1 means
        /// ToDriver.
        /// </summary>
        public int Direction { get; set; }
        public DateTime SentAt { get; set; }
        public string Message { get; set; }

        public int Thread { get; set; }

        public bool IsRead { get; set; }

        [JsonIgnore]
        public FontAttributes FontWeight => (IsRead) ? FontAttributes.None : FontAttributes.Bold;

        [JsonIgnore]
        public string FontColor => (IsRead) ? "#BFBFBF" : "#FFFFFF";
    }



}
