/*
 * Shows the driver's message threads and a recipient picker. Tapping a thread opens it in a modal
 * MessagePage, marks it read, refetches the threads and rebinds the list. While the page is
 * showing, it listens for LandingPage's InboxRetrieved event so the inbox list is rebound whenever
 * that event fires. Picking a recipient reopens the existing thread for that recipient or starts a
 * new one.
 */
using System;
using System.Collections.Generic;
using DriverApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;

namespace DriverApp
{
    public partial class MessagingDetail : ContentPage
    {
        public MessagingDetail()
        {
            InitializeComponent();
            // This subscription is removed only by the finalizer below.
            App.Api.OnMessageSent += Api_OnMessageSent;
            LoadPage();
        }

        ~MessagingDetail()
        {
            App.Api.OnMessageSent -= Api_OnMessageSent;
        }

        /// <summary>
        /// Returning true consumes the back press, so this page never pops itself. When LandingPage
        /// is the main page, its Home method is called instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Application.Current.MainPage is LandingPage)
            {
                ((LandingPage)Application.Current.MainPage).Home();
            }
            return true;
        }

        public void LoadPage()
        {
            // Each view gets its own recognizer instance so that each tap reaches its own handler.
            TapGestureRecognizer lTapper = new TapGestureRecognizer();
            try
            {
#pragma warning disable
                On<iOS>().SetUseSafeArea(true);
#pragma warning restore

                #region Toggles
                lTapper.Tapped += Inbox_Tapped;
                lblInbox.GestureRecognizers.Add(lTapper);
                lTapper = new TapGestureRecognizer();
                lTapper.Tapped += Sent_Tapped;
                lblSent.GestureRecognizers.Add(lTapper);
                lTapper = new TapGestureRecognizer();
                lTapper.Tapped += New_Tapped;
                imgNew.GestureRecognizers.Add(lTapper);
                #endregion

                lvwInbox.ItemsSource = App.Api.MessageThreads;
                lvwRecipients.ItemsSource = App.Api.ActiveLogin.Recipients;
            }
            catch (Exception e)
            {

            }
        }

        private void Api_OnMessageSent(object sender,EventArgs e)
        {

        }


        private void New_Tapped(object sender, EventArgs e)
        {
            if (frmRecipients.IsVisible)
            {
                frmRecipients.IsVisible = false;
            }
            else
            {
                frmRecipients.IsVisible = true;
            }
        }
        private void Sent_Tapped(object sender, EventArgs e)
        {
            // Moving boxActive to column 1 marks the Sent tab. Hiding the inbox list is the only
            // content change made here.
            Grid.SetColumn(boxActive, 1);
            lvwInbox.IsVisible = false;
        }

        private void Inbox_Tapped(object sender, EventArgs e)
        {
            Grid.SetColumn(boxActive, 0);
            lvwInbox.IsVisible = true;
        }

        private async void NewMessage(ThreadModel Thread = null)
        {
            MessagePage p = new MessagePage(Thread, false, 0);
            // The modal is pushed on the main page's navigation stack, not on this page's.
            await Application.Current.MainPage.Navigation.PushModalAsync(p);
        }


        private void ContentPage_Appearing(object sender, EventArgs e)
        {
            // Subscribing here and unsubscribing on Disappearing keeps the handler from being
            // attached twice across repeated appearances.
            if (Application.Current.MainPage is LandingPage)
            {
                ((LandingPage)Application.Current.MainPage).InboxRetrieved += MessagingDetail_InboxRetrieved;
            }
        }

        private void MessagingDetail_InboxRetrieved(object sender, EventArgs e)
        {
            try
            {
                // Clearing ItemsSource first forces the ListView to rebind even though the same
                // collection instance is assigned again.
                lvwInbox.ItemsSource = null;
                lvwInbox.ItemsSource = App.Api.MessageThreads;
            }
            catch (Exception int_ex)
            {

            }
        }

        private void ContentPage_Disappearing(object sender, EventArgs e)
        {
            if (Application.Current.MainPage is LandingPage)
            {
                ((LandingPage)Application.Current.MainPage).InboxRetrieved -= MessagingDetail_InboxRetrieved;
            }
        }

        private async void lvwInbox_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (lvwInbox.SelectedItem is ThreadModel)
                {
                    ThreadModel lThread = (ThreadModel)lvwInbox.SelectedItem;
                    MessagePage p = new MessagePage(lThread, true, 0);
                    await Application.Current.MainPage.Navigation.PushModalAsync(p);
                    // PushModalAsync completes once the modal is shown, so the thread is marked
                    // read right after it opens. The list is rebound only if both the read call
                    // and the refetch return true.
                    if (await App.Api.ReadMessage(lThread.ID))
                    {
                        if (await App.Api.GetThreads())
                        {
                            lvwInbox.ItemsSource = null;
                            lvwInbox.ItemsSource = App.Api.MessageThreads;
                        }
                    }
                }
                // Clearing the selection lets the same thread be tapped again. It also raises this
                // handler once more, where the type check then skips all work.
                lvwInbox.SelectedItem = null;
            }
            catch (Exception int_ex)
            {

            }
        }

        private void lvwRecipients_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            frmRecipients.IsVisible = false;
            if (lvwRecipients.SelectedItem is DriverApp.Models.BaseModel)
            {
                DriverApp.Models.BaseModel lRecipient = (DriverApp.Models.BaseModel)lvwRecipients.SelectedItem;
                // A thread opens only when ItemsSource is a List<ThreadModel>. For any other
                // collection type nothing happens.
                if (lvwInbox.ItemsSource is List<ThreadModel>)
                {
                    // With a recipient ID of 7, a thread with AdminID 7 is reused. If none exists,
                    // a new ThreadModel with AdminID 7 is created.
                    ThreadModel lThread = ((List<ThreadModel>)lvwInbox.ItemsSource).Find(x => x.AdminID == lRecipient.ID);
                    if (lThread == null)
                    {
                        lThread = new ThreadModel() { AdminID = lRecipient.ID };
                    }
                    NewMessage(lThread);
                }
            }
            lvwRecipients.SelectedItem = null;
        }
    }
}
