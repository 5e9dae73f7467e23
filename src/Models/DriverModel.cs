/*
 * Driver account details; the constructor sets Password to an empty string rather than null.
 */
namespace DriverApp.Models
{
    public class DriverModel
    {
        public DriverModel()
        {
            Password = "";
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
    }

}
