/*
 * Carries one integer account identifier in addition to whatever BaseModel supplies.
 */
namespace DriverApp.Models
{
    public class AppIdentityModel : BaseModel
    {
        public int AccountID { get; set; }
    }
}
