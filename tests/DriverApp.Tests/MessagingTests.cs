/*
 * Covers messaging from the landing page: reading and answering a thread, starting a thread with a
 * chosen office, a message page opened with no thread, inbox and sent items fetched straight from
 * the API, and the back key. Each test starts from the landing page prepared by OnTheLandingPage,
 * which supplies mSession.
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
    public class MessagingTests : OnTheLandingPage
    {
        [Fact]
        public void AThreadIsReadAndAnswered()
        {
            // The unread thread's sender is shown between bold markers. After the reply the sender
            // shows plain, and every stored message in the thread is marked read.
            Assert.Contains("row: **Office** | Please check the tyre pressures today", mSession.Do("select {MESSAGING}"));

            mSession.Do("select {Office}");
            Assert.Contains("Office, 18/12/26 07:45\nPlease check the tyre pressures today", mSession.Screen);
            // SEND with empty text opens a dialog instead of sending.
            Assert.Contains("-- dialog: No Text / Please enter some message text", mSession.Do("tap {(SEND)}"));
            mSession.Do("answer OK", "type {Write a message} Will do", "tap {(SEND)}");

            Assert.Contains("toast: Message successfully sent", mSession.Screen);
            Assert.Contains("Ann Driver, " + DateTime.Now.ToString("dd/MM/yy"), mSession.Screen);
            Assert.Contains("Will do", mSession.Screen);
            Assert.All(mSession.Stored("Threads")[0]["Messages"].AsArray(), x => Assert.True((bool)x["IsRead"]));
            Assert.Contains("row: Office | Please check", mSession.Do("tap {(CANCEL)}"));
        }

        [Fact]
        public void ANewMessageOpensAThreadWithTheChosenOffice()
        {
            mSession.Do("select {MESSAGING}", "tap {<icon f4a8>}");
            Assert.Contains("Send to...", mSession.Screen);

            mSession.Do("select {row: Workshop}", "type {Write a message} Brake light out", "tap {(SEND)}");

            JsonNode lThread = mSession.Stored("Threads").Single(x => (int)x["AdminID"] == 2);
            Assert.Equal("Brake light out", (string)lThread["Messages"][0]["Message"]);
            // The wait gives the thread list time to show the new Workshop thread after the page
            // is cancelled.
            mSession.Do("tap {(CANCEL)}", "wait 5.5");
            Assert.Contains("row: Workshop | Brake light out", mSession.Screen);
        }

        [Fact]
        public void AMessagePageWithoutAThreadWantsARecipient()
        {
            // The page is pushed on the UI thread with no thread, so it shows a recipient picker
            // whose entry 0 is a prompt. SEND without a pick opens a No Recipient dialog.
            mSession.Phone.Thread.Invoke(() => Application.Current.MainPage.Navigation.PushModalAsync(new MessagePage()));

            mSession.Do("show");
            Assert.Contains("0 Select message recipient* | 1 Office | 2 Workshop", mSession.Screen);
            mSession.Do("type {Write a message} Hello", "tap {(SEND)}");
            Assert.Contains("-- dialog: No Recipient", mSession.Screen);

            mSession.Do("answer OK", "type {picker} 1", "tap {(SEND)}");
            Assert.Contains(mSession.Stored("Threads"), x => (int)x["AdminID"] == 1 && (string)x["Messages"][0]["Message"] == "Hello");
        }

        [Fact]
        public void TheInboxAndSentItemsComeFromTheServer()
        {
            // GetInbox and GetSentItems return true on success and fill Inbox and SentItems from
            // the server's seed.
            Assert.True(App.Api.GetInbox().Result);
            Assert.True(App.Api.GetSentItems().Result);

            Assert.Equal("Please check the tyre pressures today", Assert.Single(App.Api.Inbox).Message);
            Assert.Equal("Van is back at the depot", Assert.Single(App.Api.SentItems).Message);
            Assert.Equal("Office", App.Api.Inbox[0].Name);
        }

        [Fact]
        public void BackOnMessagingGoesHome()
        {
            mSession.Do("select {MESSAGING}", "back");

            Assert.IsType<LandingPageDetail>(((NavigationPage)((LandingPage)Application.Current.MainPage).Detail).CurrentPage);
        }
    }
}
