/*
 * Walks each kind of checklist end to end through a scripted app session: vehicle check, accident
 * report, roadside inspection and trailer check, plus photos, bodywork defects, the read-only view
 * of completed checks and the abort prompt. The constructor writes a camera picture into the
 * session storage and points DRIVERAPP_CAMERA at it and DRIVERAPP_LOCATION at fixed coordinates
 * before starting. Dispose clears both variables, since they belong to the whole process and would
 * otherwise reach other tests. Results are checked against what the server stored, read back
 * through Stored.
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
    public class ChecklistTests : IDisposable
    {
        /// <summary>
        /// The server is attached here, but the app is only started in the constructor after the
        /// environment variables are set.
        /// </summary>
        readonly AppSession mSession = new AppSession().WithServer();

        public ChecklistTests()
        {
            string lCamera = Path.Combine(mSession.Storage, "camera.png");
            Directory.CreateDirectory(mSession.Storage);
            // The picture is 64 by 48 so that tests can compare uploaded bytes against a fresh
            // Pictures.Png(64, 48).
            File.WriteAllBytes(lCamera, Pictures.Png(64, 48));
            Environment.SetEnvironmentVariable("DRIVERAPP_CAMERA", lCamera);
            Environment.SetEnvironmentVariable("DRIVERAPP_LOCATION", "51.5,-0.12");
            mSession.Start().ToLanding();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DRIVERAPP_CAMERA", null);
            Environment.SetEnvironmentVariable("DRIVERAPP_LOCATION", null);
            mSession.Dispose();
        }

        JsonArray StoredChecklists => mSession.Stored("Checklists");

        JsonArray StoredPhotos => mSession.Stored("Photos");

        /// <summary>
        /// Finds the stored answer whose Question matches and returns its Response as text, or null
        /// when Response is absent. First throws when no answer has that question.
        /// </summary>
        static string Response(JsonNode Checklist, int Question) =>
            Checklist["Answers"].AsArray().First(x => (int)x["Question"] == Question)["Response"]?.ToString();

        /// <summary>
        /// Fills every first-page question of the vehicle check with choices that open no photo
        /// prompt, so NEXT can move on.
        /// </summary>
        void AnswerFirstPage()
        {
            mSession.Do("type {Current Mileage+1} 12345", "tap {Off Side Front+1}", "tap {Near Side Front+1}",
                "tap {Warning triangle present+2}", "tap {Lights working+3}");
        }

        [Fact]
        public void AVehicleCheckIsAnsweredPageByPageSignedAndSubmitted()
        {
            mSession.Do("select {VEHICLE CHECK}");
            Assert.Contains("MILEAGE", mSession.Screen);
            AnswerFirstPage();
            // Going NEXT then BACK shows that the typed comment survives a round trip between
            // pages.
            mSession.Do("tap {Lights working+1}", "type {OTHER COMMENTS} Left indicator slow", "tap {(NEXT)}", "tap {(BACK)}");
            Assert.Contains("OTHER COMMENTS: Left indicator slow", mSession.Screen);
            mSession.Do("tap {(NEXT)}", "type {Fuel card number+1} FC-1", "type {Interior condition} Clean", "type {Last service date+1} 01/12/2026",
                "type {Time of check+1} 07:30", "type {Fuel level+1} 50", "tap {(NEXT)}");
            Assert.Contains("BODYWORK", mSession.Screen);
            mSession.Do("tap {(CONFIRM)}");
            Assert.Contains("ENTER SIGNATURE", mSession.Screen);
            // Confirming with no strokes drawn gives an error toast and keeps the signature page
            // open.
            Assert.Contains("toast: Error Occcured: Please provide a signature", mSession.Do("tap {(CONFIRM)}"));

            mSession.Do("draw {touch area} 10,10 40,30 80,20", "tap {(CONFIRM)}");

            Assert.Contains("toast: Vehicle check successfully submitted", mSession.Screen);
            Assert.IsType<LandingPageDetail>(((NavigationPage)((LandingPage)Application.Current.MainPage).Detail).CurrentPage);
            JsonNode lStored = Assert.Single(StoredChecklists);
            // Mileage is stored with four decimal places, so 12345 becomes 12345.0000. The
            // latitude from DRIVERAPP_LOCATION is stored the same way, as 51.5000.
            Assert.Equal("12345.0000", Response(lStored, 1));
            Assert.Equal("1", Response(lStored, 2));
            Assert.Equal("1", Response(lStored, 4));
            Assert.Equal("FC-1", Response(lStored, 6));
            Assert.Equal("Clean", Response(lStored, 7));
            Assert.Equal("01/12/2026", Response(lStored, 8));
            Assert.Equal("07:30", Response(lStored, 9));
            Assert.Equal("50", Response(lStored, 10));
            // The three points drawn in one stroke become one stored line of three points.
            Assert.Equal(3, lStored["Signature"]["Lines"][0]["Points"].AsArray().Count);
            Assert.Equal("51.5000", (string)lStored["Latitude"]);
            Assert.Equal("3", Response(lStored, 5));

            mSession.Do("menu", "select {COMPLETED VEHICLE CHECKS}", "select {AB12 CDE}");
            Assert.Contains("OTHER COMMENTS: Left indicator slow", mSession.Screen);
            // The completed check reopens from the menu, and its second page shows the date and
            // time answers as they were entered.
            Assert.Contains("\ndate: 01/12/2026\nTime of check\ntime: 07:30\n", mSession.Do("tap {(NEXT)}"));
        }

        void SignAndConfirm()
        {
            // Opens the signature page, draws a two-point stroke and confirms, which passes the
            // empty-signature check.
            mSession.Do("tap {(CONFIRM)}", "draw {touch area} 10,10 40,30", "tap {(CONFIRM)}");
        }

        [Fact]
        public void ARedLevelOpensPhotoModeAndThePhotoIsUploadedWithTheCheck()
        {
            mSession.Do("select {VEHICLE CHECK}", "tap {(NEXT)}");
            // NEXT with the mileage empty is refused with a toast that names the question.
            Assert.Contains("toast: Error Occcured: Please enter a response to question 'Current Mileage'", mSession.Screen);

            mSession.Do("tap {Off Side Front+3}");
            Assert.Contains("TAKE PICTURE OF DEFECT...", mSession.Screen);
            Assert.Contains("MILEAGE", mSession.Do("tap {(CANCEL)}"));
            mSession.Do("type {Current Mileage+1} 12345", "tap {Near Side Front+1}", "tap {Warning triangle present+2}", "tap {Lights working+3}");
            // Even with the rest of the page answered, NEXT opens the photo prompt again, because
            // the earlier Off Side Front answer still needs a photo.
            Assert.Contains("TAKE PICTURE OF DEFECT...", mSession.Do("tap {(NEXT)}"));

            mSession.Do("tap {Off Side Front+2}");
            Assert.Contains("== PreviewPage ==", mSession.Screen);
            mSession.Do("tap {CAMERA.png}", "type {ADD A COMMENT} flat", "tap {(DONE)}", "tap {(NEXT)}", "type {Fuel level+1} 50", "tap {(NEXT)}");
            SignAndConfirm();

            // The comment typed on the preview is stored as the answer's Name. The answer and the
            // uploaded photo share one PhotoGuid, and the photo bytes come back unchanged.
            JsonNode lAnswer = Assert.Single(StoredChecklists)["Answers"].AsArray().First(x => (int)x["Question"] == 2);
            Assert.Equal("flat", (string)lAnswer["Name"]);
            JsonNode lPhoto = Assert.Single(StoredPhotos);
            Assert.Equal((string)lAnswer["PhotoGuid"], (string)lPhoto["PhotoGuid"]);
            Assert.Equal(Pictures.Png(64, 48), Convert.FromBase64String((string)lPhoto["PhotoBase64"]));
        }

        [Fact]
        public void AnAccidentReportUsesTheAppsOwnFormOverTwoPages()
        {
            mSession.Do("select {ACCIDENT REPORT FORM}");
            // The accident form fills its time answer, question 2, on opening, so the screen must
            // show whatever the model holds.
            Assert.Contains("time: " + App.Api.ActiveChecklist.Answers.First(x => x.Question == 2).Response, mSession.Screen);
            mSession.Do("type {Date+1} 04/11/2026", "type {Weather/Road Conditions+1} Wet", "tap {(NEXT)}");
            Assert.Contains("OTHER DRIVERS/VEHICLE INFORMATION", mSession.Screen);
            Assert.Contains("date: 04/11/2026", mSession.Do("tap {(BACK)}"));
            mSession.Do("tap {(NEXT)}");

            mSession.Do("type {Owner's Name+1} B. Smith", "tap {(CONFIRM)}");

            Assert.Contains("toast: Accident report successfully submitted", mSession.Screen);
            JsonNode lStored = Assert.Single(StoredChecklists);
            Assert.Equal(1, (int)lStored["ChecklistType"]);
            // All 18 answers are stored even though only three were typed, and ChecklistType is 1
            // for this form.
            Assert.Equal(18, lStored["Answers"].AsArray().Count);
            Assert.Equal("04/11/2026", Response(lStored, 1));
            Assert.Equal("Wet", Response(lStored, 3));
            Assert.Equal("B. Smith", Response(lStored, 8));
        }

        [Fact]
        public void ARoadsideInspectionReportIsSubmitted()
        {
            // CONFIRM is available at once on this report, and the DETECTED ISSUES text is stored
            // as answer 1.
            mSession.Do("select {ROADSIDE INSPECTION REPORT}", "type {DETECTED ISSUES} Mirror loose", "tap {(CONFIRM)}");

            Assert.Contains("toast: Roadside inspection report successfully submitted", mSession.Screen);
            Assert.Equal("Mirror loose", Response(Assert.Single(StoredChecklists), 1));
        }

        [Fact]
        public void AGeneralPhotoIsKeptWithTheChecklistAndUploaded()
        {
            // The icon button opens the TAKE A PHOTO choices, and the photo taken is kept in the
            // active checklist's GeneralPhotos until submit.
            mSession.Do("select {ROADSIDE INSPECTION REPORT}", "tap {<icon f030>}");
            Assert.Contains("TAKE A PHOTO...", mSession.Screen);

            mSession.Do("tap {TAKE A PHOTO...+2}", "tap {CAMERA.png}", "type {ADD A COMMENT} Mirror", "tap {(DONE)}");
            Assert.Single(App.Api.ActiveChecklist.GeneralPhotos);
            mSession.Do("tap {(CONFIRM)}");

            JsonNode lGeneral = Assert.Single(Assert.Single(StoredChecklists)["GeneralPhotos"].AsArray());
            Assert.Equal("Mirror", (string)lGeneral["Name"]);
            Assert.Equal((string)lGeneral["PhotoGuid"], (string)Assert.Single(StoredPhotos)["PhotoGuid"]);
            // Reading the stored check back through GetChecklist with true returns the general
            // photo with its original bytes.
            ChecklistModel lBack = App.Api.GetChecklist((int)Assert.Single(StoredChecklists)["ID"], true).Result;
            Assert.Equal(Pictures.Png(64, 48), lBack.GeneralPhotos.Single().Photo);
        }

        [Fact]
        public void BodyworkDefectsAreMarkedTypedAndPhotographed()
        {
            mSession.Do("select {VEHICLE CHECK}");
            AnswerFirstPage();
            // A tap at 170,120 on the bodywork picture offers the defect types. After DENT is
            // chosen, a tap at 20,120 opens no dialog.
            mSession.Do("tap {(NEXT)}", "type {Fuel level+1} 50", "tap {(NEXT)}", "tap {picture} 170 120");
            Assert.Contains("<DENT> <SCRATCH> <CRACK> <CANCEL>", mSession.Screen);
            mSession.Do("answer DENT", "tap {picture} 20 120");
            Assert.DoesNotContain("-- dialog", mSession.Screen);
            Assert.Contains("1. DENT", mSession.Screen);

            // Cancelling the type choice adds nothing, so question 11 keeps a single defect.
            mSession.Do("tap {picture} 100 100", "answer CANCEL");
            Assert.DoesNotContain("2. ", mSession.Screen);
            Assert.Single(App.Api.ActiveChecklist.Answers.First(x => x.Question == 11).Defects);

            // Tapping the listed defect opens the photo prompt, and the photo taken is kept on
            // that DefectModel along with its name.
            mSession.Do("tap {1. DENT+1}");
            Assert.Contains("TAKE PICTURE OF DEFECT...", mSession.Screen);
            mSession.Do("tap {BODYWORK+1}", "tap {CAMERA.png}", "tap {(DONE)}");
            DefectModel lDefect = App.Api.ActiveChecklist.Answers.First(x => x.Question == 11).Defects.Single();
            Assert.Equal("DENT", lDefect.Name);
            Assert.NotNull(lDefect.Photo);
        }

        [Fact]
        public void ATrailerCheckUsesTheChosenTrailersTemplate()
        {
            mSession.Do("select {TRAILER CHECK}");
            Assert.Contains("SELECT TRAILER", mSession.Screen);

            mSession.Do("select {TR 0001}", "tap {(Select)}");

            Assert.Contains("Coupling secure", mSession.Screen);
            // The chosen trailer becomes the checklist's Vehicle, ID 3 in the seed, and its
            // template supplies the questions.
            Assert.Equal(3, App.Api.ActiveChecklist.Vehicle);
        }

        [Fact]
        public void ACompletedCheckIsShownReadOnlyWithItsPhotos()
        {
            // Submits a trailer check so that the completed list has an entry for TR 0001.
            mSession.Do("select {TRAILER CHECK}", "select {TR 0001}", "tap {(Select)}", "tap {Coupling secure+1}", "tap {Tyres+1}", "tap {(CONFIRM)}");

            mSession.Do("menu", "select {COMPLETED TRAILER CHECKS}", "select {TR 0001}", "tap {(Select)}");
            Assert.Contains("TR 0001", mSession.Screen);
            mSession.Do("select {TR 0001}");

            // The read-only title carries today's date as dd/MM/yyyy, so this passes only when
            // submitting and viewing fall on the same day.
            Assert.Contains("TRAILER CHECK " + DateTime.Now.ToString("dd/MM/yyyy"), mSession.Screen);
            Assert.True(App.Api.ActiveChecklist.IsReadOnly);
            Assert.Contains("(DONE)", mSession.Screen);
            // DONE on a read-only check returns to the completed checks list.
            mSession.Do("tap {(DONE)}");
            Assert.IsType<CompletedChecklistsPage>(((NavigationPage)((LandingPage)Application.Current.MainPage).Detail).CurrentPage);
        }

        [Fact]
        public void LeavingAnUnfinishedCheckAsksFirst()
        {
            // Leaving through the menu while a check is open asks first, and No keeps
            // ActiveChecklist. The back key asks the same question, and Yes clears the checklist.
            mSession.Do("select {VEHICLE CHECK}", "menu", "select {MESSAGING}");
            Assert.Contains("-- dialog: This will abort the current checklist. Are you sure?", mSession.Screen);
            mSession.Do("answer No");
            Assert.NotNull(App.Api.ActiveChecklist);

            mSession.Do("back");
            Assert.Contains("-- dialog: This will abort the current checklist. Are you sure?", mSession.Screen);
            mSession.Do("answer Yes");
            Assert.Null(App.Api.ActiveChecklist);
        }
    }
}
