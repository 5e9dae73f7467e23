/*
 * Describes one defect marked on a vehicle image: its location, a comment and an optional photo
 * with its id. The photo bytes are kept out of JSON and travel as PhotoBase64 instead. AddPhoto
 * stores new bytes and then raises PhotoTaken.
 */
using System;
using DriverApp.Models;
using Newtonsoft.Json;

namespace DriverApp
{
    public class DefectModel : BaseModel
    {
        public event SuccessEventHandler PhotoTaken;
        public DefectLocation Position { get; set; }
        public int VehicleImage { get; set; }

        /// <summary>
        /// True until a location is assigned; the image control uses this to tell whether an icon
        /// has been drawn for the defect.
        /// </summary>
        [JsonIgnore]
        public bool IsNew => Position == null;

        [JsonIgnore]
        public byte[] Photo {get;set;}

        public string PhotoBase64
        {
            get
            {
                if (Photo == null) return null;
                return Convert.ToBase64String(Photo);
            }
            set
            {
                if (value == null)
                {
                    Photo = null;
                }
                else
                {
                    Photo = Convert.FromBase64String(value);
                }
            }
        }

        public void AddPhoto(byte[] Photo)
        {
            try
            {
                this.Photo = Photo;
                if (PhotoTaken != null)
                {
                    PhotoTaken(Photo == null);
                }
            }
            catch (Exception ex)
            {

            }
        }
        public string PhotoGuid { get; set; }
        public string Comment { get; set; }
    }
}
