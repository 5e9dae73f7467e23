/*
 * Opens pages and controls directly and drives them with the same scripted commands used on the
 * app screens. Push creates a page on the phone's UI thread, pushes it modally, then issues show
 * so the screen text is current before any assert. Host wraps a view in a ContentPage through Push
 * and returns the view. Handlers are attached to each page's events inside the creating lambda so
 * results can be captured, and the control tests read back the answer object each control was
 * built with.
 */
using System;
using System.IO;
using DriverApp.Models;
using Xamarin.Forms;
using Xunit;

namespace DriverApp.Tests
{
    /// <summary>Pages and controls that no screen of the app opens, each shown the way a caller would show it.</summary>
    public class StandalonePageTests : OnTheLandingPage
    {
        T Push<T>(Func<T> Create) where T : Page
        {
            T lPage = mSession.Phone.Thread.Invoke(() =>
            {
                T lNew = Create();
                Application.Current.MainPage.Navigation.PushModalAsync(lNew);
                return lNew;
            });
            mSession.Do("show");
            return lPage;
        }

        /// <summary>
        /// The as cast cannot yield null here, because the content is the T that Create returned.
        /// </summary>
        T Host<T>(Func<T> Create) where T : View => Push(() => new ContentPage { Content = Create() }).Content as T;

