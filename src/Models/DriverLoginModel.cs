/*
 * Extends the driver record with a login ID, a token, an account ID and a list of named
 * recipients.
 */
using System.Collections.Generic;

namespace DriverApp.Models
{
    public class DriverLoginModel : DriverModel
    {
        public int LoginID{get;set;}
        public string LoginToken { get; set; }
        public int AccountID { get; set; }

        public List<BaseModel> Recipients { get; set; }

    }
}
