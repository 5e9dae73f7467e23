/*
 * Drives one checklist on screen, taking its state from App.Api.ActiveChecklist and showing it in
 * one of three modes: the questions of the current template page, a photo-and-comment capture
 * screen, or a signature pad. LoadPage rebuilds the scrolling content for the current Mode. The
 * Next and Previous handlers validate answers, move the checklist's page index, and switch modes
 * before reloading. A photo request records its target on the active checklist (general photo,
 * question answer or defect), and the photo handlers and the comment box then read that target
 * back. Signature strokes come from the canvas through the bound gesture commands into mSig and
 * are stored on the checklist when Next is pressed in Signature mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DriverApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChecklistPage : ContentPage
    {
        /// <summary>
        /// Container for the rows of the current view; LoadPage empties it and then replaces it
        /// with a fresh grid on every load, which is then set as the scroll view's content.
        /// </summary>
        Grid mChecklist = new Grid() { Margin = new Thickness(0, 0, 0, 0), Padding = new Thickness(0,0,0,0) };
        /// <summary>
        /// Template page currently shown, taken from the checklist's page index in Default mode;
        /// Next validation and section photo requests both look up questions through it.
        /// </summary>
        VCPage mPage = null;
        /// <summary>
        /// Image inside the photo frame in Photo mode; the photo-taken handler creates one if it is
        /// still null before showing the new picture.
        /// </summary>
        Image mPhoto = null;
        /// <summary>
        /// Comment box of the Photo screen; its text becomes the general photo's name, the defect
        /// comment or the answer name when Next is pressed in Photo mode.
        /// </summary>
        CMTextArea mText;
        ChecklistMode mMode = ChecklistMode.Default;
        /// <summary>
        /// Signature being drawn, created lazily on the first press on the canvas and copied onto
        /// the checklist when Next is pressed in Signature mode.
        /// </summary>
        SignatureModel mSig = null;
        CMCanvas mCanvas = null;
        bool mLandscape = false;
        /// <summary>
        /// True when the loaded checklist already has an ID above zero; it then opens without the
        /// photo button, shows its check time in the title, and finishes without submitting.
        /// </summary>
        bool mReadOnly = false;
        Frame mPhotoFrame = null;
        CMCameraPreview mPreview = null;

        /// <summary>
        /// Setting the mode also sets the landing page's gesture flag, so its gestures are off only
        /// in Signature mode and come back as soon as any other mode is set. The setter casts
        /// MainPage to LandingPage without a type check.
        /// </summary>
        ChecklistMode Mode
        {
            get { return mMode; }
            set
            {
                mMode = value;
                (Application.Current.MainPage as LandingPage).IsGestureEnabled = mMode != ChecklistMode.Signature;
            }
        }

        public event SignatureAddedHandler OrientationChanged;

        /// <summary>
        /// Builds the XAML controls, binds the signature canvas to this page, and runs the first
        /// load with Reload false so the one-time setup in LoadPage runs.
        /// </summary>
        public ChecklistPage(ChecklistEnum Form)
        {
            InitializeComponent();

            // With this page as the binding context, bindings on the signature canvas resolve
            // against this page's properties, such as the three gesture commands below.
            this.sigCanvas.BindingContext = this;

            LoadPage(false,Form);
        }

        /// <summary>
        /// Sends the hardware back button through the same path as the on-screen previous button;
        /// returning true stops the platform from popping the page itself.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Begin async operation here
            Previous_Clicked(this, null);

            return true;
        }

        /// <summary>
        /// Rebuilds the visible content from the active checklist for the current Mode. Reload
        /// false, used only by the constructor, also sets the safe area, read-only flag, title and
        /// tap handlers, which must be attached once so reloads do not add duplicate handlers.
        /// Nothing happens when there is no active checklist, and any exception is passed to
        /// App.Api.MessageHandler.
        /// </summary>
        void LoadPage(bool Reload = true, ChecklistEnum Form = ChecklistEnum.VehicleCheck)
        {
            ChecklistModel lCheck = App.Api.ActiveChecklist;
            List<VCQuestionControl> lQuestions = new List<VCQuestionControl>();
            VCAnswer lPhotoAnswer;
            // Section control of the current section while the rows are built.
            CMSectionControl lFrame = null;
            // Last section that has an image control; its defects are laid out after the content
            // is placed on screen.
            CMSectionControl lImageFrame = null;

            try
            {
                if (lCheck != null)
                {
                    if (!Reload)
                    {
                        Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

                        // A checklist with a positive ID is an existing record, so the page opens
                        // read-only.
                        mReadOnly = lCheck.ID > 0;

                        // remove top navbar
                        NavigationPage.SetHasNavigationBar(this, false);

                        // title
                        lblTitle.Text = App.Api.ActiveChecklist.Template.Name;
                        // For an existing record the title gets the check time, for example "Daily
                        // Check 05/03/2024 14:30" built from the template name and CheckedAt.
                        if (mReadOnly)
                            lblTitle.Text += " " + lCheck.CheckedAt.ToString("dd/MM/yyyy HH:mm");

                        // gesture recognizer for the menu
                        var tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += Menu_Tapped;
                        imgMenu.GestureRecognizers.Add(tapGestureRecognizer);

                        tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += Attachments_Tapped;
                        imgAttachments.GestureRecognizers.Add(tapGestureRecognizer);

                        tapGestureRecognizer = new TapGestureRecognizer();
                        tapGestureRecognizer.Tapped += ChecklistPhoto_Tapped;
                        this.imgPhoto.GestureRecognizers.Add(tapGestureRecognizer);
                    }

						// The general photo button is hidden for read-only checklists; Signature
						// mode hides it again further down.
						imgPhoto.IsVisible = !mReadOnly;

						mChecklist.Children.Clear();
                    mChecklist.RowDefinitions.Clear();
                    // A new grid is made on each load so no row definitions or children carry over
                    // from the previous mode or page.
                    mChecklist = new Grid() { Margin = new Thickness(0), Padding = new Thickness(0) };

                    // The signature frame is shown only by the Signature case; every other mode
                    // starts with the scroll view visible.
                    sigFrame.IsVisible = false;
                    scrMain.IsVisible = true;

                        switch (Mode)
                        {
                            // Default mode adds one Auto-height row per section of the current
                            // page. A section with an image control gets a Star row, and the last
                            // row is always made Star so it takes the remaining space. Example:
                            // three sections with an image control in the second give Auto, Star,
                            // Star.
                            case ChecklistMode.Default:

                                // vehicle check questions
                                mPage = lCheck.Template.Pages[lCheck.PageIndex];

                                for (int i = 0; i < mPage.Sections.Count; i++)
                                {
                                    mChecklist.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                                    VCSection lSection = mPage.Sections[i];

                                    lFrame = new CMSectionControl(mReadOnly, lSection);
                                    // Photo requests from a section go to LFrame_PhotoRequired,
                                    // which resolves the question on mPage and opens Photo mode.
                                    lFrame.PhotoRequired += LFrame_PhotoRequired;
                                    if (lFrame.HasImageControl)
                                    {
                                        lImageFrame = lFrame;
                                        mChecklist.RowDefinitions[i].Height = GridLength.Star;

                                        // Only sections with an image control report added
                                        // defects, which open the defect type sheet.
                                        lFrame.DefectAdded += LFrame_DefectAdded;
                                    }

                                    try
                                    {
                                        // An exception while adding a section to the grid is
                                        // swallowed, and the loop still sets that section's row.
                                        mChecklist.Children.Add(lFrame);
                                    }
                                    catch (Exception)
                                    {

                                    }

                                    Grid.SetRow(lFrame, i);
                                }

                                // Restores the two-button layout that Photo mode changes, with
                                // previous in column 0 and next in column 1.
                                Grid.SetColumnSpan(btnNext, 1);
                                Grid.SetColumnSpan(btnPrevious, 1);
                                Grid.SetColumn(btnNext, 1);

                                if (mChecklist.RowDefinitions.Count > 0)
                                    mChecklist.RowDefinitions[mChecklist.RowDefinitions.Count - 1].Height = GridLength.Star;

                                btnPrevious.IsVisible = true;
                                btnNext.IsVisible = true;

                                // On the first page the previous button cancels the whole
                                // checklist, as Previous_Clicked shows; on later pages it steps
                                // back one page.
                                if (App.Api.ActiveChecklist.PageIndex == 0)
                                    btnPrevious.Text = "CANCEL";
                                else
                                    btnPrevious.Text = "BACK";

                                // On the last page a new checklist (ID 0) shows CONFIRM and an
                                // existing one shows DONE; every other page shows NEXT.
                                if(App.Api.ActiveChecklist.IsLastPage && App.Api.ActiveChecklist.ID == 0)
                                    btnNext.Text = "CONFIRM";
                                else if (App.Api.ActiveChecklist.IsLastPage && App.Api.ActiveChecklist.ID > 0)
                                    btnNext.Text = "DONE";
                                else
                                    btnNext.Text = "NEXT";
                                break;

                            // Photo mode builds one framed grid with five rows: a 30-unit heading,
                            // a 40-unit question name, the photo filling the remaining height, a
                            // 100-unit camera button and a 100-unit comment box.
                            case ChecklistMode.Photo:

                                Frame lFrm = new Frame() { Margin = new Thickness(10,5,10,5), Padding = new Thickness(10,10,10,15), CornerRadius = 5 };

                                Grid lGrd = new Grid() { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };

                                // add rows to have a vertical split
                                lGrd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });

                                lGrd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });
                                lGrd.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
                                lGrd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100) });
                                lGrd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100) });

                                Label lLbl = new Label() { HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.Center };
                                // The heading appears only when the photo is for a question; a
                                // general photo leaves it empty and uses the second label instead.
                                lLbl.Text = lCheck.PhotoQuestion == null ? "" : "TAKE PICTURE OF DEFECT...";
                                lGrd.Children.Add(lLbl);
                                Grid.SetRow(lLbl, 0);

                                lLbl = new Label() { HorizontalOptions = LayoutOptions.Fill, HorizontalTextAlignment = TextAlignment.Center, FontSize = 12 };
                                lLbl.Text = lCheck.PhotoQuestion == null ? "TAKE A PHOTO..." : lCheck.PhotoQuestion.Name;
                                lGrd.Children.Add(lLbl);
                                Grid.SetRow(lLbl, 1);

                                // Round 100 by 100 box that acts as the camera button; a corner
                                // radius of 50 turns it into a circle.
                                BoxView lBox = new BoxView() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, WidthRequest = 100, HeightRequest = 100 };
                                lBox.SetDynamicResource(BackgroundColorProperty, "DarkPageColor");
                                lBox.CornerRadius = 50;

                                var tapGestureRecognizer = new TapGestureRecognizer();
                                tapGestureRecognizer.Tapped += TakePhoto_Tapped;
                                lBox.GestureRecognizers.Add(tapGestureRecognizer);

                            // The photo frame stays in a field because the photo-taken handler may
                            // need to give it a new image after this load.
                            mPhotoFrame = new Frame() { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, CornerRadius = 5, Padding=new Thickness(50,0,50,0) };
                            mPhotoFrame.SetDynamicResource(BackgroundColorProperty, "DarkPageColor");

                            mPhoto = new Image() { VerticalOptions = LayoutOptions.Fill };
                                // An earlier photo is shown again: for an Image question it comes
                                // from the pending defect, otherwise from the answer whose
                                // Question matches the photo question's ID.
                                if (lCheck.PhotoQuestion != null)
                                {
                                    if (lCheck.PhotoQuestion.QuestionType == QuestionTypeEnum.Image)
                                    {
                                        if (App.Api.ActiveChecklist.PhotoDefect.Photo != null)
                                            mPhoto.Source = ImageSource.FromStream(() => new MemoryStream(App.Api.ActiveChecklist.PhotoDefect.Photo));

                                    }
                                    else
                                    {
                                        lPhotoAnswer = lCheck.Answers.Find(x => x.Question == lCheck.PhotoQuestion.ID);

                                        if (lPhotoAnswer != null && lPhotoAnswer.Photo != null)
                                            mPhoto.Source = ImageSource.FromStream(() => new MemoryStream(lPhotoAnswer.Photo));
                                    }
                                }

                            mPhotoFrame.Content = mPhoto;

                            lGrd.Children.Add(mPhotoFrame);
                                Grid.SetRow(mPhotoFrame, 2);

                                lGrd.Children.Add(lBox);
                                Grid.SetRow(lBox, 3);

                                // Icon label drawn in the FontAwesomePro resource font over the
                                // round box; it shares the same tap recognizer, so tapping either
                                // one starts the camera.
                                Label lBtn = new Label() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Text = "\uf030", FontSize=40 };
                                lBtn.SetDynamicResource(Label.TextColorProperty, "TextColor");
                                lBtn.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomePro");
                                lBtn.GestureRecognizers.Add(tapGestureRecognizer);
                                lGrd.Children.Add(lBtn);
                                Grid.SetRow(lBtn, 3);
                                
                                // Every change to the comment re-runs MText_TextChanged, which
                                // decides whether DONE can be shown.
                                mText = new CMTextArea { BorderRadius=10,BorderWidth=10, HasPadding=HasPaddingEnum.Full, BorderColor = Color.FromHex("868686"), PlaceholderColor=Color.FromHex("868686"), HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill, Placeholder = "...AND ADD A COMMENT" };
                                mText.TextChanged += MText_TextChanged;
                                lGrd.Children.Add(mText);
                                Grid.SetRow(mText, 4);

                                lFrm.Content = lGrd;
                                mChecklist.Children.Add(lFrm);

                                // Subscribes the page to the PhotoTaken event of the current
                                // target: the general photo first, otherwise the defect for an
                                // Image question, otherwise the answer. Removing the handler
                                // before adding it keeps only one subscription when the page is
                                // reloaded.
                                if (lCheck.PhotoGeneral != null)
                                {
                                    lCheck.PhotoGeneral.PhotoTaken -= PhotoAnswer_PhotoTaken;
                                    lCheck.PhotoGeneral.PhotoTaken += PhotoAnswer_PhotoTaken;
                                }
                                else if (lCheck.PhotoQuestion.QuestionType == QuestionTypeEnum.Image)
                                {
                                    lCheck.PhotoDefect.PhotoTaken -= PhotoAnswer_PhotoTaken;
                                    lCheck.PhotoDefect.PhotoTaken += PhotoAnswer_PhotoTaken;
                                }
                                else
                                {
                                    lCheck.PhotoAnswer.PhotoTaken -= PhotoAnswer_PhotoTaken;
                                    lCheck.PhotoAnswer.PhotoTaken += PhotoAnswer_PhotoTaken;
                                }


                                // Until a photo or comment exists only the previous button shows,
                                // across both columns and labelled CANCEL; PhotoOK later swaps
                                // this for a full-width DONE.
                                btnNext.IsVisible = false;
                                btnPrevious.Text = "CANCEL";
                                Grid.SetColumnSpan(btnPrevious, 2);

                                break;

                            // Signature mode hides the question scroll view and shows the
                            // signature frame; the stored signature image is visible only if the
                            // checklist already has a signature.
                            case ChecklistMode.Signature:

                                imgPhoto.IsVisible = false;
                                (Application.Current.MainPage as LandingPage).IsGestureEnabled = false;

                                scrMain.IsVisible = false;
                                sigFrame.IsVisible = true;
                                this.imgSig.IsVisible = lCheck.Signature != null;
                                break;
                        }

                        // The grid built above becomes the scroll content; in Signature mode it is
                        // an empty grid behind the hidden scroll view.
                        scrMain.Content = mChecklist;

                        // lay out the defects once the image section is on screen
                        if (lImageFrame != null)
                        {
                            // For a read-only checklist the defect layout runs once after a
                            // one-second timer while the spinner shows; returning false from the
                            // callback stops the timer. A new checklist lays out its defects at
                            // once.
                            if (mReadOnly)
                            {
                                actSubmit.IsRunning = true;
                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                {
                                    lImageFrame.LayoutDefects();
                                    actSubmit.IsRunning = false;
                                    return false;
                                });
                            }
                            else
                                lImageFrame.LayoutDefects();
                        }

                    }
                }
            catch (Exception ex)
            {
                App.Api.MessageHandler(ex.Message);
            }
        }

        /// <summary>
        /// Opens the attachments page modally on the main page's navigation; the push is not
        /// awaited.
        /// </summary>
        private void Attachments_Tapped(object sender, EventArgs e)
        {
            AttachmentsPage lPage = new AttachmentsPage();
            Application.Current.MainPage.Navigation.PushModalAsync(lPage);
        }

        /// <summary>
        /// The header photo button starts a general photo, not tied to any question.
        /// </summary>
        private void ChecklistPhoto_Tapped(object sender, EventArgs e)
        {
            RequestGeneralPhoto();
        }

        /// <summary>
        /// Opens the landing page's menu when the main page is a LandingPage; otherwise the tap
        /// does nothing.
        /// </summary>
        void Menu_Tapped(object sender, EventArgs e)
        {
            if( Application.Current.MainPage is LandingPage)
                 (Application.Current.MainPage as LandingPage).IsPresented = true;
            
        }

        /// <summary>
        /// Resolves the answer's question on the current template page and opens Photo mode for it,
        /// passing the defect through for image questions.
        /// </summary>
        private void LFrame_PhotoRequired(VCAnswer Answer, DefectModel Defect)
        {
            RequestPhoto(mPage.GetQuestion(Answer.Question), Answer, Defect);
        }

        /// <summary>
        /// Each get returns a new command that forwards the pressed point to TapStart, which starts
        /// a new stroke.
        /// </summary>
        public Command<Point> PressedGestureCommand
        {
            get
            {
                return new Command<Point>((p) =>
                {
                    TapStart(p);
                });
            }
        }

        /// <summary>
        /// Forwards the release point to TapEnd, which keeps no state.
        /// </summary>
        public Command<Point> ReleasedGestureCommand
        {
            get
            {
                return new Command<Point>((p) =>
                {
                    TapEnd(p);
                });
            }
        }

        /// <summary>
        /// Forwards each moved point to TapMove, which extends the current stroke.
        /// </summary>
        public Command<Point> MovedGestureCommand
        {
            get
            {
                return new Command<Point>((p) =>
                {
                    TapMove(p);
                });
            }
        }

        /// <summary>
        /// Shows the defect type action sheet when a section reports a new defect; any exception
        /// goes to ErrorHandler.
        /// </summary>
        private async void LFrame_DefectAdded(object sender, EventArgs e)
        {

            try
            {
                // get the defect type
                await DisplayActionSheet("Defect Type", "Cancel", null, "CHIP", "SCRATCH", "DENT", "MARK", "RIP","OTHER");
            }
            catch (Exception ex)
            {
                ErrorHandler(ex.Message);
            }
        }

        /// <summary>
        /// Runs when the camera reports a photo. It reads the photo bytes from the general photo,
        /// the answer or the defect, in that order, and only the first non-null target is checked.
        /// If bytes exist it switches to DONE, shows the image and pops the top modal page; with no
        /// bytes the screen stays unchanged.
        /// </summary>
        private void PhotoAnswer_PhotoTaken(bool Success)
        {
            byte[] lPhoto = null;

            try
            {
                if (App.Api.ActiveChecklist.PhotoGeneral != null)
                {
                    lPhoto = App.Api.ActiveChecklist.PhotoGeneral.Photo;
                }
                else if (App.Api.ActiveChecklist.PhotoAnswer != null)
                {
                    lPhoto = App.Api.ActiveChecklist.PhotoAnswer.Photo;
                }
                else if(App.Api.ActiveChecklist.PhotoDefect != null)
                {
                    lPhoto = App.Api.ActiveChecklist.PhotoDefect.Photo;
                }

                if (lPhoto != null)
                {
                    PhotoOK(true);

                    // mPhoto is null only when no photo screen has been loaded on this page yet,
                    // so a new image is made and placed in the photo frame.
                    if (mPhoto == null)
                    {
                        mPhoto = new Image() { VerticalOptions = LayoutOptions.Fill };
                        mPhotoFrame.Content = mPhoto;
                    }

                    // The lambda opens a new MemoryStream over the same byte array each time the
                    // image source is read.
                    mPhoto.Source = ImageSource.FromStream(() => new MemoryStream(lPhoto));
                    Application.Current.MainPage.Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex.Message);
            }
        }

        /// <summary>
        /// With an empty comment, DONE is shown only when the current photo target already holds
        /// photo bytes; with any text DONE is shown even without a photo. The target order matches
        /// PhotoAnswer_PhotoTaken.
        /// </summary>
        private void MText_TextChanged(object sender, TextChangedEventArgs e)
        {
            byte[] lPhoto = null;

            if (string.IsNullOrEmpty(mText.Text))
            {
                if (App.Api.ActiveChecklist.PhotoGeneral != null)
                {
                    lPhoto = App.Api.ActiveChecklist.PhotoGeneral.Photo;
                }
                else if (App.Api.ActiveChecklist.PhotoAnswer != null)
                {
                    lPhoto = App.Api.ActiveChecklist.PhotoAnswer.Photo;
                }
                else if(App.Api.ActiveChecklist.PhotoDefect != null)
                {
                    lPhoto = App.Api.ActiveChecklist.PhotoDefect.Photo;
                }
                PhotoOK(lPhoto != null);

                // When no photo exists this sets the text of the next button that PhotoOK(false)
                // just hid.
                btnNext.Text = lPhoto == null ? "CANCEL" : "DONE";
            }
            else
                PhotoOK(true);
        }

        /// <summary>
        /// Switches the photo screen's buttons: true shows only a full-width DONE (next button),
        /// false shows only a full-width CANCEL (previous button).
        /// </summary>
        void PhotoOK(bool OK)
        {
            if (OK)
            {
                btnPrevious.IsVisible = false;
                Grid.SetColumn(btnNext, 0);
                Grid.SetColumnSpan(btnNext, 2);
                btnNext.Text = "DONE";
                btnNext.IsVisible = true;
            }
            else
            {
                btnNext.IsVisible = false;
                btnPrevious.Text = "CANCEL";
                Grid.SetColumnSpan(btnPrevious, 2);
            }
        }

        /// <summary>
        /// Asks the platform camera service for a photo; if no ICameraAccess implementation is
        /// registered the tap does nothing.
        /// </summary>
        private void TakePhoto_Tapped(object sender, EventArgs e)
        {
            ICameraAccess lCamera = DependencyService.Get<ICameraAccess>();

            if (lCamera != null)
                lCamera.TakePhoto();
        }

        /// <summary>
        /// In Photo mode, going back returns to the question page without saving anything. On the
        /// first page, a read-only checklist goes to the vehicle's completed checklists, while a
        /// new one asks before discarding the active checklist and going home. On later pages it
        /// moves back one page and reloads only if PreviousPage reports success.
        /// </summary>
        private async void Previous_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (Mode == ChecklistMode.Photo)
                {
                    Mode = ChecklistMode.Default;
                    LoadPage(true);

                }
                else
                {

                    // Leaving Signature mode goes back to Default so the landing page's gestures
                    // are on again.
                    Mode = ChecklistMode.Default;

                    if (App.Api.ActiveChecklist.PageIndex == 0)
                    {
                        if (mReadOnly)
                        {
                            if (Application.Current.MainPage is LandingPage)
                                (Application.Current.MainPage as LandingPage).CompletedChecklists(App.Api.ActiveChecklist.Vehicle);
                        }

                        else if (Application.Current.MainPage is LandingPage)
                        {
                            // Only a "Yes" answer clears the checklist; "No" or closing the sheet
                            // leaves it as it is.
                            if (await DisplayActionSheet("This will abort the current checklist. Are you sure?", null, null, "Yes", "No") == "Yes")
                            {
                                App.Api.ActiveChecklist = null;
                                (Application.Current.MainPage as LandingPage).Home();
                            }
                        }
                    }
                    else
                    {
                        if (App.Api.ActiveChecklist.PreviousPage())
                        {
                            LoadPage(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex.Message);
            }
        }

        /// <summary>
        /// Main step of the checklist. In Default mode it checks every answer on the page and opens
        /// Photo mode when an answer's rule asks for a photo. In Photo mode it saves the comment
        /// and goes back. In Signature mode it stores the strokes. It then moves to the next page,
        /// moves to the signature, or finishes. The spinner and disabled buttons cover the whole
        /// run, and the finally block undoes them even after an early return.
        /// </summary>
        private async void Next_Clicked(object sender, EventArgs e)
        {
            ChecklistModel lCheck = App.Api.ActiveChecklist;
            double lNumber;
            double lValue;
            double lPercent;
            VCAnswer lAns;
            // Set when an answer needs a photo; it stops the loop and blocks page advance. It is
            // not reset between questions, but every path that sets it true returns at once.
            bool lOpen = false;

            try
            {
                actSubmit.IsRunning = true;

                btnPrevious.IsEnabled = false;
                btnNext.IsEnabled = false;

                switch (Mode)
                {

                    case ChecklistMode.Default:

                        // validate if the view is visible
                        foreach (VCSection section in mPage.Sections)
                        {
                            foreach (VCQuestion Q in section.Questions)
                            {

                                try
                                {
                                    // Each question's answer is found by question ID in the
                                    // checklist's answers.
                                    lAns = lCheck.Answers.Find(x => x.Question == Q.ID);

                                    switch (Q.QuestionType)
                                    {
                                        // A Levels answer must have a response. If a photo is
                                        // required and not yet valid: criteria 0 always asks,
                                        // criteria 4 asks when the response text is "2" or "3",
                                        // and any other criteria asks when the response as an
                                        // integer equals it. Example: criteria 1 and response "1"
                                        // open the camera.
                                        case QuestionTypeEnum.Levels:

                                            if (lAns.Response == null)
                                            {
                                                // error
                                                ErrorHandler("Please enter a response to question '" + Q.Name + "'");
                                                return;
                                            }
                                            else if (Q.PhotoRequired && !lAns.IsPhotoValid)
                                            {
                                                switch (Q.PhotoCriteria)
                                                {
                                                    case 0:
                                                        // anything
                                                        lOpen = true;
                                                        break;

                                                    case 4: // this answer was for levels with >=2 is yes, which is unique since we don't compare across the multiple options            
                                                        lOpen = lAns.Response.ToString() == "2" || lAns.Response.ToString() == "3";
                                                        break;
                                                    default:
                                                        lOpen = Convert.ToInt32(lAns.Response.ToString()) == Q.PhotoCriteria;
                                                        break;
                                                }
                                          
                                            }
                                            break;
                                        // For an Image question the defect list is stored as JSON
                                        // in the answer's response, so the response holds the
                                        // defects when the page is left.
                                        case QuestionTypeEnum.Image:

                                            // serialize the image
                                            lAns.Response = JsonConvert.SerializeObject(lAns.Defects);

                                            break;
                                        // An empty Percentage counts as 0, while an empty Number
                                        // is rejected, as is any response that does not parse as a
                                        // double. The photo rule compares the value with
                                        // PhotoCriteriaValue: 1 means below, 2 means equal, and
                                        // any other non-zero criteria means above. Example: value
                                        // 20, criteria value 25 and criteria 1 give 20 < 25, so a
                                        // photo is requested.
                                        case QuestionTypeEnum.Number:
                                        case QuestionTypeEnum.Percentage:
                                            if (Q.QuestionType == QuestionTypeEnum.Percentage && lAns.Response == null)
                                                lAns.Response = 0;

                                            if (lAns.Response == null)
                                            {
                                                ErrorHandler("Please enter a response to question '" + Q.Name + "'");
                                                return;
                                            }
                                            else if (!Double.TryParse(lAns.Response.ToString(), out lNumber))
                                            {
                                                ErrorHandler("Please enter a valid number for question '" + Q.Name + "'");
                                                return;
                                            }
                                            else if (Q.PhotoRequired && !lAns.IsPhotoValid)
                                            {
                                                Double.TryParse(lAns.Response.ToString(), out lValue);
                                                Double.TryParse(Q.PhotoCriteriaValue.ToString(), out lPercent);

                                                // photo required and response is below the criteria
                                                switch (Q.PhotoCriteria)
                                                {
                                                    case 0:
                                                        // anything
                                                        lOpen = true;
                                                        break;

                                                    case 1:
                                                        // below
                                                        lOpen = lValue < lPercent;
                                                        break;
                                                    case 2:
                                                        // equal to
                                                        lOpen = lValue == lPercent;
                                                        break;
                                                    default:
                                                        // above
                                                        lOpen = lValue > lPercent;
                                                        break;
                                                }
                                            }
                                            break;
                                        // Text answers are never required. For the photo rule,
                                        // criteria 1 asks when there is text and any other
                                        // non-zero criteria asks when the text is empty or null.
                                        case QuestionTypeEnum.Text:

                                            if (Q.PhotoRequired && !lAns.IsPhotoValid)
                                            {
                                                switch (Q.PhotoCriteria)
                                                {
                                                    case 0:
                                                        lOpen = true;
                                                        break;
                                                    case 1:
                                                        lOpen = lAns.Response != null && lAns.Response.ToString() != "";
                                                        break;
                                                    default:
                                                        lOpen = lAns.Response == null || lAns.Response.ToString() == "";
                                                        break;
                                                }
                                            }

                                            break;
                                        // Same photo rule as Text: 0 always asks, 1 asks for
                                        // non-empty text, anything else asks for empty text.
                                        case QuestionTypeEnum.TextArea:
                                            if (Q.PhotoRequired && !lAns.IsPhotoValid)
                                            {
                                                switch (Q.PhotoCriteria)
                                                {
                                                    case 0:
                                                        // anything
                                                        lOpen = true;
                                                        break;

                                                    case 1:
                                                        lOpen = lAns.Response != null && lAns.Response.ToString().Length > 0;
                                                        break;
                                                    default:
                                                        lOpen = lAns.Response == null || lAns.Response.ToString() == "";
                                                        break;
                                                }
                                            }

                                            break;
                                        // Yes/No answers must have a response; with criteria above
                                        // 0 a photo is asked for when the response as an integer
                                        // matches the criteria, so the criteria value picks the
                                        // option that needs a photo.
                                        case QuestionTypeEnum.YesNo:
                                        case QuestionTypeEnum.YesNoOther:
                                            if (lAns.Response == null)
                                            {
                                                // error
                                                ErrorHandler("Please enter a response to question '" + Q.Name + "'");
                                                return;
                                            }
                                            else if (Q.PhotoRequired && !lAns.IsPhotoValid)
                                            {
                                                // photo required and response is column selected
                                                if (Q.PhotoCriteria == 0)
                                                    lOpen = true;
                                                else
                                                    lOpen = Convert.ToInt32(lAns.Response.ToString()) == Q.PhotoCriteria;
                                            }
                                            break;
                                    }
                                    // exit the loop to take photo
                                    if (lOpen)
                                    {
                                        // The first answer needing a photo opens Photo mode, and
                                        // the return leaves the page index unchanged, so the page
                                        // is checked again after the photo.
                                        RequestPhoto(Q, lAns);
                                        return;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A failure on any one question shows its message and stops
                                    // the whole Next action.
                                    ErrorHandler(ex.Message);
                                    return;
                                }
                            }
                        }

                        break;

                    // Photo mode saves the comment to its target: a general photo takes it as its
                    // name and is added to the checklist's general photos. For a question, the
                    // comment goes to the pending defect when the answer has defects, and to the
                    // answer's name otherwise.
                    case ChecklistMode.Photo:
                        // are we saving a general checklist image
                        if (lCheck.PhotoGeneral != null)
                        {
                            if(mText != null)
                                App.Api.ActiveChecklist.PhotoGeneral.Name = mText.Text;

                            App.Api.ActiveChecklist.GeneralPhotos.Add(App.Api.ActiveChecklist.PhotoGeneral);
                        }
                        else if (lCheck.PhotoQuestion != null)
                        {

                            lAns = lCheck.Answers.Find(x => x.Question == lCheck.PhotoQuestion.ID);

                            if (mText != null)
                            {
                                if (lAns.Defects != null && lCheck.PhotoDefect != null)
                                lCheck.PhotoDefect.Comment = mText.Text;
                                else
                                    lAns.Name = mText.Text;
                            }
                        }

                        // The photo target is cleared so the next photo request starts fresh, and
                        // the page reloads in Default mode; the return skips page advance.
                        lCheck.PhotoGeneral = null;
                        lCheck.PhotoQuestion = null;
                        lCheck.PhotoAnswer = null;

                        if (lCheck.PhotoAnswer != null)
                            lCheck.PhotoAnswer.Photo = null;

                        Mode = ChecklistMode.Default;
                        LoadPage(true);
                        return;
                        
                    // The drawn signature replaces the checklist's signature. A new checklist with
                    // no strokes is rejected, while a read-only one may finish without strokes.
                    case ChecklistMode.Signature:

                        // set the signature
                        lCheck.Signature = mSig;

                        if(mSig == null && !mReadOnly)
                        {
                            ErrorHandler("Please provide a signature");
                            return;
                        }

                        break;

                }

                // No photo was needed, so the checklist tries to move forward; NextPage returning
                // false means the last page has been passed.
                if (!lOpen)
                {
                    // get the current page
                    if (App.Api.ActiveChecklist.NextPage())
                    {
                        LoadPage(true);
                    }
                    else
                    {
                        // A template that needs a signature switches to Signature mode once, and
                        // only while the checklist has none yet; the next Next press in that mode
                        // stores it and finishes.
                        if(App.Api.ActiveChecklist.Template.SignatureRequired && lCheck.Signature == null)
                        {
                            // go to the signature mode
                            Mode = ChecklistMode.Signature;
                            LoadPage(true);
                        }
                        else 
                        {
                            // A read-only checklist is not submitted; it returns to the vehicle's
                            // completed checklists.
                            if (mReadOnly)
                            {
                                // go back to the home page
                                Mode = ChecklistMode.Default;
                                if(Application.Current.MainPage is LandingPage)
                                    (Application.Current.MainPage as LandingPage).CompletedChecklists(App.Api.ActiveChecklist.Vehicle);
                            }
                            else
                            {
                                Mode = ChecklistMode.Default;

                                // A new checklist is submitted through the API and the page goes
                                // home; an exception while going home is ignored.
                                App.Api.SubmitActiveChecklist();

                                try
                                {
                                    if (Application.Current.MainPage is LandingPage)
                                        (Application.Current.MainPage as LandingPage).Home();
                                }
                                catch
                                {

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex.Message + " occurred during this vehicle check");
            }
            finally
            {
                actSubmit.IsRunning = false;

                btnPrevious.IsEnabled = true;
                btnNext.IsEnabled = true;
            }
        }

        /// <summary>
        /// Makes a new general photo the current target and clears the question, defect and earlier
        /// general photo, then opens Photo mode. Any exception is swallowed.
        /// </summary>
        private void RequestGeneralPhoto()
        {
            try
            {
                // set the current model to request a photo for
                App.Api.ActiveChecklist.PhotoGeneral = new GeneralPhotoModel();
                App.Api.ActiveChecklist.PhotoQuestion = null;
                App.Api.ActiveChecklist.PhotoDefect = null;
                App.Api.ActiveChecklist.GeneralPhoto = null;

                // change the mode
                Mode = ChecklistMode.Photo;

                // load the page
                LoadPage(true);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Sets the question as the photo target. For an Image question the defect becomes the
        /// target, otherwise the answer does. It then opens Photo mode. Any exception is swallowed.
        /// </summary>
        private void RequestPhoto(Models.VCQuestion Q, VCAnswer A, DefectModel D = null)
        {
            try
            {

                // set the current model to request a photo for
                App.Api.ActiveChecklist.PhotoQuestion = Q;
                App.Api.ActiveChecklist.PhotoGeneral = null;

                if (Q.QuestionType == QuestionTypeEnum.Image)
                    App.Api.ActiveChecklist.PhotoDefect = D;
                else
                    App.Api.ActiveChecklist.PhotoAnswer = A;

                // change the mode
                Mode = ChecklistMode.Photo;

                // load the page
                LoadPage(true);
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Copies the orientation from the given signature onto the checklist's signature, creating
        /// an empty signature first if none exists. Exceptions are swallowed.
        /// </summary>
        private void LSignature_OrientationChanged(SignatureModel Signature)
        {
            try
            {
                // save this to the model
                if (App.Api.ActiveChecklist.Signature == null)
                    App.Api.ActiveChecklist.Signature = new SignatureModel();
                
                if (Signature != null)
                    App.Api.ActiveChecklist.Signature.IsHorizontal = Signature.IsHorizontal;

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Stores the given signature, submits the checklist and pops the top modal page, with the
        /// spinner shown meanwhile.
        /// </summary>
        private async void LSignature_SignatureAdded(SignatureModel Signature)
        {
            try
            {
                actSubmit.IsRunning = true;

                // add the signature
                App.Api.ActiveChecklist.Signature = Signature;

                App.Api.SubmitActiveChecklist();

                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                ErrorHandler(ex.Message);
            }
            finally
            {
                actSubmit.IsRunning = false;
            }
        }

        /// <summary>
        /// After a modal page is dismissed it pops that page and, unless it was cancelled, moves
        /// forward a page. Past the last page it either pushes a SignaturePage, whose
        /// SignatureAdded handler submits, or submits at once and pops a second modal page. Buttons
        /// stay disabled until the finally block.
        /// </summary>
        private async void LPhotoPage_Dismissed(string Defect, bool Cancelled)
        {

            try
            {
                // disable the buttons
                actSubmit.IsRunning = true;
                btnPrevious.IsEnabled = false;
                btnNext.IsEnabled = false;

                await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();

                if (Cancelled == false)
                {
                    // get the current page
                    if (App.Api.ActiveChecklist.NextPage())
                    {
                        LoadPage(true);
                    }
                    else
                    {
                        if (App.Api.ActiveChecklist.Template.SignatureRequired)
                        {
                            // trigger the signature page to appear
                            SignaturePage lPage = new SignaturePage();
                            lPage.SignatureAdded += LSignature_SignatureAdded;
                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(lPage);
                        }
                        else
                        {
                            App.Api.SubmitActiveChecklist();

                            await Xamarin.Forms.Application.Current.MainPage.Navigation.PopModalAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler(ex.Message + " occurred while submitting vehicle check");
            }
            finally
            {
                actSubmit.IsRunning = false;

                btnPrevious.IsEnabled = true;
                btnNext.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows the message through the registered toast service, or through an alert on the main
        /// page when no IToastMessage implementation is registered.
        /// </summary>
        void ErrorHandler(string Message)
        {
            // show error i try/catch
            IToastMessage iMessage = DependencyService.Get<IToastMessage>();

            if (iMessage != null)
                iMessage.LongMessage("Error Occcured", Message);
            else
            {
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert("", Message, "OK");
            }

        }

        void ScrMain_Scrolled(object sender, ScrolledEventArgs e)
        {
        }

        /// <summary>
        /// Each press starts a new stroke holding the first point and shows the signature image.
        /// The signature model is created on the first press.
        /// </summary>
        public void TapStart(Point p)
        {
            if (mSig == null)
                mSig = new SignatureModel();

            imgSig.IsVisible = true;

            mSig.Lines.Add(new PointList());
            mSig.Lines[mSig.Lines.Count - 1].Points.Add(new DefectLocation(p.X, p.Y));
        }

        public void TapEnd(Point p)
        {

        }

        /// <summary>
        /// Appends the point to the last stroke. This relies on TapStart having created mSig and a
        /// stroke first.
        /// </summary>
        public void TapMove(Point p)
        {
            mSig.Lines[mSig.Lines.Count - 1].Points.Add(new DefectLocation() {X = p.X,Y = p.Y });
        }

        /// <summary>
        /// The view is landscape when it is wider than it is tall, for example 800 by 400; a
        /// signature being drawn takes this orientation on every size change.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            mLandscape = width > height;

            // keep the signature orientation in step with the screen
            if (mSig != null)
            {
                mSig.IsHorizontal = mLandscape;
            }
        }
    }
	
}
