/*
 * Client-side access to a driver back-end REST API: sign-in and sign-out, vehicle activation,
 * checklists and their photos, messages, logos and theme switching. Each call builds a fresh
 * HttpClient through PrepareRequest, which adds the session headers from mLogin, so a successful
 * Login comes before any authenticated call. A failed checklist, photo or message submission is
 * stored as JSON in the persisted queue mMsgQ, which Login loads per login ID. FlushQueue later
 * replays the queue one head item per call through the private string overloads. Problems are
 * reported through ErrorHandler and the OnMessage event, and the push IDs gathered in the
 * constructor go out with ActivateVehicle.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Com.OneSignal;
using Com.OneSignal.Abstractions;
using DriverApp.Themes;
using Xamarin.Forms;

namespace DriverApp.Models
{
    public class AppModel
    {
        /// <summary>
        /// Applied as the timeout of every HttpClient that PrepareRequest creates, so each request
        /// may take up to 120 seconds before it fails.
        /// </summary>
        private TimeSpan mTimeout = TimeSpan.FromSeconds(120);
        /// <summary>
        /// Queue of requests that failed and wait to be retried. Login is the only place that
        /// assigns it, loading it from storage by login ID, so queue operations expect a successful
        /// Login first. SendFailure adds to the tail, FlushQueue removes from the head, and both
        /// save it back to storage after every change.
        /// </summary>
        private ObservableCollection<MessageQueue> mMsgQ;
        /// <summary>
        /// Set to false by the two private submit helpers when a request throws
        /// HttpRequestException; the property just stores and returns it.
        /// </summary>
        private bool mConnectionState;
        /// <summary>
        /// Current session. PrepareRequest copies its LoginID and LoginToken into request headers
        /// whenever it is non-null. Login clears it at the start, and a true reply from Logout or
        /// ResetPassword also clears it.
        /// </summary>
        private DriverLoginModel mLogin;
        /// <summary>
        /// Left null until ApiUrl is read or set; the ApiUrl getter then fills it with
        /// App.DefaultApi.
        /// </summary>
        private Uri mApiUrl;
        /// <summary>
        /// Cached lists that GetThreads, GetInbox and GetSentItems replace only when a fetch
        /// returns a non-null list, so a failed refresh keeps the previous contents.
        /// </summary>
        private List<ThreadModel> mThreads;
        private List<MessageModel> mInbox;
        private List<MessageModel> mSentItems;
        /// <summary>
        /// Re-entrancy flag for FlushQueue: true while a flush is in progress, also exposed as
        /// IsSending.
        /// </summary>
        private bool mPauseQ;
        private ILocation mLocation;
        /// <summary>
        /// Composite push identifier built by IdsAvailable and sent as the PushToken in
        /// ActivateVehicle; stays empty until the OneSignal callback has fired.
        /// </summary>
        private string mOneSignalID = "";

        /// <summary>
        /// Photos taken from the checklist most recently passed to the public SubmitChecklist; each
        /// submission overwrites the list before uploading its entries.
        /// </summary>
        public List<GeneralPhotoModel> PhotoUploads;

        /// <summary>
        /// Raised by ErrorHandler with MessageLevel.Error for any error that is not marked silent.
        /// </summary>
        public event MessageHandler OnMessage;
        /// <summary>
        /// Raised with null event arguments after the server returns a positive ID for a sent
        /// message, including messages resent from the queue.
        /// </summary>
        public event EventHandler OnMessageSent;

        /// <summary>
        /// Storage is created before the push setup so it exists even if OneSignal initialisation
        /// throws. Any exception from that setup is swallowed, so the model still builds without
        /// push support and mOneSignalID stays empty.
        /// </summary>
        public AppModel()
        {
            Storage = new StorageModel();

            try
            {
                OneSignal.Current.StartInit(App.OneSignalAppID).EndInit();
                // Registers IdsAvailable as the callback that receives the OneSignal user ID and
                // push token once they are known.
                OneSignal.Current.IdsAvailable(IdsAvailable);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Read-only outside the class; Login sets it, and Login, Logout and ResetPassword clear
        /// it.
        /// </summary>
        public DriverLoginModel ActiveLogin { get { return mLogin; } }

        /// <summary>
        /// Set by ActivateVehicle. The checklist methods read it through App.Api.ActiveVehicle when
        /// they are given a vehicle ID of 0.
        /// </summary>
        public VehicleModel ActiveVehicle { get; set; }

        public DriverLogoModel DriverLogo { get; set; }

        public DriverLogoModel AccountLogo { get; set; }

        public ChecklistModel ActiveChecklist { get; set; }

        public List<ThreadModel> MessageThreads { get { return mThreads; } }

        public List<MessageModel> Inbox { get { return mInbox; } }

        public List<MessageModel> SentItems { get { return mSentItems; } }

        public StorageModel Storage { get; set; }

        public bool ConnectionState
        {
            get
            {
                return mConnectionState;
            }
            set
            {
                mConnectionState = value;
            }
        }

        /// <summary>
        /// First read without a value falls back to App.DefaultApi. Setting it to null makes the
        /// next read restore that default.
        /// </summary>
        public Uri ApiUrl
        {
            get
            {
                if (mApiUrl == null)
                {
                    mApiUrl = new Uri(App.DefaultApi);
                }
                return mApiUrl;
            }
            set
            {
                mApiUrl = value;
            }
        }

        public string PlayerUserID { get; set; }

        public string PlayerToken { get; set; }

        /// <summary>
        /// Joins the three IDs with "|" separators and turns nulls into empty strings so the
        /// separators stay in place. For example, user "u", a null token and app ID "a" give
        /// "u||a".
        /// </summary>
        private void IdsAvailable(string userID, string pushToken)
        {
            PlayerUserID = userID;
            PlayerToken = pushToken;
            mOneSignalID = (PlayerUserID ?? "") + "|" + (PlayerToken ?? "") + "|" + (App.OneSignalAppID ?? "");
        }

        /// <summary>
        /// Shows a user-facing message. It uses the platform IToastMessage service when one is
        /// registered and an alert dialog on the main page otherwise. The alert's task is not
        /// awaited, so the method returns at once. A failure to display is passed to ErrorHandler.
        /// </summary>
        public void MessageHandler(String Message)
        {
            try
            {
                IToastMessage lToaster = DependencyService.Get<IToastMessage>();
                if (lToaster == null)
                {
                    Application.Current.MainPage.DisplayAlert("", Message, "OK");
                }
                else
                {
                    lToaster.LongMessage("", Message, null, true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex.Message + " occurred while displaying message");
            }
        }

        /// <summary>
        /// Posts the credentials as JSON to "Login". A successful response that deserializes to a
        /// login object yields Success. A non-success status or a null object leaves Invalid, and
        /// any exception gives Network. After success, the password is kept on the session, the
        /// login and any remembered credentials are written to the storage cache, and that user's
        /// pending upload queue is loaded.
        /// </summary>
        public async Task<LoginResult> Login(string Username, string Password, bool RememberMe)
        {
            LoginResult lResult = LoginResult.Invalid;
            // The client is built before mLogin is cleared, so any headers it carries come from
            // the session that existed when Login was called.
            HttpClient lClient = PrepareRequest();

            try
            {
                // Clearing the session first means that a failed attempt leaves no active login
                // behind.
                mLogin = null;
                HttpResponseMessage lResponse = await lClient.PostAsync("Login", new StringContent(
                    JsonConvert.SerializeObject(new LoginDetails() { Username = Username, Password = Password })));
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    string lContent = await lResponse.Content.ReadAsStringAsync();
                    mLogin = JsonConvert.DeserializeObject<DriverLoginModel>(lContent);
                    if (mLogin != null)
                    {
                        lResult = LoginResult.Success;
                        // The password is copied onto the session object because the deserialized
                        // reply is only used for identity and tokens here.
                        mLogin.Password = Password;
                        CacheModel lCache = await Storage.LoadFromStorage();
                        // An older cache may have no Logins list, so one is created before the
                        // upsert below.
                        if (lCache.Logins == null)
                        {
                            lCache.Logins = new List<LoginDetails>();
                        }
                        lCache.Login = mLogin;
                        if (RememberMe)
                        {
                            // Looks for a remembered entry by exact, case-sensitive username. The
                            // entry is updated if found and added otherwise, so each username
                            // appears in the list at most once.
                            LoginDetails lLogin = lCache.Logins.Find(x => x.Username == Username);
                            if (lLogin == null)
                            {
                                lCache.Logins.Add(new LoginDetails(Username, Password));
                            }
                            else
                            {
                                lLogin.Username = Username;
                                lLogin.Password = Password;
                            }
                        }
                        else if (lCache.Login != null)
                        {
                            // Without RememberMe, the credentials on the cached login are blanked
                            // before the cache is saved.
                            lCache.Login.Username = "";
                            lCache.Login.Password = "";
                        }
                        await Storage.SaveToStorage(lCache);
                        // The queue is loaded per login ID, so pending uploads stay tied to the
                        // user who created them.
                        mMsgQ = await Storage.LoadMessageQFromStorage(mLogin.ID);
                    }
                }
            }
            catch (HttpRequestException)
            {
                // Both catch blocks return Network. Only a transport failure also shows a message
                // to the user.
                lResult = LoginResult.Network;
                ErrorHandler("Failed to communicate with the server. Make sure you have an internet connection and try again");
            }
            catch (Exception)
            {
                lResult = LoginResult.Network;
            }
            return lResult;
        }

        /// <summary>
        /// Sign-out first drains the pending upload queue, one item per FlushQueue call. If any
        /// call returns false, the method stops with Network and keeps the session. Once the queue
        /// is empty it posts to "Logout", and only a reply body of JSON true clears mLogin and
        /// returns Success.
        /// </summary>
        public async Task<LoginResult> Logout()
        {
            LoginResult lResult = LoginResult.Invalid;
            HttpClient lClient = PrepareRequest();

            try
            {
                // The loop depends on mMsgQ having been loaded by Login.
                while (mMsgQ.Count > 0)
                {
                    if (await FlushQueue())
                    {
                        // Raised through ErrorHandler, so after every item that is sent
                        // successfully the user sees this progress note as an error-level message.
                        ErrorHandler("Please wait while your pending upload queue is flushed");
                    }
                    else
                    {
                        ErrorHandler("Unable to reach the server. You need an internet connection to sign out.");
                        return LoginResult.Network;
                    }
                }


                HttpResponseMessage lResponse = await lClient.PostAsync("Logout", new StringContent(""));
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    // A reply of false or an unsuccessful status leaves Invalid and keeps the
                    // session in place.
                    if (JsonConvert.DeserializeObject<bool>(await lResponse.Content.ReadAsStringAsync()) == true)
                    {
                        mLogin = null;
                        lResult = LoginResult.Success;
                    }
                }
            }
            catch (HttpRequestException)
            {
                lResult = LoginResult.Network;
                ErrorHandler("Unable to reach the server. You need an internet connection to sign out.");
            }
            catch (Exception)
            {
                ErrorHandler("Unable to reach the server. You need an internet connection to sign out.");
                lResult = LoginResult.Network;
            }
            return lResult;
        }

        /// <summary>
        /// Sends the email address in the Username field of LoginDetails. When the server replies
        /// JSON true, the method also clears the current session and returns Success. Any exception
        /// returns Network, and only a transport failure shows a message.
        /// </summary>
        public async Task<LoginResult> ResetPassword(string Email)
        {
            LoginResult lResult = LoginResult.Invalid;
            HttpClient lClient = PrepareRequest();

            try
            {
                HttpResponseMessage lResponse = await lClient.PostAsync("ForgotPassword", new StringContent(
                    JsonConvert.SerializeObject(new LoginDetails() { Username = Email })));
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    if (JsonConvert.DeserializeObject<bool>(await lResponse.Content.ReadAsStringAsync()) == true)
                    {
                        mLogin = null;
                        lResult = LoginResult.Success;
                    }
                }
            }
            catch (HttpRequestException)
            {
                lResult = LoginResult.Network;
                ErrorHandler("Failed to communicate with the server. Make sure you have an internet connection and try again");
            }
            catch (Exception)
            {
                lResult = LoginResult.Network;
            }
            return lResult;
        }

        /// <summary>
        /// Activates or deactivates a vehicle, sending the device serial number and the composite
        /// push ID in the body. ActiveVehicle is cleared first and set only when an activation
        /// returns a body. The result is therefore true only for a successful activation: a
        /// deactivation returns false even when the server accepts it, and so does any exception.
        /// </summary>
        public async Task<Boolean> ActivateVehicle(int Vehicle, bool Deactivate = false)
        {
            string lContent = null;
            PushTokenRequest lToken = new PushTokenRequest() { SerialNo = App.SerialNo, PushToken = mOneSignalID };
            try
            {
                ActiveVehicle = null;
                HttpClient lClient = PrepareRequest();
                // Boolean.ToString puts "True" or "False" into the query string.
                HttpResponseMessage lResponse = await lClient.PostAsync("ActivateVehicle?Vehicle=" + Vehicle.ToString() +
                    "&Deactivate=" + Deactivate.ToString(), new StringContent(JsonConvert.SerializeObject(lToken)));
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent) && !Deactivate)
                {
                    ActiveVehicle = JsonConvert.DeserializeObject<VehicleModel>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            return ActiveVehicle != null;
        }

        /// <summary>
        /// The name is escaped with Uri.EscapeDataString before it goes into the query. The method
        /// returns null on an exception, an unsuccessful status or an empty body, and returns
        /// whatever list the server sent, possibly empty, otherwise.
        /// </summary>
        public async Task<List<VehicleModel>> SearchVehicles(string VehicleName)
        {
            List<VehicleModel> lResults = null;
            string lContent = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                HttpResponseMessage lResponse = await lClient.GetAsync("SearchVehicles?Name=" + Uri.EscapeDataString(VehicleName));
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    lResults = JsonConvert.DeserializeObject<List<VehicleModel>>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            return lResults;
        }

        /// <summary>
        /// Same null-or-list contract as SearchVehicles, with no filter parameter.
        /// </summary>
        public async Task<List<VehicleModel>> SearchTrailers()
        {
            List<VehicleModel> lResults = null;
            string lContent = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                HttpResponseMessage lResponse = await lClient.GetAsync("SearchTrailers");
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    lResults = JsonConvert.DeserializeObject<List<VehicleModel>>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            return lResults;
        }

        /// <summary>
        /// Fetches the account logo. The CheckValue header carries the cached logo's LogoDateTime,
        /// or an empty string when nothing is cached, and an empty reply leaves the result null.
        /// The method then applies a theme: two brands get a built-in logo and theme, and other
        /// builds use the server's theme unless App.OverrideTheme is set.
        /// </summary>
        public async Task<DriverLogoModel> GetAccountLogo()
        {
            DriverLogoModel lResult = null;
            string lContent = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                if (App.Api.AccountLogo == null)
                {
                    lClient.DefaultRequestHeaders.Add("CheckValue", "");
                }
                else
                {
                    lClient.DefaultRequestHeaders.Add("CheckValue", App.Api.AccountLogo.LogoDateTime);
                }
                HttpResponseMessage lResponse = await lClient.GetAsync("GetLogo");
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    lResult = JsonConvert.DeserializeObject<DriverLogoModel>(lContent);
                }
                // For these two brands, the server's logo bytes are replaced and a fixed theme is
                // applied even when the server returned nothing. The early return skips the
                // OverrideTheme check below.
                if (App.Instance.Brand == BrandEnum.RennoMex)
                {
                    if (lResult == null)
                        lResult = new DriverLogoModel();
                    lResult.LogoBase64 = App.RennoMexLogo;
                    UseTheme("RennoMex");
                    return lResult;
                }
                else if(App.Instance.Brand == BrandEnum.Belrivex)
                {
                    if (lResult == null)
                        lResult = new DriverLogoModel();
                    lResult.LogoBase64 = App.WelviNoLogo;
                    UseTheme("WelviNo");
                    return lResult;
                }
                // A theme from the server is applied only when no override is set and a logo
                // object came back.
                if (!App.OverrideTheme)
                {
                    if (lResult != null)
                    {
                        UseTheme(lResult.Theme);
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while getting logo");
            }
            return lResult;
        }

        public byte[] AppLogo { get; set; }

        /// <summary>
        /// Swaps the theme dictionary. The code expects at most two merged dictionaries, and when
        /// there are two the last one is treated as the current theme and removed. A name is
        /// matched case-insensitively against five known themes. An unknown name still removes the
        /// current theme, so with two dictionaries and an unknown name the count drops to one. A
        /// null name, or more than two dictionaries, changes nothing. Exceptions are swallowed.
        /// </summary>
        public void UseTheme(string ThemeName)
        {
            try
            {
                // The count check keeps this method from removing a dictionary when more than the
                // base and one theme are loaded.
                if (ThemeName != null && Application.Current.Resources.MergedDictionaries.Count <= 2)
                {
                    if (Application.Current.Resources.MergedDictionaries.Count == 2)
                    {
                        // Last() is removed because a theme is always added after the base
                        // dictionary.
                        Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries.Last());
                    }
                    if (ThemeName.ToLower() == "raldatec")
                    {
                        Application.Current.Resources.MergedDictionaries.Add(new RaldatecTheme());
                    }
                    else if (ThemeName.ToLower() == "syretix")
                    {
                        Application.Current.Resources.MergedDictionaries.Add(new TI247Theme());
                    }
                    else if (ThemeName.ToLower() == "welvino")
                    {
                        Application.Current.Resources.MergedDictionaries.Add(new WelviNoTheme());
                    }
                    else if (ThemeName.ToLower() == "renbeto")
                    {
                        Application.Current.Resources.MergedDictionaries.Add(new RenbeToTheme());
                    }
                    else if (ThemeName.ToLower() == "rennomex")
                    {
                        Application.Current.Resources.MergedDictionaries.Add(new RennoMexTheme());
                    }
                }
            }
            catch (Exception lEx)
            {

            }
        }

        /// <summary>
        /// Fetches the driver's profile picture. It returns null when there is no content and does
        /// not update DriverLogo.
        /// </summary>
        public async Task<DriverLogoModel> GetLogo()
        {
            DriverLogoModel lResult = null;
            string lContent = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                HttpResponseMessage lResponse = await lClient.GetAsync("GetProfilePic");
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    lResult = JsonConvert.DeserializeObject<DriverLogoModel>(lContent);
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while getting logo");
            }
            return lResult;
        }

        /// <summary>
        /// Posts the logo as JSON and reads a boolean reply. DriverLogo is updated only when the
        /// server replies true, so the cached logo never runs ahead of the server.
        /// </summary>
        public async Task<bool> SaveLogo(DriverLogoModel Logo)
        {
            bool lResult = false;
            HttpClient lClient = PrepareRequest();
            string lContent = null;
            try
            {
                HttpResponseMessage lResponse = await lClient.PostAsync("SaveProfilePic", new StringContent(JsonConvert.SerializeObject(Logo)));
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    lResult = JsonConvert.DeserializeObject<bool>(lContent);
                    if (lResult)
                    {
                        DriverLogo = Logo;
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while saving logo");
            }
            return lResult;
        }

        /// <summary>
        /// Fire-and-forget wrapper: it returns void, so callers cannot await completion. The
        /// awaited overload handles its own exceptions and also clears ActiveChecklist.
        /// </summary>
        public async void SubmitActiveChecklist()
        {
            if (ActiveChecklist != null)
            {
                await SubmitChecklist(ActiveChecklist);
            }
        }

        /// <summary>
        /// Raw submit used by the public overload and by queue replay. It posts already-serialized
        /// JSON and treats a positive integer reply as the new record ID. The result is 0 on an
        /// unsuccessful status, an empty body or any exception, and a transport failure also marks
        /// ConnectionState false. On success it shows a confirmation that matches the checklist
        /// type.
        /// </summary>
        private async Task<int> SubmitChecklist(string Checklist, ChecklistEnum ChecklistType)
        {
            int lResult = 0;
            string lBody = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                StringContent lContent = new StringContent(Checklist);
                HttpResponseMessage lResponse = await lClient.PostAsync("SubmitChecklist", lContent);
                if (lResponse.IsSuccessStatusCode)
                {
                    lBody = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lBody))
                {
                    lResult = JsonConvert.DeserializeObject<int>(lBody);
                }
                // A reply of 0 or below counts as not saved, and the callers then queue or keep
                // the request.
                if (lResult > 0)
                {
                    switch (ChecklistType)
                    {
                        case ChecklistEnum.VehicleCheck: MessageHandler("Vehicle check successfully submitted"); break;
                        case ChecklistEnum.AccidentReport: MessageHandler("Accident report successfully submitted"); break;
                        case ChecklistEnum.VehicleFaultReport: MessageHandler("Roadside inspection report successfully submitted"); break;
                    }
                }
            }
            catch (HttpRequestException)
            {
                ConnectionState = false;
            }
            catch (Exception lEx)
            {
                lEx.ToString();
            }
            return lResult;
        }

        /// <summary>
        /// Completes the checklist, takes its photos out, serializes it and submits it.
        /// ActiveChecklist is cleared whatever the outcome. If the checklist was not saved, its
        /// JSON is queued under the matching MessageType. The photos are then uploaded one at a
        /// time, and each failed photo is queued separately. Because the checklist is queued before
        /// its photos, replay keeps that order.
        /// </summary>
        public async Task<int> SubmitChecklist(ChecklistModel Checklist)
        {
            int lResult = 0;
            string lContent = null;
            // Defaults to VehicleCheck so the failure step below still has a type if reading the
            // checklist throws. In that case lContent stays null and SendFailure ignores it.
            ChecklistEnum lType = ChecklistEnum.VehicleCheck;
            try
            {
                lType = Checklist.ChecklistType;
                Checklist.Complete();
                PhotoUploads = Checklist.GetPhotoUploads();
                lContent = SerializeContent(Checklist);
                lResult = await SubmitChecklist(lContent, Checklist.ChecklistType);
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while attempting to submit vehicle check");
            }
            // Cleared before the retry step so a failed submission does not leave the same
            // checklist open for another attempt.
            ActiveChecklist = null;
            try
            {
                // Maps checklist types to queue types. VehicleFaultReport is stored as
                // RoadsideInspection, which FlushQueue maps back when it replays.
                if (lResult == 0)
                {
                    switch (lType)
                    {
                        case ChecklistEnum.VehicleCheck: await SendFailure(lContent, MessageType.VehicleCheck); break;
                        case ChecklistEnum.AccidentReport: await SendFailure(lContent, MessageType.AccidentReport); break;
                        case ChecklistEnum.VehicleFaultReport: await SendFailure(lContent, MessageType.RoadsideInspection); break;
                    }
                }
                // Photos are uploaded even when the checklist itself failed. They then reach the
                // queue behind it.
                if (PhotoUploads != null)
                {
                    foreach (GeneralPhotoModel lPhoto in PhotoUploads)
                    {
                        await SubmitChecklistPhoto(lPhoto);
                    }
                }
            }
            catch (Exception lEx)
            {

            }
            return lResult;
        }

        /// <summary>
        /// Uploads one photo. It returns the server's positive ID, or 0 when serialization fails,
        /// the request fails or the body is empty. A 0 queues the payload as a PhotoUpload; if
        /// serialization failed, the payload is null and SendFailure adds nothing.
        /// </summary>
        public async Task<int> SubmitChecklistPhoto(GeneralPhotoModel Photo)
        {
            int lResult = 0;
            string lPayload = null;
            string lBody = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                lPayload = SerializeContent(Photo);
                StringContent lContent = new StringContent(lPayload);
                HttpResponseMessage lResponse = await lClient.PostAsync("SubmitChecklistPhoto", lContent);
                if (lResponse.IsSuccessStatusCode)
                {
                    lBody = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lBody))
                {
                    lResult = JsonConvert.DeserializeObject<int>(lBody);
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while attempting to submit vehicle check photo");
            }
            if (lResult == 0)
            {
                await SendFailure(lPayload, MessageType.PhotoUpload);
            }
            return lResult;
        }

        /// <summary>
        /// Replay-only upload of an already-serialized photo. Unlike the public overload it never
        /// queues on failure, because the item being replayed is still in the queue. A transport
        /// failure marks ConnectionState false.
        /// </summary>
        private async Task<int> SubmitChecklistPhoto(string Checklist)
        {
            int lResult = 0;
            string lBody = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                StringContent lContent = new StringContent(Checklist);
                HttpResponseMessage lResponse = await lClient.PostAsync("SubmitChecklistPhoto", lContent);
                if (lResponse.IsSuccessStatusCode)
                {
                    lBody = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lBody))
                {
                    lResult = JsonConvert.DeserializeObject<int>(lBody);
                }
            }
            catch (HttpRequestException)
            {
                ConnectionState = false;
            }
            catch (Exception lEx)
            {
                lEx.ToString();
            }
            return lResult;
        }

        /// <summary>
        /// Lists checklists for a vehicle, sent as the Asset query parameter, with the enum's
        /// integer value as the type filter. It returns null on any failure or an empty body.
        /// </summary>
        public async Task<List<ChecklistModel>> GetChecklists(ChecklistEnum ChecklistType, int Vehicle)
        {
            List<ChecklistModel> lResults = null;
            string lContent = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                HttpResponseMessage lResponse = await lClient.GetAsync("GetChecklists?Asset=" +
                    Vehicle.ToString() + "&ChecklistType=" + ((int)ChecklistType).ToString());
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    lResults = JsonConvert.DeserializeObject<List<ChecklistModel>>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            return lResults;
        }

        /// <summary>
        /// Loads one checklist by ID. AllPhotos goes into the query as "True" or "False", and the
        /// result is null on any failure.
        /// </summary>
        public async Task<ChecklistModel> GetChecklist(int ID, bool AllPhotos = false)
        {
            ChecklistModel lResult = null;
            string lContent = null;
            try
            {
                HttpClient lClient = PrepareRequest();
                HttpResponseMessage lResponse = await lClient.GetAsync("GetChecklist?ID=" +
                    ID.ToString() + "&AllPhotos=" + AllPhotos.ToString());
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    lResult = JsonConvert.DeserializeObject<ChecklistModel>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            return lResult;
        }

        /// <summary>
        /// Opens a new vehicle check. A template comes from the server, or from the locally built
        /// DefaultVehicleCheck when that fails or returns nothing. The checklist is then stamped
        /// with the current account and user and started. ActiveLogin must be set, because that
        /// stamping runs outside the try. The fallback getter always returns an object, so this
        /// returns true whenever it returns.
        /// </summary>
        public async Task<bool> GetVehicleCheck(int Vehicle = 0)
        {
            string lContent = null;
            try
            {
                ActiveChecklist = null;
                HttpClient lClient = PrepareRequest();
                // A Vehicle of 0 means the active vehicle. With no active vehicle the lookup
                // throws inside the try, and the method moves on to the local template.
                HttpResponseMessage lResponse = await lClient.GetAsync("NewChecklist?Vehicle=" +
                (Vehicle == 0 ? App.Api.ActiveVehicle.ID : Vehicle).ToString() +
                    "&ChecklistType=" + ((int)ChecklistEnum.VehicleCheck).ToString());
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    ActiveChecklist = JsonConvert.DeserializeObject<ChecklistModel>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            if (ActiveChecklist == null)
            {
                ActiveChecklist = DefaultVehicleCheck;
            }
            if (ActiveChecklist != null)
            {
                ActiveChecklist.Account = ActiveLogin.AccountID;
                ActiveChecklist.User = ActiveLogin.ID;
                ActiveChecklist.StartCheck();
            }
            return ActiveChecklist != null;
        }

        /// <summary>
        /// Same flow as GetVehicleCheck for an accident report, with DefaultAccidentReport as the
        /// local fallback. ActiveLogin must be set.
        /// </summary>
        public async Task<bool> GetAccidentReport(int Vehicle = 0)
        {
            string lContent = null;
            try
            {
                ActiveChecklist = null;
                HttpClient lClient = PrepareRequest();
                HttpResponseMessage lResponse = await lClient.GetAsync("NewChecklist?Vehicle=" +
                    (Vehicle == 0 ? App.Api.ActiveVehicle.ID : Vehicle).ToString() +
                    "&ChecklistType=" + ((int)ChecklistEnum.AccidentReport).ToString());
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    ActiveChecklist = JsonConvert.DeserializeObject<ChecklistModel>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            if (ActiveChecklist == null)
            {
                ActiveChecklist = DefaultAccidentReport;
            }
            if (ActiveChecklist != null)
            {
                ActiveChecklist.Account = ActiveLogin.AccountID;
                ActiveChecklist.User = ActiveLogin.ID;
                ActiveChecklist.StartCheck();
            }
            return ActiveChecklist != null;
        }

        /// <summary>
        /// Same flow as GetVehicleCheck for a roadside inspection, with DefaultVehicleFault as the
        /// local fallback. ActiveLogin must be set.
        /// </summary>
        public async Task<bool> GetVehicleFaultReport(int Vehicle = 0)
        {
            string lContent = null;
            try
            {
                ActiveChecklist = null;
                HttpClient lClient = PrepareRequest();
                HttpResponseMessage lResponse = await lClient.GetAsync("NewChecklist?Vehicle=" +
                    (Vehicle == 0 ? App.Api.ActiveVehicle.ID : Vehicle).ToString() +
                    "&ChecklistType=" + ((int)ChecklistEnum.VehicleFaultReport).ToString());
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    lContent = await lResponse.Content.ReadAsStringAsync();
                }
                if (!String.IsNullOrEmpty(lContent))
                {
                    ActiveChecklist = JsonConvert.DeserializeObject<ChecklistModel>(lContent);
                }
            }
            catch (Exception lEx)
            {

            }
            if (ActiveChecklist == null)
            {
                ActiveChecklist = DefaultVehicleFault;
            }
            if (ActiveChecklist != null)
            {
                ActiveChecklist.Account = ActiveLogin.AccountID;
                ActiveChecklist.User = ActiveLogin.ID;
                ActiveChecklist.StartCheck();
            }
            return ActiveChecklist != null;
        }

        /// <summary>
        /// Refreshes the thread list. It returns true only when a non-null list arrived and
        /// replaced mThreads. Errors are reported silently, so OnMessage is not raised for them.
        /// </summary>
        public async Task<bool> GetThreads()
        {
            List<ThreadModel> lResults = null;
            HttpClient lClient = PrepareRequest();
            try
            {
                HttpResponseMessage lResponse = await lClient.GetAsync("GetThreads");
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    string lContent = await lResponse.Content.ReadAsStringAsync();
                    if (!String.IsNullOrEmpty(lContent))
                    {
                        lResults = JsonConvert.DeserializeObject<List<ThreadModel>>(lContent);
                    }
                    if (lResults != null)
                    {
                        mThreads = lResults;
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while getting message threads", true);
            }
            return lResults != null;
        }

        /// <summary>
        /// Refreshes the inbox. It returns true only when a non-null list replaced mInbox, and
        /// errors do not raise OnMessage.
        /// </summary>
        public async Task<bool> GetInbox()
        {
            List<MessageModel> lResults = null;
            HttpClient lClient = PrepareRequest();
            try
            {
                HttpResponseMessage lResponse = await lClient.GetAsync("GetMessages");
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    string lContent = await lResponse.Content.ReadAsStringAsync();
                    if (!String.IsNullOrEmpty(lContent))
                    {
                        lResults = JsonConvert.DeserializeObject<List<MessageModel>>(lContent);
                    }
                    if (lResults != null)
                    {
                        mInbox = lResults;
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while getting Inbox", true);
            }
            return lResults != null;
        }

        /// <summary>
        /// Same endpoint as GetInbox with SentItems=true; on success it replaces mSentItems, and
        /// errors do not raise OnMessage.
        /// </summary>
        public async Task<bool> GetSentItems()
        {
            List<MessageModel> lResults = null;
            HttpClient lClient = PrepareRequest();
            try
            {
                HttpResponseMessage lResponse = await lClient.GetAsync("GetMessages?SentItems=true");
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    string lContent = await lResponse.Content.ReadAsStringAsync();
                    if (!String.IsNullOrEmpty(lContent))
                    {
                        lResults = JsonConvert.DeserializeObject<List<MessageModel>>(lContent);
                    }
                    if (lResults != null)
                    {
                        mSentItems = lResults;
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while getting Sent Items", true);
            }
            return lResults != null;
        }

        /// <summary>
        /// Posts already-serialized message JSON, and queue replay uses it as well. A null message
        /// returns 0 without any request. A positive ID reply shows a confirmation and raises
        /// OnMessageSent, and other outcomes return 0.
        /// </summary>
        private async Task<int> SendMessage(string Message)
        {
            HttpClient lClient = PrepareRequest();
            int lResult = 0;
            try
            {
                if (Message != null)
                {
                    HttpResponseMessage lResponse = await lClient.PostAsync("SendMessage", new StringContent(Message));
                    if (lResponse != null && lResponse.IsSuccessStatusCode)
                    {
                        string lBody = await lResponse.Content.ReadAsStringAsync();
                        if (!String.IsNullOrEmpty(lBody))
                        {
                            lResult = JsonConvert.DeserializeObject<int>(lBody);
                        }
                        if (lResult > 0)
                        {
                            MessageHandler("Message successfully sent");
                            if (OnMessageSent != null)
                            {
                                OnMessageSent(this, null);
                            }
                        }
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while sending message", true);
            }
            return lResult;
        }

        /// <summary>
        /// Serializes and sends a message. A result of 0 queues the JSON as SubmitMessage for later
        /// replay, and a null serialization adds nothing to the queue.
        /// </summary>
        public async Task<int> SendMessage(MessageModel Message)
        {
            string lContent = null;
            int lResult = 0;
            try
            {
                lContent = SerializeContent(Message);
                lResult = await SendMessage(lContent);
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while sending message", true);
            }
            if (lResult == 0)
            {
                SendFailure(lContent, MessageType.SubmitMessage);
            }
            return lResult;
        }

        /// <summary>
        /// Marks a thread as read with an empty POST. It returns the server's boolean, or false on
        /// any failure.
        /// </summary>
        public async Task<bool> ReadMessage(int Thread)
        {
            bool lResult = false;
            HttpClient lClient = PrepareRequest();
            try
            {
                HttpResponseMessage lResponse = await lClient.PostAsync("ReadMessage?Thread=" + Thread.ToString(), new StringContent(""));
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    string lBody = await lResponse.Content.ReadAsStringAsync();
                    if (!String.IsNullOrEmpty(lBody))
                    {
                        lResult = JsonConvert.DeserializeObject<bool>(lBody);
                    }
                }
            }
            catch (Exception lEx)
            {

            }
            return lResult;
        }

        /// <summary>
        /// Fetches the messages of one thread by its ID. It returns null on failure, including when
        /// Thread is null, because its ID is read inside the try.
        /// </summary>
        public async Task<List<MessageModel>> GetMessageThread(ThreadModel Thread)
        {
            HttpClient lClient = PrepareRequest();
            List<MessageModel> lResults = null;
            try
            {
                HttpResponseMessage lResponse = await lClient.GetAsync("GetMessageThread?Thread=" + Thread.ID.ToString());
                if (lResponse != null && lResponse.IsSuccessStatusCode)
                {
                    string lContent = await lResponse.Content.ReadAsStringAsync();
                    if (!String.IsNullOrEmpty(lContent))
                    {
                        lResults = JsonConvert.DeserializeObject<List<MessageModel>>(lContent);
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while getting message thread");
            }
            return lResults;
        }

        /// <summary>
        /// True while FlushQueue is working on the queue.
        /// </summary>
        public bool IsSending
        {
            get
            {
                return mPauseQ;
            }
        }

        /// <summary>
        /// Exposes the pending upload queue; it is null until a Login succeeds.
        /// </summary>
        public ObservableCollection<MessageQueue> MQ { get { return mMsgQ; } }

        /// <summary>
        /// Sends at most one item per call: the head of the queue. If the head fails, it stays in
        /// place and every later item waits behind it. The result is true only when the head was
        /// sent, removed and saved. Callers loop until the queue is empty; with [message, photo],
        /// the first call sends and removes the message and the second call sends the photo.
        /// </summary>
        public async Task<bool> FlushQueue()
        {
            bool lResult = false;
            MessageQueue lValue;
            // The flag is captured so that a call made while a flush is running does nothing and
            // does not clear the flag belonging to the outer call.
            bool lPaused = mPauseQ;
            try
            {
                if (!mPauseQ)
                {
                    mPauseQ = true;
                    if (mMsgQ.Count > 0)
                    {
                        lValue = mMsgQ[0];
                        // Per-item guard. An item already marked IsSending is skipped, so the
                        // result stays false.
                        if (!lValue.IsSending)
                        {
                            lValue.IsSending = true;
                            // An item already marked sent is not sent again; it is only removed
                            // and saved below.
                            if (!lValue.IsSent)
                            {
                                switch (lValue.MessageType)
                                {
                                    case MessageType.SubmitMessage: lValue.IsSent = await SendMessage(lValue.Request) > 0; break;
                                    case MessageType.VehicleCheck: lValue.IsSent = await SubmitChecklist(lValue.Request, ChecklistEnum.VehicleCheck) > 0; break;
                                    case MessageType.AccidentReport: lValue.IsSent = await SubmitChecklist(lValue.Request, ChecklistEnum.AccidentReport) > 0; break;
                                    case MessageType.RoadsideInspection: lValue.IsSent = await SubmitChecklist(lValue.Request, ChecklistEnum.VehicleFaultReport) > 0; break;
                                    case MessageType.PhotoUpload: lValue.IsSent = await SubmitChecklistPhoto(lValue.Request) > 0; break;
                                }
                            }
                            // Reset before the outcome check so a failed item can be tried again
                            // on a later call.
                            lValue.IsSending = false;
                            if (lValue.IsSent)
                            {
                                lResult = true;
                                mMsgQ.Remove(lValue);
                                // Updates the pending-upload count when the landing page is the
                                // current page.
                                if (Application.Current.MainPage is LandingPage)
                                {
                                    ((LandingPage)Application.Current.MainPage).DisplayPendingUploads(mMsgQ.Count);
                                }
                                // Saved straight after the removal so that a restart does not
                                // resend an item the server has already accepted.
                                await Storage.SaveMessageQToStorage(mLogin.ID, mMsgQ);
                            }
                        }
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " while flushing message queue");
            }
            finally
            {
                // The flag is released only by the call that set it, even if an exception
                // occurred.
                if (!lPaused)
                    mPauseQ = false;
            }
            return lResult;
        }

        #region General_Support

        /// <summary>
        /// Serializes request bodies with dates formatted as "yyyy-MM-dd HH:mm:ss" and with
        /// DoubleFormatConverter handling doubles. It returns null when serialization throws, and
        /// callers treat that as nothing to send or queue.
        /// </summary>
        public string SerializeContent(Object RequestModel)
        {
            JsonConverter[] lConverters = { new Newtonsoft.Json.Converters.IsoDateTimeConverter
                {
                    DateTimeFormat = "yyyy-MM-dd HH:mm:ss"
                },
                new DoubleFormatConverter()};
            string lResult = null;
            try
            {
                lResult = JsonConvert.SerializeObject(RequestModel, lConverters);
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while attempting to serialize");
            }
            return lResult;
        }

        /// <summary>
        /// Appends a failed request to the queue, updates the landing page's pending count, and
        /// saves the queue under the current login ID. Null or empty JSON is ignored, so nothing is
        /// queued when there is nothing to replay.
        /// </summary>
        private async Task<bool> SendFailure(string RequestJson, MessageType RequestType)
        {
            bool lResult = false;
            try
            {
                if (!String.IsNullOrEmpty(RequestJson))
                {
                    mMsgQ.Add(new MessageQueue() { MessageType = RequestType, Request = RequestJson });
                    if (Application.Current.MainPage is LandingPage)
                    {
                        ((LandingPage)Application.Current.MainPage).DisplayPendingUploads(mMsgQ.Count);
                    }
                    await Storage.SaveMessageQToStorage(mLogin.ID, mMsgQ);
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while attempting to log message");
            }
            return lResult;
        }

        /// <summary>
        /// Does nothing and returns false unless App.LocationAllowed is set. It asks the platform
        /// ILocation service for a position and uses a fixed default coordinate when the service or
        /// its position is missing. A position that passes ValidCoordinates is stored in
        /// App.CurrentLocation and the method returns true. Otherwise a different fixed coordinate
        /// is stored and the method returns false.
        /// </summary>
        public async Task<bool> StartLocationServices()
        {
            Coordinates lLocation = null;
            bool lResult = false;
            try
            {
                if (App.LocationAllowed)
                {
                    mLocation = DependencyService.Get<ILocation>();
                    if (mLocation != null)
                    {
                        lLocation = await mLocation.MyLocation();
                    }
                    // When no position is available, this substitute has to pass ValidCoordinates
                    // before it replaces App.CurrentLocation.
                    lLocation = lLocation == null ? new Coordinates() { Latitude = 51.47806, Longitude = 0 } : lLocation;
                    if (lLocation.ValidCoordinates)
                    {
                        App.CurrentLocation = lLocation;
                        return true;
                    }
                    else
                    {
                        App.CurrentLocation = new Coordinates() { Latitude = 51.47806, Longitude = -0.00149 };
                    }
                }
            }
            catch (Exception lEx)
            {
                ErrorHandler(lEx.Message + " occurred while attempting to start location services");
            }
            return lResult;
        }

        #endregion

        #region Templates

        /// <summary>
        /// Builds a fresh local vehicle-check template on every read. Page one holds a numeric
        /// mileage question, four tyre questions of type Levels with PhotoRequired set and
        /// PhotoCriteria 3, an unnamed section with a yes/no question, and an interior text area.
        /// Page two holds a bodywork image question with a default defect photo. Question IDs run
        /// from 1 to 8. A signature is required. If reading the active vehicle throws, the partly
        /// built checklist is still returned.
        /// </summary>
        private ChecklistModel DefaultVehicleCheck
        {
            get
            {
                ChecklistModel lChecklist = new ChecklistModel();
                try
                {
                    lChecklist.Template = new VCTemplate();
                    lChecklist.ChecklistType = ChecklistEnum.VehicleCheck;
                    lChecklist.Name = "VEHICLE CHECKLIST";
                    lChecklist.Vehicle = App.Api.ActiveVehicle.ID;
                    lChecklist.Template.ChecklistType = ChecklistEnum.VehicleCheck;
                    lChecklist.Template.Name = "VEHICLE CHECKLIST";
                    lChecklist.Template.SignatureRequired = true;
                    lChecklist.Template.Pages = new List<VCPage>();

                    VCPage lPage = new VCPage();
                    VCSection lSection;
                    VCQuestion lQuestion;
                    //-------------------------------------------------------
                    lSection = new VCSection();
                    lSection.Name = "MILEAGE";
                    lQuestion = new VCQuestion() { ID = 1 };
                    lQuestion.Name = "Current Mileage";
                    lQuestion.QuestionType = QuestionTypeEnum.Number;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    //-------------------------------------------------------
                    lSection = new VCSection();
                    lSection.Name = "TYRES";
                    lQuestion = new VCQuestion() { ID = 2 };
                    lQuestion.Name = "Off Side Front";
                    lQuestion.QuestionType = QuestionTypeEnum.Levels;
                    lQuestion.PhotoRequired = true;
                    lQuestion.PhotoCriteria = 3;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 3 };
                    lQuestion.Name = "Near Side Front";
                    lQuestion.QuestionType = QuestionTypeEnum.Levels;
                    lQuestion.PhotoRequired = true;
                    lQuestion.PhotoCriteria = 3;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 4 };
                    lQuestion.Name = "Off Side Rear";
                    lQuestion.QuestionType = QuestionTypeEnum.Levels;
                    lQuestion.PhotoRequired = true;
                    lQuestion.PhotoCriteria = 3;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 5 };
                    lQuestion.Name = "Near Side Rear";
                    lQuestion.QuestionType = QuestionTypeEnum.Levels;
                    lQuestion.PhotoRequired = true;
                    lQuestion.PhotoCriteria = 3;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    //-------------------------------------------------------
                    lSection = new VCSection();
                    // This section has no Name; the question's own name serves as its label.
                    lQuestion = new VCQuestion() { ID = 6 };
                    lQuestion.Name = "TRIANGLE";
                    lQuestion.QuestionType = QuestionTypeEnum.YesNo;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    //-------------------------------------------------------
                    lSection = new VCSection();
                    lSection.Name = "INTERIOR";
                    lQuestion = new VCQuestion() { ID = 7 };
                    lQuestion.Name = "WRITE DESCRIPTION";
                    lQuestion.QuestionType = QuestionTypeEnum.TextArea;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    lChecklist.Template.Pages.Add(lPage);
                    //-------------------------------------------------------
                    lPage = new VCPage();
                    lSection = new VCSection();
                    lQuestion = new VCQuestion() { ID = 8 };
                    lQuestion.Name = "BODYWORK";
                    lQuestion.QuestionType = QuestionTypeEnum.Image;
                    // Marks the question to start from the built-in image in DefectPhotoBase64
                    // rather than a photo taken by the driver.
                    lQuestion.DefaultDefectPhoto = true;
                    lQuestion.DefectPhotoBase64 = App.DefaultVan;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    lChecklist.Template.Pages.Add(lPage);
                    //-------------------------------------------------------
                }
                catch (Exception lEx)
                {
                    ErrorHandler(lEx.Message);
                }
                return lChecklist;
            }
        }

        /// <summary>
        /// Builds the local accident-report template: no signature required and 18 questions with
        /// IDs 1 to 18. Page one has accident details (date, time, conditions, location,
        /// description) and damage descriptions for both vehicles. Page two gathers the other
        /// party's owner, vehicle, insurance and passenger details. It is rebuilt on every read.
        /// </summary>
        private ChecklistModel DefaultAccidentReport
        {
            get
            {
                ChecklistModel lChecklist = new ChecklistModel();
                try
                {
                    lChecklist.Template = new VCTemplate();
                    lChecklist.ChecklistType = ChecklistEnum.AccidentReport;
                    lChecklist.Name = "ACCIDENT REPORT FORM";
                    lChecklist.Vehicle = App.Api.ActiveVehicle.ID;
                    lChecklist.Template.ChecklistType = ChecklistEnum.AccidentReport;
                    lChecklist.Template.Name = "ACCIDENT REPORT FORM";
                    lChecklist.Template.SignatureRequired = false;
                    lChecklist.Template.Pages = new List<VCPage>();

                    VCPage lPage = new VCPage();
                    VCSection lSection;
                    VCQuestion lQuestion;
                    //-------------------------------------------------------
                    lSection = new VCSection() { Name = "ACCIDENT DETAILS" };
                    lQuestion = new VCQuestion() { ID = 1 };
                    lQuestion.Name = "Date";
                    lQuestion.QuestionType = QuestionTypeEnum.Date;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 2 };
                    lQuestion.Name = "Time";
                    lQuestion.QuestionType = QuestionTypeEnum.Time;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 3 };
                    lQuestion.Name = "Weather/Road Conditions";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 4 };
                    lQuestion.Name = "Location of Accident";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 5 };
                    lQuestion.Name = "Accident Details";
                    lQuestion.QuestionType = QuestionTypeEnum.TextArea;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    //-------------------------------------------------------
                    lSection = new VCSection() { Name = "DAMAGE DESCRIPTION" };
                    lQuestion = new VCQuestion() { ID = 6 };
                    lQuestion.Name = "Your Vehicle";
                    lQuestion.QuestionType = QuestionTypeEnum.TextArea;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 7 };
                    lQuestion.Name = "Other Vehicle";
                    lQuestion.QuestionType = QuestionTypeEnum.TextArea;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    //-------------------------------------------------------
                    lChecklist.Template.Pages.Add(lPage);
                    lPage = new VCPage();
                    //-------------------------------------------------------
                    lSection = new VCSection() { Name = "OTHER DRIVERS/VEHICLE INFORMATION" };
                    lQuestion = new VCQuestion() { ID = 8 };
                    lQuestion.Name = "Owner's Name";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 9 };
                    lQuestion.Name = "Owner's Address";
                    lQuestion.QuestionType = QuestionTypeEnum.TextArea;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 10 };
                    lQuestion.Name = "Owner's Phone";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 11 };
                    lQuestion.Name = "Vehicle Make";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 12 };
                    lQuestion.Name = "Vehicle Model & Year";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 13 };
                    lQuestion.Name = "Vehicle Colour";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 14 };
                    lQuestion.Name = "License Plate";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 15 };
                    lQuestion.Name = "Insurance Co.";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 16 };
                    lQuestion.Name = "Passenger";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 17 };
                    lQuestion.Name = "Passenger's Address";
                    lQuestion.QuestionType = QuestionTypeEnum.TextArea;
                    lSection.Questions.Add(lQuestion);
                    lQuestion = new VCQuestion() { ID = 18 };
                    lQuestion.Name = "Passenger's Phone";
                    lQuestion.QuestionType = QuestionTypeEnum.Text;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    lChecklist.Template.Pages.Add(lPage);
                    //-------------------------------------------------------
                }
                catch (Exception lEx)
                {
                    ErrorHandler(lEx.Message);
                }
                return lChecklist;
            }
        }

        /// <summary>
        /// Builds the local roadside-inspection template: one page with a single text-area question
        /// and no signature. The second section has no questions and shows only its name, which
        /// tells the driver to add photos.
        /// </summary>
        private ChecklistModel DefaultVehicleFault
        {
            get
            {
                ChecklistModel lChecklist = new ChecklistModel();
                try
                {
                    lChecklist.Template = new VCTemplate();
                    lChecklist.ChecklistType = ChecklistEnum.VehicleFaultReport;
                    lChecklist.Name = "ROADSIDE INSPECTION";
                    lChecklist.Vehicle = App.Api.ActiveVehicle.ID;
                    lChecklist.Template.ChecklistType = ChecklistEnum.VehicleFaultReport;
                    lChecklist.Template.Name = "ROADSIDE INSPECTION";
                    lChecklist.Template.SignatureRequired = false;
                    lChecklist.Template.Pages = new List<VCPage>();

                    VCPage lPage = new VCPage();
                    VCSection lSection;
                    VCQuestion lQuestion;
                    //-------------------------------------------------------
                    lSection = new VCSection();
                    lSection.Name = "DESCRIBE ANY ISSUES FOUND DURING INSPECTION";
                    lQuestion = new VCQuestion() { ID = 1 };
                    lQuestion.Name = "DETECTED ISSUES";
                    lQuestion.QuestionType = QuestionTypeEnum.TextArea;
                    lSection.Questions.Add(lQuestion);
                    lPage.Sections.Add(lSection);
                    //-------------------------------------------------------
                    lSection = new VCSection();
                    lSection.Name = "TAKE PHOTOS OF ANY ISSUES FOUND DURING INSPECTION (TAP THE CAMERA ICON ABOVE)";
                    lPage.Sections.Add(lSection);
                    //-------------------------------------------------------
                    lChecklist.Template.Pages.Add(lPage);
                    //-------------------------------------------------------
                }
                catch (Exception lEx)
                {
                    ErrorHandler(lEx.Message);
                }
                return lChecklist;
            }
        }

        #endregion

        #region Local_Support

        /// <summary>
        /// Forwards an error to OnMessage subscribers at MessageLevel.Error. When the call is
        /// silent or nobody is subscribed, the message is dropped.
        /// </summary>
        private void ErrorHandler(string Message, bool Silent = false)
        {
            if (OnMessage != null && !Silent)
            {
                OnMessage(MessageLevel.Error, Message);
            }
        }

        /// <summary>
        /// Creates a new client for every request, setting the base address and the timeout. It
        /// reads the mApiUrl field directly, so ApiUrl must have been read or set before the first
        /// request. It also adds session headers whenever a login is active.
        /// </summary>
        private HttpClient PrepareRequest()
        {
            HttpClient lClient = new HttpClient();
            lClient.BaseAddress = mApiUrl;
            lClient.Timeout = mTimeout;
            if (mLogin != null)
            {
                // The server identifies the session from these two headers; without a login,
                // requests go out unauthenticated.
                lClient.DefaultRequestHeaders.Add("LoginID", mLogin.LoginID.ToString());
                lClient.DefaultRequestHeaders.Add("LoginToken", mLogin.LoginToken);
            }
            return lClient;
        }

        #endregion
    }
}
