/*
 * Captures a drawn signature for an answer. The SIGN button opens a modal SignaturePage, whose
 * SignatureAdded callback shows the signature on the canvas and stores it as JSON in Response. The
 * page's OrientationChanged callback swaps the canvas between 171 by 100 and 100 by 171. Once the
 * canvas has rendered, any stored JSON is read back into mSig and displayed. Press and move
 * gestures on the canvas add strokes to mSig, which all these paths share.
 */
using System;
using Xamarin.Forms;

namespace DriverApp
{
    public class VCSignatureControl : VCQuestionControl
    {
        protected CMCanvas mCanvas;
        /// <summary>
        /// Signature being built or shown; it stays null until a stored answer loads, the
        /// orientation changes or a press starts a stroke.
        /// </summary>
        private Models.SignatureModel mSig;

        public VCSignatureControl(bool ReadOnly, Models.VCAnswer Answer) : base(ReadOnly, Answer)
        {
            Button LBtn = new Button();
            PressedGestureRecognizer TapStartGestureRecognizer = new PressedGestureRecognizer();
            ReleasedGestureRecognizer TapEndGestureRecognizer = new ReleasedGestureRecognizer();
            MovedGestureRecognizer TapMoveGestureRecognizer = new MovedGestureRecognizer();

            mCanvas = new CMCanvas() { IsSignatureControl = true };
            TapStartGestureRecognizer.Command = this.PressedGestureCommand;
            TapEndGestureRecognizer.Command = this.ReleasedGestureCommand;
            TapMoveGestureRecognizer.Command = this.MovedGestureCommand;
            mCanvas.GestureRecognizers.Add(TapStartGestureRecognizer);
            mCanvas.GestureRecognizers.Add(TapEndGestureRecognizer);
            mCanvas.GestureRecognizers.Add(TapMoveGestureRecognizer);
            mCanvas.BackgroundColor = Color.LightGray;
            mCanvas.HeightRequest = 100;
            mCanvas.WidthRequest = 171;
            mCanvas.HorizontalOptions = LayoutOptions.Center;
            mCanvas.IsVisible = true;
            // Loading the stored signature waits for this render callback rather than happening in
            // the constructor.
            mCanvas.CanvasRendered += MCanvas_CanvasRendered;

            LBtn.Text = "SIGN";
            LBtn.TextColor = Color.White;
            LBtn.HorizontalOptions = LayoutOptions.Center;
            LBtn.Clicked += LSign_Clicked;
            // ReadOnly disables only this button.
            LBtn.IsEnabled = !ReadOnly;

            // Adds an auto-height row; the canvas sits in row 0 and the button below it in row 1,
            // both in column 1.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            Children.Add(mCanvas);
            Grid.SetColumn(mCanvas, 1);
            Children.Add(LBtn);
            Grid.SetColumn(LBtn, 1);
            Grid.SetRow(LBtn, 1);
        }

        private void MCanvas_CanvasRendered(bool Success)
        {
            if (mAnswer.Response != null)
            {
                mSig = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.SignatureModel>(mAnswer.Response.ToString());

                if (mSig != null)
                {
                    // A horizontal signature gets a canvas 171 wide by 100 high, and a vertical
                    // one the reverse.
                    mCanvas.WidthRequest = mSig.IsHorizontal ? 171 : 100;
                    mCanvas.HeightRequest = mSig.IsHorizontal ? 100 : 171;
                }

                mCanvas.ActiveSignature = mSig;
            }
        }

        private void LSign_Clicked(object sender, EventArgs e)
        {
            SignaturePage LNewPage = new SignaturePage();
            LNewPage.SignatureAdded += LPage_SignatureAdded;
            LNewPage.OrientationChanged += OrientationChanged;
            Application.Current.MainPage.Navigation.PushModalAsync(LNewPage);
        }

        private void LPage_SignatureAdded(Models.SignatureModel Signature)
        {
            mCanvas.ActiveSignature = Signature;
            // Response holds the signature as a JSON string, the same form MCanvas_CanvasRendered
            // reads back.
            mAnswer.Response = Newtonsoft.Json.JsonConvert.SerializeObject(Signature);
        }

        private void OrientationChanged(Models.SignatureModel Signature)
        {
            // Only the orientation flag is copied from the page's model into mSig; its strokes are
            // left as they are.
            if (mSig == null)
            {
                mSig = new Models.SignatureModel();
            }

            if (Signature != null && mCanvas != null)
            {
                mSig.IsHorizontal = Signature.IsHorizontal;

                mCanvas.WidthRequest = mSig.IsHorizontal ? 171 : 100;
                mCanvas.HeightRequest = mSig.IsHorizontal ? 100 : 171;
            }
        }

        /// <summary>
        /// Each get builds a new Command; the constructor reads each one once to hook up its
        /// recognizer.
        /// </summary>
        public Command<Point> PressedGestureCommand
        {
            get
            {
                return new Command<Point>((p) => TapStart(p));
            }
        }

        public Command<Point> ReleasedGestureCommand
        {
            get
            {
                return new Command<Point>((p) => TapEnd(p));
            }
        }

        public Command<Point> MovedGestureCommand
        {
            get
            {
                return new Command<Point>((p) => TapMove(p));
            }
        }

        public void TapStart(Point p)
        {

            if (mSig == null)
            {
                mSig = new Models.SignatureModel();
            }

            // Each press opens a new stroke whose first point is the press position.
            mSig.Lines.Add(new Models.PointList());
            mSig.Lines[mSig.Lines.Count - 1].Points.Add(new DefectLocation(p.X, p.Y));
        }

        public void TapEnd(Point p)
        {

        }

        /// <summary>
        /// Appends to the newest stroke, so it relies on TapStart having already created mSig and
        /// at least one line.
        /// </summary>
        public void TapMove(Point p)
        {
            mSig.Lines[mSig.Lines.Count - 1].Points.Add(new DefectLocation() { X = p.X, Y = p.Y });
        }

    }
}
