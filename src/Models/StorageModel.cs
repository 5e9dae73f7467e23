/*
 * Saves app data as JSON files in a DriverStorage folder under PCLStorage local storage: the main
 * cache, a driver logo, an account logo and a message queue for each driver. Each save serializes
 * with Json.NET and writes the text to its file; each load opens the same file, creating an empty
 * one if it is missing, and deserializes it. Exceptions are caught, so callers get a fallback
 * value instead. ClearStorage deletes the whole folder, including every file the other methods
 * write.
 */
using Newtonsoft.Json;
using PCLStorage;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace DriverApp.Models
{
    public class StorageModel
    {
        /// <summary>
        /// These hold the last value saved or loaded for each file; when a read throws,
        /// LoadFromStorage returns mCache as it was.
        /// </summary>
        private CacheModel mCache;
        DriverLogoModel mLogoCache;
        DriverLogoModel mAccountLogoCache;

        /// <summary>
        /// A null Filename means DriverStorage.json, the same default that LoadFromStorage uses, so
        /// a custom name must be passed to both.
        /// </summary>
        public async Task SaveToStorage (CacheModel Cache, string Filename = null)
        {
            try
            {
                // The cache is stored here before the write, so a later failed load still returns
                // it even if this write fails.
                mCache = Cache;
                var lStorage = JsonConvert.SerializeObject(mCache);
                // OpenIfExists reuses an existing folder instead of failing, so every method can
                // run this call first.
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file;
                if (Filename == null)
                    file = await folder.CreateFileAsync("DriverStorage.json", CreationCollisionOption.OpenIfExists);
                else
                    file = await folder.CreateFileAsync(Filename, CreationCollisionOption.OpenIfExists);

                await file.WriteAllTextAsync(lStorage);
                return;
            }
            catch (Exception Ex)
            {
            }
            return;
        }

        /// <summary>
        /// Never returns null. An empty or newly created file deserializes to null and gives a new
        /// CacheModel; an exception such as malformed JSON leaves the cache held from an earlier
        /// call, if there is one, as the result.
        /// </summary>
        public async Task<CacheModel> LoadFromStorage(string Filename = null)
        {
            try
            {
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file;
                // The file is created when missing, so a first run leaves an empty file behind.
                if (Filename == null)
                    file = await folder.CreateFileAsync("DriverStorage.json", CreationCollisionOption.OpenIfExists);
                else
                    file = await folder.CreateFileAsync(Filename, CreationCollisionOption.OpenIfExists);

                var lToken = await file.ReadAllTextAsync();
                mCache = JsonConvert.DeserializeObject<CacheModel>(lToken);

            }
            catch (Exception Ex)
            {
            }
            if (mCache == null)
                mCache = new CacheModel();
            return mCache;
        }

        /// <summary>
        /// Deletes the whole DriverStorage folder, including the logo and queue files, and returns
        /// true only when the delete finishes. Only mCache is reset; the logo fields stay, but each
        /// logo load sets them again anyway.
        /// </summary>
        public async Task<bool> ClearStorage()
        {
            var lResult = false;
            try
            {
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                if (folder != null)
                    await folder.DeleteAsync();

                lResult = true;
                mCache = null;
            }
            catch (Exception Ex)
            {
            }
            return lResult;
        }

        /// <summary>
        /// There is a single DriverLogo.json, so saving one driver's logo replaces any other's; the
        /// load method guards against this by checking the ID.
        /// </summary>
        public async Task SaveLogoToStorage(DriverLogoModel Cache)
        {
            try
            {
                mLogoCache = Cache;
                var lStorage = JsonConvert.SerializeObject(mLogoCache);
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync("DriverLogo.json", CreationCollisionOption.OpenIfExists);

                await file.WriteAllTextAsync(lStorage);
                return;
            }
            catch (Exception Ex)
            {
            }
            return;
        }

        /// <summary>
        /// Returns the stored logo only if its ID equals Driver. A logo saved with ID 12 and read
        /// with Driver 7 gives null, as do an empty file and a read error.
        /// </summary>
        public async Task<DriverLogoModel> LoadLogoFromStorage(int Driver)
        {
            try
            {
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync("DriverLogo.json", CreationCollisionOption.OpenIfExists);

                var lToken = await file.ReadAllTextAsync();
                var lLogo = JsonConvert.DeserializeObject<DriverLogoModel>(lToken);
                if ((lLogo != null) && (lLogo.ID == Driver))
                    mLogoCache = lLogo;
                else
                    mLogoCache = null;

            }
            catch (Exception Ex)
            {
                mLogoCache = null;
            }
            return mLogoCache;
        }

        /// <summary>
        /// Same as SaveLogoToStorage but writes AccountLogo.json, so the two logos are kept apart.
        /// </summary>
        public async Task SaveAccountLogoToStorage(DriverLogoModel Cache)
        {
            try
            {
                mAccountLogoCache = Cache;
                var lStorage = JsonConvert.SerializeObject(mAccountLogoCache);
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync("AccountLogo.json", CreationCollisionOption.OpenIfExists);

                await file.WriteAllTextAsync(lStorage);
                return;
            }
            catch (Exception Ex)
            {
            }
            return;
        }

        /// <summary>
        /// Compares the stored ID with the Driver argument just as LoadLogoFromStorage does, and
        /// returns null on a mismatch, an empty file or an error.
        /// </summary>
        public async Task<DriverLogoModel> LoadAccountLogoFromStorage(int Driver)
        {
            try
            {
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync("AccountLogo.json", CreationCollisionOption.OpenIfExists);

                var lToken = await file.ReadAllTextAsync();
                var lLogo = JsonConvert.DeserializeObject<DriverLogoModel>(lToken);
                if ((lLogo != null) && (lLogo.ID == Driver))
                    mAccountLogoCache = lLogo;
                else
                    mAccountLogoCache = null;

            }
            catch (Exception Ex)
            {
                mAccountLogoCache = null;
            }
            return mAccountLogoCache;
        }


        /// <summary>
        /// Queues are saved per driver; driver 42 writes DriverQ42.json. Unlike the other save
        /// methods, the collection is not kept in a field.
        /// </summary>
        public async Task SaveMessageQToStorage(int Driver, ObservableCollection<MessageQueue> MessageQ)
        {
            try
            {
                var lStorage = JsonConvert.SerializeObject(MessageQ);
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync($"DriverQ{Driver.ToString()}.json", CreationCollisionOption.OpenIfExists);

                await file.WriteAllTextAsync(lStorage);
                return;
            }
            catch (Exception Ex)
            {
            }
            return;
        }

        /// <summary>
        /// Never returns null: a new or empty file, or a read or parse error, gives an empty
        /// collection.
        /// </summary>
        public async Task<ObservableCollection<MessageQueue>> LoadMessageQFromStorage(int Driver)
        {
            ObservableCollection<MessageQueue> lResult = null;
            try
            {
                IFolder folder = await FileSystem.Current.LocalStorage.CreateFolderAsync("DriverStorage", CreationCollisionOption.OpenIfExists);
                IFile file = await folder.CreateFileAsync($"DriverQ{Driver.ToString()}.json", CreationCollisionOption.OpenIfExists);

                var lData = await file.ReadAllTextAsync();
                lResult = JsonConvert.DeserializeObject<ObservableCollection<MessageQueue>>(lData);

            }
            catch (Exception Ex)
            {
            }
            if (lResult == null)
                lResult = new ObservableCollection<MessageQueue>();
            return lResult;
        }
       

    }

    /// <summary>
    /// The top-level object stored in the main cache file by SaveToStorage and LoadFromStorage.
    /// </summary>
    public class CacheModel
    {
        public CacheModel()
        {
        }

        public DriverModel Login { get; set; }
        public Models.VehicleModel Vehicle { get; set; }

        public string ApiUrl { get; set; }
        public string UID { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until it is assigned or loaded.
        /// </summary>
        public System.Collections.Generic.List<LoginDetails> Logins { get; set; }
    }

    /// <summary>
    /// A saved username and password pair; ToString shows only the username.
    /// </summary>
    public class LoginDetails
    {
        public LoginDetails () { }
        public LoginDetails( string User, string Pwd)
        {
            Username = User;
            Password = Pwd;
        }


        public string Username { get; set; }
        public string Password { get; set; }
        public bool RequestLogo { get; set; }

        public override string ToString()
        {
            return Username;
        }
    }


    /// <summary>
    /// Logo bytes are left out of JSON and carried as LogoBase64; ID is the value the load methods
    /// compare with the requested driver.
    /// </summary>
    public class DriverLogoModel
    {
        public int ID { get; set; }
        public string Theme { get; set; }
        public string LogoDateTime { get; set; }
        [JsonIgnore]        
        public byte[] Logo { get; set; } = null;

        public string LogoBase64
        {
            get
            {
                if (Logo != null)
                    return Convert.ToBase64String(Logo);
                return null;
            }
            set
            {
                // A bad base64 string throws during deserialization, and the load methods catch
                // that and return null.
                if (value == null)
                {
                    Logo = null;
                    return;
                }
                Logo = Convert.FromBase64String(value);
            }
        }
    }

}
