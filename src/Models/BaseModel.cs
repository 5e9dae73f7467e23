/*
 * Base for models with an integer ID and a Name, adding a FriendlyName that falls back to Name and
 * is used by ToString.
 */
using System.Xml.Serialization;

namespace DriverApp.Models
{
    public class BaseModel
    {
        public int ID { get; set; }

        private string mFriendlyName = null;
        public virtual string Name { get; set; }
        public string FriendlyName
        {
            get
            {
                // An empty string counts as unset too, so setting FriendlyName to "" still shows
                // Name.
                if (string.IsNullOrEmpty(mFriendlyName))
                    return Name;
                return mFriendlyName;
            }
            set
            {
                mFriendlyName = value;
            }

        }
        public override string ToString()
        {
            return FriendlyName;
        }

    }
}
