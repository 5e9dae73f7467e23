// Part of the driver API stand-in: its state, kept as JSON. It starts from seed.json and is saved after
// each change to the file the setting DRIVERAPI_DATA names, which is read back at the next start.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DriverApi
{
    public class State
    {
        public Account Account { get; set; }
        public List<Driver> Drivers { get; set; } = new();
        public List<Admin> Admins { get; set; } = new();
        public List<Vehicle> Vehicles { get; set; } = new();
        public List<Template> Templates { get; set; } = new();
        public List<MessageThread> Threads { get; set; } = new();
        public List<Session> Sessions { get; set; } = new();
        public List<JsonObject> Checklists { get; set; } = new();
        public List<Photo> Photos { get; set; } = new();
        public int LastID { get; set; } = 1000;

        public static readonly JsonSerializerOptions Json = new() { PropertyNameCaseInsensitive = true, WriteIndented = true };

        public static State Load(string DataFile)
        {
            string lFile = !string.IsNullOrEmpty(DataFile) && File.Exists(DataFile) ? DataFile : Path.Combine(AppContext.BaseDirectory, "seed.json");
            return JsonSerializer.Deserialize<State>(File.ReadAllText(lFile), Json);
        }

        public void Save(string DataFile)
        {
            if (!string.IsNullOrEmpty(DataFile))
            {
                File.WriteAllText(DataFile + ".new", JsonSerializer.Serialize(this, Json));
                File.Move(DataFile + ".new", DataFile, true);
            }
        }

        public int NewID() => ++LastID;
    }

    public class Account
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public string LogoDateTime { get; set; }
        public string LogoBase64 { get; set; }
    }

    public class Driver
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Phone { get; set; }
        public int AccountID { get; set; }
        public List<int> Recipients { get; set; } = new();
        public string LogoBase64 { get; set; }
        public int ActiveVehicle { get; set; }
        public string SerialNo { get; set; }
        public string PushToken { get; set; }
    }

    public class Admin
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public class Vehicle
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int VehicleType { get; set; }
        public int TrailerType { get; set; }
        public int ChecklistTemplate { get; set; }
    }

    public class Template
    {
        public int TemplateID { get; set; }
        public int ChecklistType { get; set; }
        public JsonObject Body { get; set; }
    }

    public class MessageThread
    {
        public int ID { get; set; }
        public int DriverID { get; set; }
        public int AdminID { get; set; }
        public List<ThreadMessage> Messages { get; set; } = new();
    }

    public class ThreadMessage
    {
        public int ID { get; set; }
        /// <summary>0 from the driver, 1 to the driver (the app's DirectionEnum).</summary>
        public int Direction { get; set; }
        public DateTime SentAt { get; set; }
        public string Message { get; set; }
        public bool IsRead { get; set; }
    }

    public class Session
    {
        public int LoginID { get; set; }
        public string LoginToken { get; set; }
        public int DriverID { get; set; }
    }

    public class Photo
    {
        public int ID { get; set; }
        public string PhotoGuid { get; set; }
        public string PhotoBase64 { get; set; }
        public bool IsPhotoAnswer { get; set; }
    }
}
