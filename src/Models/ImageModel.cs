/*
 * A described image. JSON skips its raw bytes and carries them as base64 through ImageBase64
 * instead.
 */
using System;

namespace DriverApp.Models
{
    public class ImageModel
    {
        public string Description { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public byte[] Content { get; set; } = null;

        public string ImageBase64
        {
            get
            {
                if (Content != null)
                    return Convert.ToBase64String(Content);
                return null;
            }
            set
            {
                // Null clears Content; any other string must be valid base64, or
                // Convert.FromBase64String throws.
                if (value == null)
                {
                    Content = null;
                    return;
                }
                Content = Convert.FromBase64String(value);
            }
        }
    }
}