        [Fact]
        public void TheSignaturePageHandsOverTheStrokesAndBackCloses()
        {
            SignatureModel lSigned = null;
            Push(() => { var lPage = new SignaturePage(); lPage.SignatureAdded += x => lSigned = x; return lPage; });

            mSession.Do("draw {touch area} 5,5 20,20 40,10", "draw {touch area} 50,50 60,60", "tap {(CONFIRM)}");

            // Two strokes give two lines of 3 and 2 points. CONFIRM both raises SignatureAdded and
            // closes the page, and BACK closes it as well.
            Assert.Equal(new[] { 3, 2 }, lSigned.Lines.ConvertAll(x => x.Points.Count));
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
            Push(() => new SignaturePage());
            mSession.Do("tap {(BACK)}");
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void ThePhotoRequiredPageNamesTheQuestionAndIsDismissedByAPhotoOrCancel()
        {
            string lCamera = Path.Combine(mSession.Storage, "camera.png");
            File.WriteAllBytes(lCamera, Pictures.Png(8, 8));
            Environment.SetEnvironmentVariable("DRIVERAPP_CAMERA", lCamera);
            mSession.Do("select {VEHICLE CHECK}");
            VCQuestion lQuestion = App.Api.ActiveChecklist.Template.Pages[0].Sections[1].Questions[0];
            VCAnswer lAnswer = App.Api.ActiveChecklist.Answers.Find(x => x.Question == lQuestion.ID);
            bool? lCancelled = null;
            // Each Open pushes a fresh page. The Dismissed handler records the cancel flag and
            // pops the page itself.
            PhotoRequiredPage Open() => Push(() =>
            {
                var lPage = new PhotoRequiredPage(lQuestion, lAnswer);
                lPage.Dismissed += (_, x) => { lCancelled = x; Application.Current.MainPage.Navigation.PopModalAsync(); };
                return lPage;
            });
            Open();
            Assert.Contains("Based on your response to question 'Off Side Front', a photo of the subject is now required.", mSession.Screen);

            mSession.Do("tap {(TAKE PHOTO)}", "tap {CAMERA.png}");
            // Cleared at once so that later code does not pick up this camera file, since the
            // variable belongs to the whole process.
            Environment.SetEnvironmentVariable("DRIVERAPP_CAMERA", null);

            // Taking a photo dismisses with false and stores the photo on the answer, while CANCEL
            // dismisses with true.
            Assert.False(lCancelled);
            Assert.NotNull(lAnswer.Photo);
            Open();
            mSession.Do("tap {(CANCEL)}");
            Assert.True(lCancelled);
        }

        [Fact]
        public void TheDefectPageWantsADescription()
        {
            string lDefect = null;
            Push(() => { var lPage = new DefectPage(new DefectModel()); lPage.Dismissed += (x, _) => lDefect = x; return lPage; });

            // CONFIRM with no text gives an error toast. With text, Dismissed hands over the
            // description and the page closes.
            Assert.Contains("toast: Error Occcured: Please describe the defect", mSession.Do("tap {(CONFIRM)}"));
            mSession.Do("type {: } Dent in door", "tap {(CONFIRM)}");

            Assert.Equal("Dent in door", lDefect);
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void TheAttachmentsPageListsTheGeneralPhotos()
        {
            mSession.Do("select {ROADSIDE INSPECTION REPORT}");
            // A general photo added straight to the active checklist shows on the attachments page
            // under its Name.
            App.Api.ActiveChecklist.GeneralPhotos.Add(new GeneralPhotoModel { Name = "Mirror", Photo = Pictures.Png(8, 8) });

            Push(() => new AttachmentsPage());
            Assert.Contains("row: Mirror", mSession.Screen);

            mSession.Do("tap {(CLOSE)}");
            Assert.Empty(Application.Current.MainPage.Navigation.ModalStack);
        }

        [Fact]
        public void TheAccidentDetailPageBuildsItsLayout()
        {
            Assert.NotNull(Push(() => new AccidentDetail()).Content);
        }

        [Fact]
        public void TheSignatureControlKeepsTheSignatureAsItsAnswer()
        {
            var lAnswer = new VCAnswer();
            VCSignatureControl lControl = Host(() => new VCSignatureControl(false, lAnswer));
            // Layout checks: the second child sits to the right of the first, and the third sits
            // below the second.
            Assert.True(lControl.Children[1].Bounds.Left >= lControl.Children[0].Bounds.Right);
            Assert.True(lControl.Children[2].Bounds.Top >= lControl.Children[1].Bounds.Bottom);

            mSession.Do("tap {(SIGN)}", "draw {touch area} 5,5 25,25", "tap {(CONFIRM)}");

            // The drawn signature is stored in Response as JSON that deserializes to a
            // SignatureModel with one line. Built with true, the control shows SIGN disabled.
            Assert.Contains("\"Points\"", lAnswer.Response.ToString());
            Assert.Single(Newtonsoft.Json.JsonConvert.DeserializeObject<SignatureModel>(lAnswer.Response.ToString()).Lines);
            Host(() => new VCSignatureControl(true, lAnswer));
            Assert.Contains("(SIGN) disabled", mSession.Screen);
        }

        [Fact]
        public void TheSwitchListAnswersOneValueOrBitFlags()
        {
            var lAnswer = new VCAnswer();
            VCSwitchList lList = Host(() => new VCSwitchList(false, lAnswer));
            // Values 1, 2 and 4 act as bit flags. Switching on items 1 and 3 gives 1 + 4 = 5, and
            // turning item 1 off leaves 4.
            mSession.Phone.Thread.Invoke(() => { lList.Add("A", 1); lList.Add("B", 2); lList.Add("C", 4); return true; });

            mSession.Do("show", "type 1 on", "type 3 on");
            Assert.True(lList.Children[1].Bounds.Left >= lList.Children[0].Bounds.Right);
            Assert.Equal(5, lAnswer.Response);
            mSession.Do("type 1 off");
            Assert.Equal(4, lAnswer.Response);

            // With MutuallyExclusive set, switching item 2 on replaces the value with 2 and turns
            // the other switches off. Turning it off gives 0.
            lList.MutuallyExclusive = true;
            mSession.Do("type 2 on");
            Assert.Equal(2, lAnswer.Response);
            Assert.Contains("[1] switch: off\nA\n[2] switch: on\nB\n[3] switch: off", mSession.Screen);
            mSession.Do("type 2 off");
            Assert.Equal(0, lAnswer.Response);
        }

        [Fact]
        public void TheSwitchControlAnswersOneForOnAndTwoForOff()
        {
            // Response 1 shows the switch on. Off stores 2 and on stores 1, and a read-only copy
            // shows the same state.
            var lAnswer = Newtonsoft.Json.JsonConvert.DeserializeObject<VCAnswer>("{\"Response\":1}");
            VCSwitchControl lControl = Host(() => new VCSwitchControl(false, lAnswer));
            Assert.Contains("switch: on", mSession.Screen);
            Assert.True(lControl.Children[1].Bounds.Left >= lControl.Children[0].Bounds.Right);

            mSession.Do("type {switch} off");
            Assert.Equal(2, lAnswer.Response);
            mSession.Do("type {switch} on");
            Assert.Equal(1, lAnswer.Response);
            Host(() => new VCSwitchControl(true, lAnswer));
            Assert.Contains("\nswitch: on", mSession.Screen);
        }

        [Fact]
        public void TheOnOffControlCyclesEmptyTickCross()
        {
            var lAnswer = Newtonsoft.Json.JsonConvert.DeserializeObject<VCAnswer>("{\"Response\":1}");
            Host(() => new VCOnOffControl(false, lAnswer));
            Assert.Contains("Tick.png", mSession.Screen);

            // Starting from 1, which shows the tick, each tap moves 1 to 2, 2 to 0 and 0 back to
            // 1.
            mSession.Do("tap {(tap)}");
            Assert.Equal(2, lAnswer.Response);
            mSession.Do("tap {(tap)}");
            Assert.Equal(0, lAnswer.Response);
            mSession.Do("tap {(tap)}");
            Assert.Equal(1, lAnswer.Response);
        }

        [Fact]
        public void TheTimePickerLineKeepsItsNullableTimeInStep()
        {
            VCTimePickerLine lPicker = Host(() => new VCTimePickerLine());
            Assert.Null(lPicker.NullableTime);

            // NullableTime starts null, and typing into the time picker sets it to the matching
            // TimeSpan.
            mSession.Do("type {time} 14:25");

            Assert.Equal(new TimeSpan(14, 25, 0), lPicker.NullableTime);
        }
    }
}
