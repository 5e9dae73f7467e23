/*
 * Lets a driver write a message, either a new one to a recipient chosen from a picker or a reply
 * inside an existing thread whose history is shown above the input box. Both constructors call
 * LoadPage, which fills the picker or the recipient label and, for an existing thread, calls
 * LoadThread to render the history into stkMessage. Send_Clicked checks the text and recipient,
 * sends through App.Api.SendMessage, and then either closes the modal or reloads the thread. The
 * mThread field is the shared state: null means a new message, and non-null means a reply in that
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Essentials;
using DriverApp.Models;
using GalaSoft.MvvmLight.Messaging;
using Application = Xamarin.Forms.Application;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagePage : ContentPage
    {
        /// <summary>
        /// Raised only by LPage_MessageSent, with null event arguments, just before the modal is
        /// popped.
        /// </summary>
        public event EventHandler MessageSent;

        // Variables
        ThreadModel mThread;

        #region Constructors

        /// <summary>
        /// Opens the page for a new message, with the picker holding a placeholder followed by
        /// every recipient of the active login.
        /// </summary>
        public MessagePage()
        {
            InitializeComponent();

            LoadPage(null, false, 0);
        }

        /// <summary>
        /// When ReplyThread is above zero, the picker is shown instead of the history, but mThread
        /// is still set, so sending takes the thread branch.
        /// </summary>
        public MessagePage(ThreadModel Thread, bool Reply = false, int ReplyThread = 0)  
        {
            InitializeComponent();

            LoadPage(Thread, Reply, ReplyThread);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method to load the message page. Loads any current messages in the thread.
        /// </summary>
        private async void LoadPage(ThreadModel Thread=null, bool Reply = false, int ReplyThread = 0)
        {
            // Serves as the picker's item source, or as the lookup list for the recipient label's
            // name.
            List<BaseModel> oRecipients = new List<BaseModel>();

            try
            {
                // IOS Set Safe Area
                this.On<iOS>().SetUseSafeArea(true);

                // Setup message recipients
                if (Thread != null)
                {
                    // This is the only place mThread is set, which is what later makes
                    // Send_Clicked reply in this thread.
                    mThread = Thread;

                    // Add original user
                    BaseModel oUser = App.Api.ActiveLogin.Recipients.Find(x => x.ID == Thread.AdminID);
                    // If the thread's admin is not among the login's recipients, the list stays
                    // empty, so no name is appended to the label.
                    if(oUser != null)
                        oRecipients.Add(oUser);
                }
                else
                {
                    // new thread
                    oRecipients.Add(new BaseModel { ID = 0, Name = "Select message recipient" });
                    // The placeholder has ID 0 and sits at index 0, and Send_Clicked rejects ID 0,
                    // so the user must pick a real recipient.
                    oRecipients.AddRange(App.Api.ActiveLogin.Recipients);
                }
               
                // For example, Thread set and ReplyThread 0 shows the history, while Thread set
                // and ReplyThread 3 shows a picker holding only the thread's admin.
                if(Thread == null || ReplyThread > 0)
                {
                    // New Message
                    lblRecipient.IsVisible = false;
                    cmbRecipient.IsVisible = true;
                                        
                    cmbRecipient.ItemsSource = oRecipients;
                    // Selects the placeholder for a new message, or the single original user in
                    // the reply-picker case.
                    cmbRecipient.SelectedIndex = 0;
                }
                else
                {
                    // Thread id selected.. will need to show messages.
                    cmbRecipient.IsVisible = false;
                    lblRecipient.IsVisible = true;

                    var oMessageWith = oRecipients.Find(x => x.ID == Thread.AdminID);
                    // Appends to whatever text the label already holds instead of replacing it.
                    if(oMessageWith != null)
                        lblRecipient.Text += oMessageWith.FriendlyName;

                    await LoadThread(Thread);
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Rebuilds the visible history from the API, two labels per message, scrolls to the newest
        /// one and clears the input box; Send_Clicked calls it again after a successful reply.
        /// </summary>
        private async Task LoadThread(ThreadModel Thread)
        {
            List<MessageModel> oMessages = null;

            try
            {
                // Clearing first keeps a reload after sending from duplicating the earlier
                // messages.
                stkMessage.Children.Clear();

                // A thread ID of zero or less skips the API call, leaving the history empty.
                if(Thread.ID > 0)
                    oMessages = await App.Api.GetMessageThread(Thread);

                if(oMessages != null)
                {
                    foreach(MessageModel oMessage in oMessages)
                    {
                        // Sent date/time
                        Label lblSentAt = new Label
                        {
                            Text = oMessage.Name + ", " + oMessage.SentAt.ToString("dd/MM/yy HH:mm"),
                            TextColor = Color.FromHex("BFBFBF"),
                            FontSize = 11,
                        };
                        // Direction 0 is placed at the End side and any other value at the Start
                        // side, so the two parties appear on opposite sides.
                        if(oMessage.Direction == 0)
                            lblSentAt.HorizontalOptions = LayoutOptions.End;
                        else
                            lblSentAt.HorizontalOptions = LayoutOptions.Start;
                        stkMessage.Children.Add(lblSentAt);

                        // Text
                        Label lblMessage = new Label
                        {
                            Text = oMessage.Message,
                            Margin = new Thickness(0, 0, 0, 20),
                            FontSize = 12,
                        };

                        if (oMessage.Direction == 0)
                            lblMessage.HorizontalOptions = LayoutOptions.End;
                        else
                            lblMessage.HorizontalOptions = LayoutOptions.Start;
                        stkMessage.Children.Add(lblMessage);
                    }

                    // Jumps to the last label without animation so the newest message is in view.
                    if (stkMessage.Children.Count > 0)
                        await scrMessage.ScrollToAsync(stkMessage.Children[stkMessage.Children.Count - 1], ScrollToPosition.End, false);
                }

                // This runs even when nothing was loaded, so after a reply the sent text is
                // cleared.
                txtMessage.Text = "";
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Closes the top modal page without sending anything.
        /// </summary>
        private async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {
            MessageModel oMessage = new MessageModel();
            int iResult = 0;
            BaseModel oRecipient;

            try
            {
                // The running activity indicator doubles as a guard, so a second tap while a send
                // is in progress does nothing.
                if (!actBusy.IsRunning)
                {
                    actBusy.IsRunning = true;

                    // Check for text
                    if(string.IsNullOrEmpty(txtMessage.Text))
                    {
                        await Application.Current.MainPage.DisplayAlert("No Text", "Please enter some message text", "OK");
                        // The return still passes through finally, which stops the indicator.
                        return;
                    }

                    // Check for recipient if not a reply
                    if(mThread == null)
                    {
                        oRecipient = null;
                        if (cmbRecipient.SelectedItem is BaseModel)
                            oRecipient = (BaseModel)cmbRecipient.SelectedItem;

                        // The placeholder's ID of 0 fails this check, as does a null or
                        // non-BaseModel selection.
                        if(oRecipient != null && oRecipient.ID > 0)
                        {
                            oMessage.Thread = 0;
                            oMessage.Driver = App.Api.ActiveLogin.ID;
                            oMessage.Admin = oRecipient.ID;
                            oMessage.Name = oRecipient.Name;
                            oMessage.SentAt = DateTime.Now;
                            oMessage.Message = txtMessage.Text;

                            // On this new-thread path the result is not examined, and the modal
                            // closes after the call returns.
                            iResult = await App.Api.SendMessage(oMessage);

                            await Application.Current.MainPage.Navigation.PopModalAsync();
                        }
                        else
                        {
                            await Application.Current.MainPage.DisplayAlert("No Recipient", "Please select who the message is being sent to", "OK");
                            return;
                        }
                    }
                    else
                    {
                        // thread
                        oMessage.Thread = mThread.ID;
                        oMessage.Admin = mThread.AdminID;
                        oMessage.Driver = App.Api.ActiveLogin.ID;
                        oMessage.Message = txtMessage.Text;
                        oMessage.SentAt = DateTime.Now;

                        iResult = await App.Api.SendMessage(oMessage);
                        // A positive result is taken as the thread ID; for example, a return of 57
                        // sets mThread.ID to 57, so the reload and later replies use thread 57.
                        if (iResult > 0)
                        {
                            // Refresh the thread
                            mThread.ID = iResult;
                            await LoadThread(mThread);
                        }
                        else
                        {
                            // A result of zero or less clears the input and closes the page
                            // instead of reloading.
                            txtMessage.Text = "";
                            await Application.Current.MainPage.Navigation.PopModalAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Always resets the busy state, including after validation returns and caught
                // exceptions.
                actBusy.IsRunning = false;
            }
        }

        /// <summary>
        /// Re-raises MessageSent from this page and then closes it.
        /// </summary>
        private async void LPage_MessageSent(object sender, EventArgs e)
        {
            if (MessageSent != null)
                MessageSent(this, null);

            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Empty handler with no work done on appearing.
        /// </summary>
        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
        }

        #endregion

    }
}
