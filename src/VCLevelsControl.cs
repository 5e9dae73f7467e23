/*
 * Shows a three-level traffic-light answer (green, amber, red) and stores the chosen level in the
 * answer's Response as 1, 2 or 3. The constructor builds one inner grid with three columns. Each
 * column holds a 40-wide level image with a 20-wide overlay image stacked on it. The constructor
 * picks solid or outline images from the current Response and folds the question's photo criteria
 * into a flag set. Tapping a level image runs LTap_Tapped, which rewrites Response, swaps the
 * images and overlays, and may raise OnPhotoRequired. Tapping a visible overlay raises that event
 * directly, and read-only mode attaches no taps.
 */
using DriverApp.Models;
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCLevelsControl : VCQuestionControl
    {
        /// <summary>
        /// Raised with the current answer and null, either when the chosen level needs a photo or
        /// when the user taps a visible overlay.
        /// </summary>
        public override event PhotoRequiredHandler OnPhotoRequired;
        private Image mGreen = new Image();
        private Image mAmber = new Image();
        private Image mRed = new Image();
        /// <summary>
        /// Each overlay shares a grid cell with its level image and is added after it, so it draws
        /// on top. Only the selected level's overlay is visible.
        /// </summary>
        private Image mGreenOverlay = new Image();
        private Image mAmberOverlay = new Image();
        private Image mRedOverlay = new Image();
        /// <summary>
        /// Flag set built once in the constructor from PhotoRequired and PhotoCriteria; zero means
        /// no level needs a photo.
        /// </summary>
        private PhotoLevelsEnum mPhotoRequirements = 0;

        public VCLevelsControl(bool ReadOnly, VCAnswer Answer, VCQuestion Question) : base(ReadOnly, Answer)
        {
            Grid LG = new Grid();
            TapGestureRecognizer LTap = new TapGestureRecognizer();
            // Two recognizers are shared: LTap by all three level images and LRetap by all three
            // overlays, so LTap_Tapped tells the levels apart by sender.
            TapGestureRecognizer LRetap = new TapGestureRecognizer();
            LTap.Tapped += LTap_Tapped;
            LRetap.Tapped += LTap_Retapped;
                    
            LG.Padding = new Thickness(0, 0, 0, 0);

            // A null Response or a parsed value other than 1 leaves green unselected; the same
            // test is repeated with 2 and 3 for amber and red.
            if (Answer.Response == null || (int.TryParse(Answer.Response.ToString(), out int V) && V != 1))
            {
                mGreen.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Green)));
                mGreenOverlay.IsVisible = false;
            }
            else
            {
                mGreen.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.GreenSolid)));
                mGreenOverlay.IsVisible = true;
            }

            mGreen.WidthRequest = 40;
            mGreen.HorizontalOptions = LayoutOptions.Center;
            LG.Children.Add(mGreen);
            Grid.SetColumn(mGreen, 0);

            // Gestures are wired only when editable, so a read-only control never changes Response
            // or raises the photo event.
            if (!ReadOnly)
            {
                mGreen.GestureRecognizers.Add(LTap);
                mGreenOverlay.GestureRecognizers.Add(LRetap);
            }

            // PhotoCriteria 1 maps to green, 2 to amber, 3 to red, and 4 to both amber and red. A
            // matching level shows a camera overlay instead of a tick.
            if (Question.PhotoRequired && Question.PhotoCriteria == 1)
            {
                mPhotoRequirements = mPhotoRequirements | PhotoLevelsEnum.GreenPhoto;
                mGreenOverlay.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Camera)));
            }
            else
            {
                mGreenOverlay.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Tick)));
            }

            mGreenOverlay.WidthRequest = 20;
            mGreenOverlay.HorizontalOptions = LayoutOptions.Center;
            LG.Children.Add(mGreenOverlay);
            Grid.SetColumn(mGreenOverlay, 0);

            if (Answer.Response == null || (int.TryParse(Answer.Response.ToString(), out V) && V != 2))
            {
                mAmber.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Amber)));
                mAmberOverlay.IsVisible = false;
            }
            else
            {
                mAmber.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.AmberSolid)));
                mAmberOverlay.IsVisible = true;
            }


            mAmber.WidthRequest = 40;
            mAmber.HorizontalOptions = LayoutOptions.Center;
            LG.Children.Add(mAmber);
            Grid.SetColumn(mAmber, 1);

            if(!ReadOnly)
            {
                mAmber.GestureRecognizers.Add(LTap);
                mAmberOverlay.GestureRecognizers.Add(LRetap);
            }
            

            // Criteria 4 sets AmberPhoto here and RedPhoto below, so with PhotoRequired both flags
            // are on while green needs no photo.
            if (Question.PhotoRequired && (Question.PhotoCriteria == 2 || Question.PhotoCriteria == 4))
            {
                mPhotoRequirements = mPhotoRequirements | PhotoLevelsEnum.AmberPhoto;

                mAmberOverlay.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Camera)));
            }
            else
            {
                mAmberOverlay.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Tick)));
            }

            mAmberOverlay.WidthRequest = 20;
            mAmberOverlay.HorizontalOptions = LayoutOptions.Center;
            LG.Children.Add(mAmberOverlay);
            Grid.SetColumn(mAmberOverlay, 1);

            if (Answer.Response == null || (int.TryParse(Answer.Response.ToString(), out V) && V != 3))
            {
                mRed.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Red)));
                mRedOverlay.IsVisible = false;
            }
            else
            {
                mRed.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.RedSolid)));
                mRedOverlay.IsVisible = true;
            }

            mRed.WidthRequest = 40;
            mRed.HorizontalOptions = LayoutOptions.Center;
            LG.Children.Add(mRed);
            Grid.SetColumn(mRed, 2);

            if(!ReadOnly)
            {
                mRed.GestureRecognizers.Add(LTap);
                mRedOverlay.GestureRecognizers.Add(LRetap);
            }
            
            if (Question.PhotoRequired && (Question.PhotoCriteria == 3 || Question.PhotoCriteria == 4))
            {
                mPhotoRequirements = mPhotoRequirements | PhotoLevelsEnum.RedPhoto;
                mRedOverlay.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Camera)));
            }
            else
            {
                mRedOverlay.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Tick)));
            }

            mRedOverlay.WidthRequest = 20;
            mRedOverlay.HorizontalOptions = LayoutOptions.Center;
            LG.Children.Add(mRedOverlay);
            Grid.SetColumn(mRedOverlay, 2);

            // The inner grid goes in column 1 of this control.
            Children.Add(LG);
            Grid.SetColumn(LG, 1);
        }

        /// <summary>
        /// Tapping a visible overlay asks for a photo whatever the criteria, so a photo can be
        /// added to any selected level.
        /// </summary>
        private void LTap_Retapped(object sender, EventArgs e)
        {
            if(OnPhotoRequired != null)
            {
                OnPhotoRequired(mAnswer, null);
            }
        }

        /// <summary>
        /// Selects the tapped level and works out whether to ask for a photo. Existing holds the
        /// previous Response: -1 when there was none, otherwise the parsed number, or 0 if it did
        /// not parse. PhotoRequired is true only for a repeat tap on the level already chosen.
        /// </summary>
        private void LTap_Tapped(object sender, EventArgs e)
        {
            bool PhotoRequired = false;
            int Existing = -1;

            if (mAnswer.Response != null)
            {
                // A failed parse still writes 0 to Existing, which matches no level.
                int.TryParse(mAnswer.Response.ToString(), out Existing);
            }

            // Each branch writes the new Response before raising the event, so handlers see the
            // updated answer.
            if (sender == mGreen)
            {
                PhotoRequired = Existing == 1;
                mAnswer.Response = 1;

                mGreen.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.GreenSolid)));
                mAmber.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Amber)));
                mRed.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Red)));

                mGreenOverlay.IsVisible = true;
                mAmberOverlay.IsVisible = false;
                mRedOverlay.IsVisible = false;

                if(OnPhotoRequired != null)
                {
                    // A photo is requested if this level's flag is set or, failing that, if green
                    // was already selected. Example: criteria 4, previous Response 2, tap green;
                    // GreenPhoto is not set and Existing 2 differs from 1, so no event is raised.
                    if((mPhotoRequirements & PhotoLevelsEnum.GreenPhoto) > 0)
                    {
                        OnPhotoRequired(mAnswer, null);
                    }
                    else if(PhotoRequired)
                    {
                        OnPhotoRequired(mAnswer, null);
                    }
                }
            }
            else if (sender == mAmber)
            {
                PhotoRequired = Existing == 2;

                mAnswer.Response = 2;

                mGreen.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Green)));
                mAmber.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.AmberSolid)));
                mRed.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Red)));

                mGreenOverlay.IsVisible = false;
                mAmberOverlay.IsVisible = true;
                mRedOverlay.IsVisible = false;

                if (OnPhotoRequired != null)
                {
                    // With criteria 4 this flag is set, so every amber tap raises the event even
                    // when amber was not selected before.
                    if ((mPhotoRequirements & PhotoLevelsEnum.AmberPhoto) > 0)
                    {
                        OnPhotoRequired(mAnswer, null);
                    }
                    else if (PhotoRequired)
                    {
                        OnPhotoRequired(mAnswer, null);
                    }
                }
            }
            else if (sender == mRed)
            {
                PhotoRequired = Existing == 3;

                mAnswer.Response = 3;

                mGreen.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Green)));
                mAmber.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.Amber)));
                mRed.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(App.RedSolid)));

                mGreenOverlay.IsVisible = false;
                mAmberOverlay.IsVisible = false;
                mRedOverlay.IsVisible = true;

                if (OnPhotoRequired != null)
                {
                    // Same rule for red: the flag comes from criteria 3 or 4, and otherwise only a
                    // repeat tap on red requests a photo.
                    if ((mPhotoRequirements & PhotoLevelsEnum.RedPhoto) > 0)
                    {
                        OnPhotoRequired(mAnswer, null);
                    }
                    else if (PhotoRequired)
                    {
                        OnPhotoRequired(mAnswer, null);
                    }
                }
            }
        }
    }
}
