// Stand-in for the driver API server (the app's server is not in this repository). Every endpoint that
// the app's AppModel calls, under /api/driver/. Bodies come as JSON sent as text/plain, so the raw body
// is read; answers are JSON computed from the state and the request.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DriverApi
{
    public static class DriverApiServer
    {
        public static void Main(string[] Args) => Create(Args).Run();

        public static WebApplication Create(string[] Args)
        {
            var lBuilder = WebApplication.CreateBuilder(Args);
            lBuilder.Logging.SetMinimumLevel(LogLevel.Warning);
            lBuilder.Services.ConfigureHttpJsonOptions(x => x.SerializerOptions.PropertyNamingPolicy = null);
            string lDataFile = lBuilder.Configuration["DRIVERAPI_DATA"];
            State lState = State.Load(lDataFile);
            var lApp = lBuilder.Build();
            var lApi = lApp.MapGroup("/api/driver");

            // Runs a change under the state's lock, then saves the state.
            IResult Change(Func<IResult> Work)
            {
                lock (lState)
                {
                    IResult lResult = Work();
                    lState.Save(lDataFile);
                    return lResult;
                }
            }

            // The driver of the session named by the LoginID and LoginToken headers.
            Driver Caller(HttpRequest Request)
            {
                lock (lState)
                {
                    int.TryParse(Request.Headers["LoginID"], out int lLoginID);
                    Session lSession = lState.Sessions.Find(x => x.LoginID == lLoginID && x.LoginToken == Request.Headers["LoginToken"]);
                    return lSession == null ? null : lState.Drivers.Find(x => x.ID == lSession.DriverID);
                }
            }

            // Endpoints for a signed-in driver: 401 without a session.
            void Get(string Path, Func<HttpRequest, Driver, IResult> Handler) =>
                lApi.MapGet(Path, (HttpRequest Request) => Caller(Request) is Driver lDriver ? Handler(Request, lDriver) : Results.Unauthorized());
            void Post(string Path, Func<HttpRequest, Driver, JsonNode, IResult> Handler) =>
                lApi.MapPost(Path, async (HttpRequest Request) =>
                    Caller(Request) is Driver lDriver ? Handler(Request, lDriver, await Body(Request)) : Results.Unauthorized());

            lApi.MapPost("Login", async (HttpRequest Request) =>
            {
                JsonNode lBody = await Body(Request);
                return Change(() =>
                {
                    Driver lDriver = lState.Drivers.Find(x => Same(x.Username, (string)lBody?["Username"]) && x.Password == (string)lBody?["Password"]);
                    if (lDriver == null)
                    {
                        return Results.Unauthorized();
                    }
                    var lSession = new Session { LoginID = lState.NewID(), LoginToken = Guid.NewGuid().ToString("N"), DriverID = lDriver.ID };
                    lState.Sessions.Add(lSession);
                    return Results.Json(new
                    {
                        lDriver.ID, lDriver.Name, lDriver.Username, lDriver.Phone, lDriver.AccountID, lSession.LoginID, lSession.LoginToken,
                        Recipients = lState.Admins.Where(x => lDriver.Recipients.Contains(x.ID)).Select(x => new { x.ID, x.Name })
                    });
                });
            });

            lApi.MapPost("ForgotPassword", async (HttpRequest Request) =>
            {
                JsonNode lBody = await Body(Request);
                lock (lState)
                {
                    return Results.Json(lState.Drivers.Exists(x => Same(x.Username, (string)lBody?["Username"])));
                }
            });

            Post("Logout", (Request, Driver, Body) => Change(() =>
            {
                lState.Sessions.RemoveAll(x => x.LoginID.ToString() == Request.Headers["LoginID"]);
                return Results.Json(true);
            }));

            Get("SearchVehicles", (Request, Driver) =>
            {
                string lName = Request.Query["Name"].ToString();
                lock (lState)
                {
                    return Results.Json(lState.Vehicles.Where(x => x.Name.Contains(lName, StringComparison.OrdinalIgnoreCase)).ToList());
                }
            });

            Get("SearchTrailers", (Request, Driver) =>
            {
                lock (lState)
                {
                    return Results.Json(lState.Vehicles.Where(x => x.TrailerType == 2).ToList());
                }
            });

            Post("ActivateVehicle", (Request, Driver, Body) => Change(() =>
            {
                int.TryParse(Request.Query["Vehicle"], out int lID);
                Vehicle lVehicle = lState.Vehicles.Find(x => x.ID == lID);
                if (lVehicle == null)
                {
                    return Results.NotFound();
                }
                bool.TryParse(Request.Query["Deactivate"], out bool lDeactivate);
                Driver.ActiveVehicle = lDeactivate ? 0 : lVehicle.ID;
                Driver.SerialNo = (string)Body?["SerialNo"];
                Driver.PushToken = (string)Body?["PushToken"];
                return Results.Json(lVehicle);
            }));

            Get("GetLogo", (Request, Driver) =>
            {
                lock (lState)
                {
                    Account lAccount = lState.Account;
                    bool lChanged = Request.Headers["CheckValue"] != lAccount.LogoDateTime;
                    return Results.Json(new { Driver.ID, lAccount.Theme, lAccount.LogoDateTime, LogoBase64 = lChanged ? lAccount.LogoBase64 : null });
                }
            });

            Get("GetProfilePic", (Request, Driver) => Results.Json(new { Driver.ID, Driver.LogoBase64 }));

            Post("SaveProfilePic", (Request, Driver, Body) => Change(() =>
            {
                Driver.LogoBase64 = (string)Body?["LogoBase64"];
                return Results.Json(true);
            }));

            Get("NewChecklist", (Request, Driver) =>
            {
                int.TryParse(Request.Query["Vehicle"], out int lID);
                int.TryParse(Request.Query["ChecklistType"], out int lType);
                lock (lState)
                {
                    Vehicle lVehicle = lState.Vehicles.Find(x => x.ID == lID);
                    Template lTemplate = lState.Templates.Find(x => x.TemplateID == lVehicle?.ChecklistTemplate && x.ChecklistType == lType);
                    if (lTemplate == null)
                    {
                        return Results.Text("");
                    }
                    return Results.Json(new
                    {
                        ID = 0, Name = (string)lTemplate.Body["Name"], lTemplate.TemplateID, ChecklistType = lType,
                        Template = lTemplate.Body, Vehicle = lVehicle.ID, VehicleName = lVehicle.Name
                    });
                }
            });

            Post("SubmitChecklist", (Request, Driver, Body) => Change(() =>
            {
                if (Body is not JsonObject lChecklist)
                {
                    return Results.BadRequest();
                }
                int lID = lState.NewID();
                lChecklist["ID"] = lID;
                lChecklist["User"] = Driver.ID;
                lChecklist["VehicleName"] ??= lState.Vehicles.Find(x => x.ID == (int?)lChecklist["Vehicle"])?.Name;
                lState.Checklists.Add(lChecklist);
                return Results.Json(lID);
            }));

            Post("SubmitChecklistPhoto", (Request, Driver, Body) => Change(() =>
            {
                var lPhoto = Body?.Deserialize<Photo>(State.Json);
                if (string.IsNullOrEmpty(lPhoto?.PhotoGuid) || string.IsNullOrEmpty(lPhoto.PhotoBase64))
                {
                    return Results.BadRequest();
                }
                lPhoto.ID = lState.NewID();
                lState.Photos.Add(lPhoto);
                return Results.Json(lPhoto.ID);
            }));

            Get("GetChecklists", (Request, Driver) =>
            {
                int.TryParse(Request.Query["Asset"], out int lVehicle);
                int.TryParse(Request.Query["ChecklistType"], out int lType);
                lock (lState)
                {
                    return Results.Json(lState.Checklists.Where(x => (int?)x["Vehicle"] == lVehicle && ((int?)x["ChecklistType"] ?? 0) == lType)
                        .OrderByDescending(x => (int)x["ID"]).ToList());
                }
            });

            Get("GetChecklist", (Request, Driver) =>
            {
                int.TryParse(Request.Query["ID"], out int lID);
                bool.TryParse(Request.Query["AllPhotos"], out bool lAllPhotos);
                lock (lState)
                {
                    JsonObject lStored = lState.Checklists.Find(x => (int)x["ID"] == lID);
                    if (lStored == null)
                    {
                        return Results.NotFound();
                    }
                    var lChecklist = (JsonObject)lStored.DeepClone();
                    lChecklist["Template"] = lState.Templates.Find(x => x.TemplateID == (int?)lStored["TemplateID"] &&
                        x.ChecklistType == ((int?)lStored["ChecklistType"] ?? 0))?.Body.DeepClone();
                    if (lAllPhotos)
                    {
                        // The photos go back where they were taken, matched by PhotoGuid.
                        var lHolders = (lChecklist["Answers"] as JsonArray ?? new JsonArray())
                            .Concat((lChecklist["Answers"] as JsonArray ?? new JsonArray()).SelectMany(x => x?["Defects"] as JsonArray ?? new JsonArray()))
                            .Concat(lChecklist["GeneralPhotos"] as JsonArray ?? new JsonArray());
                        foreach (JsonNode lHolder in lHolders.Where(x => x != null))
                        {
                            Photo lPhoto = lState.Photos.Find(x => x.PhotoGuid != null && x.PhotoGuid == (string)lHolder["PhotoGuid"]);
                            if (lPhoto != null)
                            {
                                lHolder["PhotoBase64"] = lPhoto.PhotoBase64;
                            }
                        }
                    }
                    return Results.Json(lChecklist);
                }
            });

            Get("GetThreads", (Request, Driver) =>
            {
                lock (lState)
                {
                    return Results.Json(lState.Threads.Where(x => x.DriverID == Driver.ID && x.Messages.Count > 0)
                        .Select(x => new
                        {
                            x.ID, x.DriverID, x.AdminID, AdminName = AdminName(lState, x.AdminID), DriverName = Driver.Name,
                            Name = x.Messages.Last().Message, LastMessage = x.Messages.Last().SentAt,
                            HasUnreadMessages = x.Messages.Exists(m => m.Direction == 1 && !m.IsRead)
                        })
                        .OrderByDescending(x => x.LastMessage).ToList());
                }
            });

            Get("GetMessages", (Request, Driver) =>
            {
                bool.TryParse(Request.Query["SentItems"], out bool lSent);
                lock (lState)
                {
                    return Results.Json(lState.Threads.Where(x => x.DriverID == Driver.ID)
                        .SelectMany(x => x.Messages.Where(m => m.Direction == (lSent ? 0 : 1)).Select(m => (Thread: x, Item: m)))
                        .OrderByDescending(x => x.Item.SentAt).Select(x => Message(lState, x.Thread, x.Item, Driver)).ToList());
                }
            });

            Get("GetMessageThread", (Request, Driver) =>
            {
                int.TryParse(Request.Query["Thread"], out int lID);
                lock (lState)
                {
                    MessageThread lThread = lState.Threads.Find(x => x.ID == lID && x.DriverID == Driver.ID);
                    return lThread == null ? Results.NotFound() : Results.Json(lThread.Messages.Select(m => Message(lState, lThread, m, Driver)).ToList());
                }
            });

            Post("SendMessage", (Request, Driver, Body) => Change(() =>
            {
                int lThreadID = (int?)Body?["Thread"] ?? 0;
                int lAdmin = (int?)Body?["Admin"] ?? 0;
                string lText = (string)Body?["Message"];
                MessageThread lThread = lThreadID == 0 ? null : lState.Threads.Find(x => x.ID == lThreadID && x.DriverID == Driver.ID);
                if (string.IsNullOrEmpty(lText) || (lThreadID != 0 && lThread == null) || (lThreadID == 0 && !Driver.Recipients.Contains(lAdmin)))
                {
                    return Results.BadRequest();
                }
                if (lThread == null)
                {
                    lThread = new MessageThread { ID = lState.NewID(), DriverID = Driver.ID, AdminID = lAdmin };
                    lState.Threads.Add(lThread);
                }
                lThread.Messages.Add(new ThreadMessage { ID = lState.NewID(), Direction = 0, SentAt = DateTime.Now, Message = lText, IsRead = true });
                return Results.Json(lThread.ID);
            }));

            Post("ReadMessage", (Request, Driver, Body) => Change(() =>
            {
                int.TryParse(Request.Query["Thread"], out int lID);
                MessageThread lThread = lState.Threads.Find(x => x.ID == lID && x.DriverID == Driver.ID);
                lThread?.Messages.ForEach(x => x.IsRead = true);
                return Results.Json(lThread != null);
            }));

            return lApp;
        }

        static async Task<JsonNode> Body(HttpRequest Request)
        {
            string lText = await new StreamReader(Request.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(lText) ? null : JsonNode.Parse(lText);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static bool Same(string A, string B) => A != null && string.Equals(A, B, StringComparison.OrdinalIgnoreCase);

        static string AdminName(State State, int ID) => State.Admins.Find(x => x.ID == ID)?.Name;

        static object Message(State State, MessageThread Thread, ThreadMessage Item, Driver Driver) => new
        {
            Item.ID, Driver = Driver.ID, Admin = Thread.AdminID, Item.Direction, Item.SentAt, Item.Message, Thread = Thread.ID, Item.IsRead,
            Name = Item.Direction == 0 ? Driver.Name : AdminName(State, Thread.AdminID)
        };
    }
}
