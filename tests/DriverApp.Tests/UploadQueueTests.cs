/*
 * Tests of the upload queue App.Api.MQ, built on OnTheLandingPage, which supplies mSession. Most
 * tests stop the server so that a submitted form cannot be sent and is queued instead. They then
 * check the saved DriverQ1.json file, the count shown on the PENDING UPLOADS menu row and the rows
 * on that page. After the server is started again, they check that the queue drains. Other tests
 * check that a single flush sends items in order, that the queue belongs to the driver who signed
 * in, that sign-out flushes first, and where back leads.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DriverApp.Models;
using Xamarin.Forms;
using Xunit;

namespace DriverApp.Tests
{
    public class UploadQueueTests : OnTheLandingPage
    {
        /// <summary>
        /// Submits an accident report with Weather as the road conditions answer, which the server
        /// records as the third answer (index 2).
        /// </summary>
        void SubmitAccidentReport(string Weather)
        {
            mSession.Do("menu", "select {ACCIDENT REPORT FORM}", "type {Weather/Road Conditions+1} " + Weather, "tap {(NEXT)}", "tap {(CONFIRM)}");
        }

        [Fact]
        public void AnUploadTheServerDoesNotTakeWaitsInTheQueueUntilItAnswers()
        {
            mSession.StopServer();
            SubmitAccidentReport("Wet");

            // With the server stopped, the report is held as one queued message rather than lost.
            Assert.Equal(1, App.Api.MQ.Count);
            // The queue is also written to disk, so it outlives a restart.
            Assert.True(File.Exists(Path.Combine(mSession.Storage, "DriverStorage", "DriverQ1.json")));
            Assert.Contains("row: PENDING UPLOADS (1)", mSession.Do("menu"));
            mSession.Do("select {PENDING UPLOADS}");
            Assert.Contains("row: Accident report form | Status: Queued", mSession.Screen);

            mSession.StartServer();
            // Waits long enough for the queue to retry on its own once the server is back, with no
            // user action.
            mSession.Do("wait 5.5");

            Assert.Empty(App.Api.MQ);
            Assert.DoesNotContain("Accident report form", mSession.Screen);
            // Stored reads what the server received, so this proves that the queued report reached
            // it intact.
            Assert.Equal("Wet", (string)mSession.Stored("Checklists").Single()["Answers"][2]["Response"]);
            Assert.DoesNotContain("PENDING UPLOADS (", mSession.Do("menu"));
        }

        [Fact]
        public void TheQueueIsFlushedInOrderOneATime()
        {
            mSession.StopServer();
            SubmitAccidentReport("Wet");
            SubmitAccidentReport("Dry");
            Assert.Equal(2, App.Api.MQ.Count);
            mSession.Phone.Dispose();

            mSession.StartServer();
            // One FlushQueue call sends only the oldest item, Wet, and leaves Dry queued.
            Assert.True(App.Api.FlushQueue().Result);

            Assert.Contains("Dry", Assert.Single(App.Api.MQ).Request);
            Assert.Equal("Wet", (string)mSession.Stored("Checklists").Single()["Answers"][2]["Response"]);
        }

        [Fact]
        public void TheQueueIsKeptForTheDriverAndLoadedAtTheNextSignIn()
        {
            mSession.StopServer();
            SubmitAccidentReport("Wet");
            // The restart happens while the server is still down, so the report stays queued on
            // disk.
            mSession.Start();
            mSession.StartServer();

            // A different driver signing in must not see Ann's queue.
            mSession.SignIn("bob@fleet.example", "driver2");
            Assert.Empty(App.Api.MQ);

            // Signing in again as the default driver loads the saved queue, which holds the
            // accident report.
            mSession.Start().SignIn();
            Assert.Equal(MessageType.AccidentReport, Assert.Single(App.Api.MQ).MessageType);
        }

        [Fact]
        public void SignOutFlushesTheQueueFirst()
        {
            mSession.StopServer();
            SubmitAccidentReport("Wet");
            mSession.StartServer();

            // The server is back, so sign-out can upload the queued checklist before it ends the
            // session.
            mSession.Do("menu", "select {SIGN OUT}");

            Assert.IsType<MainPage>(Application.Current.MainPage);
            Assert.Single(mSession.Stored("Checklists"));
            // The empty Sessions list shows that sign-out also closed the session on the server.
            Assert.Empty(mSession.Stored("Sessions"));
        }

        [Fact]
        public void AQueuedRoadsideReportIsTitledOnPendingUploads()
        {
            mSession.StopServer();
            // A roadside report is queued the same way and gets its own title on PENDING UPLOADS.
            mSession.Do("menu", "select {ROADSIDE INSPECTION REPORT}", "type {DETECTED ISSUES} Mirror loose", "tap {(CONFIRM)}");

            Assert.Contains("row: Roadside inspection report | Status: Queued", mSession.Do("menu", "select {PENDING UPLOADS}"));
        }

        [Fact]
        public void BackOnPendingUploadsGoesHome()
        {
            mSession.StopServer();
            SubmitAccidentReport("Wet");
            mSession.Do("menu", "select {PENDING UPLOADS}", "back");

            // Back returns to the landing page's detail, not to sign-in.
            Assert.IsType<LandingPageDetail>(((NavigationPage)((LandingPage)Application.Current.MainPage).Detail).CurrentPage);
        }
    }
}
