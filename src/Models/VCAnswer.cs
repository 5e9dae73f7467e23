/*
 * One answer to a checklist question, keyed by question ID, holding a free-form response, text, an
 * optional photo and defects. The photo is kept as bytes but serialized as PhotoBase64. AddPhoto
 * stores a photo, gives it a fresh GUID and raises PhotoTaken.
 */
using System;
using System.Collections.Generic;

namespace DriverApp.Models
{
    public class VCAnswer : BaseModel
    {
        public event SuccessEventHandler PhotoTaken;
        public int Question { get; set; }
        public object Response { get; set; }

        public string Text { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public byte[] Photo { get; set; }

        public string PhotoGuid { get; set; }

        public string PhotoBase64
        {
            get
            {
                if (Photo != null)
                    return Convert.ToBase64String(Photo);
                return null;
            }
            set
            {
                if (value == null)
                {
                    Photo = null;
                    return;
                }
                Photo = Convert.FromBase64String(value);
            }
        }

        /// <summary>
        /// Also true when Name is set, so an answer with a Name counts as having a photo even
        /// without bytes.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool IsPhotoValid => ((Photo != null)||(!string.IsNullOrEmpty(Name)));

        public void AddPhoto(byte[] Photo)
        {
            this.Photo = Photo;
            PhotoGuid = Guid.NewGuid().ToString();
            // The argument passed is Photo == null, so it is true exactly when no photo was
            // stored; a null photo still gets a new GUID.
            if (PhotoTaken != null)
                PhotoTaken(Photo == null);
        }

        public List<DefectModel> Defects { get; set; }
    }
}
