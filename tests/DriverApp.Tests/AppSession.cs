using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using DriverApp.Models;
using DriverApp.Stubs;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriverApp.Tests
{
    /// <summary>
    /// The app started as the start does, on the phone stand-in, with its storage in a fresh
    /// temporary folder; commands go through the phone as a person's touches do.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public AppSession()
        {
            Storage = Path.Combine(Path.GetTempPath(), "driverapp-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("DRIVERAPP_STORAGE", Storage);
            ServerData = Storage + "-server.json";
        }

        /// <summary>Starts the driver API stand-in on a free loopback port, and points the app at it as its server page does.</summary>
        public AppSession WithServer()
        {
            StartServer();
            new StorageModel().SaveToStorage(new CacheModel { ApiUrl = ApiUrl }).Wait();
            return this;
        }

        /// <summary>Starts the server stand-in again on its port, with the state it saved.</summary>
        public void StartServer()
        {
            Server = DriverApi.DriverApiServer.Create(new[] { "--urls", ApiUrl == null ? "http://127.0.0.1:0" : new Uri(ApiUrl).GetLeftPart(UriPartial.Authority), "--DRIVERAPI_DATA", ServerData });
            Server.StartAsync().Wait();
            ApiUrl = Server.Urls.First() + "/api/driver/";
        }

        /// <summary>A part of the server stand-in's saved state: Checklists, Photos, Threads, Sessions.</summary>
        public System.Text.Json.Nodes.JsonArray Stored(string Name) =>
            (System.Text.Json.Nodes.JsonArray)System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(ServerData))[Name];

        public void StopServer()
        {
            Server.StopAsync().Wait();
            Server = null;
        }

        /// <summary>Signs in from the sign-in screen.</summary>
        public string SignIn(string Username = "ann@fleet.example", string Password = "driver1", bool RememberMe = false)
        {
            Do("type {Your Email} " + Username, "type {Password} " + Password);
            if (RememberMe)
            {
                Do("tap {check box}");
            }
            return Do("tap {(Login)}");
        }

        /// <summary>Signs in and takes a vehicle to the landing page.</summary>
        public string ToLanding(string Registration = "AB12 CDE")
        {
            SignIn();
            Do("type {SEARCH} " + Registration, "select {" + Registration + "}", "tap {(Select)}");
            return Do("tap {" + Registration + "}");
        }

        public string Storage { get; }
        public string ServerData { get; }
        public string ApiUrl { get; private set; }
        public WebApplication Server { get; private set; }
        public Phone Phone { get; private set; }
        public string Screen { get; private set; }

        /// <summary>Starts the app as a new process of it would: nothing kept in memory from an earlier start.</summary>
        public AppSession Start(BrandEnum Brand = BrandEnum.Default)
        {
            Phone?.Dispose();
            App.SerialNo = null;
            App.OverrideTheme = false;
            Phone = Console.Program.Start(Brand);
            Screen = Phone.Show();
            return this;
        }

        /// <summary>Runs console commands; {Text} in a command stands for the number of the element showing Text, {Label+K} for the K-th after Label.</summary>
        public string Do(params string[] Commands)
        {
            foreach (string lCommand in Commands)
            {
                Screen = Phone.Execute(Regex.Replace(lCommand, @"\{([^}]+)\}", m => Ref(m.Groups[1].Value).ToString()));
            }
            return Screen;
        }

        // {Text} is the element showing Text; {Label+K} the K-th one after the line showing Label.
        int Ref(string Text)
        {
            var lAfter = Regex.Match(Text, @"^(.*)\+(\d+)$");
            return lAfter.Success ? After(lAfter.Groups[1].Value, int.Parse(lAfter.Groups[2].Value)) : Number(Text);
        }

        /// <summary>The number of the first usable element whose line shows Text.</summary>
        public int Number(string Text)
        {
            var lLine = Screen.Split('\n').FirstOrDefault(x => x.StartsWith("[") && x.Contains(Text));
            Assert.True(lLine != null, "no [N] " + Text + " on\n" + Screen);
            return int.Parse(lLine.Substring(1, lLine.IndexOf(']') - 1));
        }

        /// <summary>The number of the K-th usable element after the line showing Label (the level images of a question, say).</summary>
        public int After(string Label, int K = 1)
        {
            var lLines = Screen.Split('\n').SkipWhile(x => !x.Contains(Label)).Skip(1).Where(x => x.StartsWith("[")).ToList();
            Assert.True(lLines.Count >= K, "no " + K + " [N] after " + Label + " on\n" + Screen);
            return int.Parse(lLines[K - 1].Substring(1, lLines[K - 1].IndexOf(']') - 1));
        }

        /// <summary>Lets the app run until the screen shows Text.</summary>
        public string WaitFor(string Text, int Seconds = 15)
        {
            for (int i = 0; i < Seconds * 4 && !Screen.Contains(Text); i++)
            {
                System.Threading.Thread.Sleep(250);
                Screen = Phone.Show();
            }
            Assert.Contains(Text, Screen);
            return Screen;
        }

        public void Dispose()
        {
            Phone?.Dispose();
            Server?.StopAsync().Wait();
            Environment.SetEnvironmentVariable("DRIVERAPP_STORAGE", null);
            try { Directory.Delete(Storage, true); File.Delete(ServerData); } catch (IOException) { }
        }
    }

    /// <summary>Tests that begin on the landing page, signed in with a vehicle, the server stand-in running.</summary>
    public abstract class OnTheLandingPage : IDisposable
    {
        protected readonly AppSession mSession = new AppSession().WithServer();

        protected OnTheLandingPage()
        {
            mSession.Start().ToLanding();
        }

        public void Dispose() => mSession.Dispose();
    }
}
