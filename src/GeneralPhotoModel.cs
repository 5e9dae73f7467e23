/*
 * Holds a general photo answer as raw bytes. JSON sees the bytes as a Base64 string that is
 * converted on every get and set, with null passing through as null. AddPhoto stores the bytes,
 * gives them a fresh id and raises PhotoTaken.
 */
using System;
using DriverApp.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace DriverApp
{
    public class GeneralPhotoModel : BaseModel
    {
        public event SuccessEventHandler PhotoTaken;

        [JsonIgnore]
        public byte[] Photo { get; set; }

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

        /// <summary>
        /// The stream factory reads Photo when the image loads, not when this getter runs, so Photo
        /// must hold bytes by then.
        /// </summary>
        [JsonIgnore]
        public ImageSource AppPhoto
        {
            get
            {
                return ImageSource.FromStream(() => new System.IO.MemoryStream(Photo));
            }
        }

        public void AddPhoto(byte[] Photo)
        {
            this.Photo = Photo;
            PhotoGuid = Guid.NewGuid().ToString();
            if (PhotoTaken != null)
            {
                PhotoTaken(Photo == null);
            }
        }
        public string PhotoGuid { get; set; }
        public bool IsPhotoAnswer { get; set; }
    }
}
