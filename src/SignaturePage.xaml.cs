/*
 * Builds a drawn signature into a SignatureModel, one PointList per stroke, then passes it to
 * subscribers and closes this modal page. Gesture commands bound through the page's own
 * BindingContext drive TapStart and TapMove. Size changes and the Next button both record whether
 * the page is wider than tall. OrientationChanged fires on each size allocation, and
 * SignatureAdded fires on Next.
 */
using DriverApp.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace DriverApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage
    {
        public event SignatureAddedHandler SignatureAdded;
        public event SignatureAddedHandler OrientationChanged;
        SignatureModel mSig;
        public SignaturePage()
        {
            InitializeComponent();
            // Binding to the page itself lets the XAML reach the three gesture command properties.
            BindingContext = this;
            On<iOS>().SetUseSafeArea(true);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (mSig == null)
            {
                mSig = new SignatureModel();
            }
            // For example, width 800 and height 400 give true, while equal sides count as not
            // horizontal.
            mSig.IsHorizontal = width > height;
            if (OrientationChanged != null)
            {
                OrientationChanged(mSig);
            }
        }


        void Back_Clicked(object sender, EventArgs e)
        {
            ClosePage();
        }

        async void Next_Clicked(object sender, EventArgs e)
        {
            if (mSig != null)
            {
                mSig.IsHorizontal = this.Width > this.Height;
            }
            if (SignatureAdded != null)
            {
                SignatureAdded(mSig);
            }
           ClosePage();
        }
        /// <summary>
        /// Each read of these properties creates a new Command instance.
        /// </summary>
        public Command<Point> PressedGestureCommand => new Command<Point>(p => TapStart(p));

        public Command<Point> ReleasedGestureCommand => new Command<Point>(p => TapEnd(p));

        public Command<Point> MovedGestureCommand => new Command<Point>(p => TapMove(p));

        public void TapStart(Point p)
        {
            if (mSig == null) mSig = new SignatureModel();
            // Each press opens a new stroke, so lifting and pressing again does not join strokes.
            mSig.Lines.Add(new PointList());
            mSig.Lines[mSig.Lines.Count - 1].Points.Add(new DefectLocation(p.X, p.Y));
        }
        public void TapEnd(Point p)
        {
        }
        public void TapMove(Point p)
        {
            // Adds the point to the latest stroke, so a TapStart must have created mSig and a line
            // first.
            mSig.Lines[mSig.Lines.Count - 1].Points.Add(new DefectLocation() { X = p.X, Y = p.Y });
        }
        private void ClosePage()
        {
            (Application.Current.MainPage as LandingPage).IsGestureEnabled = true;
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
        protected override bool OnBackButtonPressed()
        {
            ClosePage();
            // Returning true stops the default back navigation, because ClosePage already pops the
            // page.
            return true;
        }
    }

}
