/*
 * Shows a vehicle picture on which the user taps to mark up to ten defects, each drawn as a
 * numbered 16-pixel icon and listed in a two-column footer. ImgDefects_SizeChanged works out once
 * where the aspect-fit picture is actually drawn inside its view. OnCanvasTapped, SetAnswer and
 * LayoutDefects use those bounds to convert between positions relative to the picture and view
 * pixels. A tap creates a pending defect in mDefect, draws its icon, asks for a type on an action
 * sheet and then appends it to the answer's Defects. Each footer row's camera label raises
 * OnPhotoRequired for its defect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DriverApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DriverApp
{
    public class VCImageControl : VCQuestionControl
    {
        /// <summary>
        /// The vehicle picture is child 0 of mImageLayout and every icon is added after it, so code
        /// that strips icons removes from the end while more than one child remains.
        /// </summary>
        Image imgDefects = new Image();
        AbsoluteLayout mImageLayout = new AbsoluteLayout();
        Button mConfirmImage = new Button();
        Button mCancelImage = new Button();
        Button mResetImage = new Button();
        /// <summary>
        /// Defect currently being placed, from the first tap until a type is chosen or cancelled;
        /// null when none is pending.
        /// </summary>
        DefectModel mDefect;
        Grid mFooter;
        /// <summary>
        /// Pixel size of the supplied picture, read through IImageResizer; it stays default when no
        /// such service is registered.
        /// </summary>
        Size mOriginalSize;
        /// <summary>
        /// Area of the view the picture actually fills, in view pixels; Rectangle.Zero until the
        /// first size change.
        /// </summary>
        Rectangle mBounds;
        VCAnswer mAnswer;
        bool mLoaded;
        /// <summary>
        /// Choices offered on the defect-type action sheet.
        /// </summary>
        string[] mDefectTypes;

        public event EventHandler DefectAdded;

        public override event PhotoRequiredHandler OnPhotoRequired;
        public VCImageControl(bool ReadOnly, VCAnswer Answer, byte[] DefectImage) : base(ReadOnly, Answer)
        {
            try
            {
                // The outer frame holds the header, picture and hint; the inner frame, 150 high,
                // holds the footer of defect rows.
                Frame lFrameOuter = new Frame { Margin = new Thickness(0, 0, 0, 5), Padding = new Thickness(0, 0, 0, 0), CornerRadius = 5 };
                Frame lFrameInner = new Frame { Margin = new Thickness(0, 0, 0, 0), Padding = new Thickness(0, 0, 0, 0), CornerRadius = 5, HeightRequest = 150 };
                Grid lGrid = new Grid { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
                lGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                lGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(130, GridUnitType.Absolute) });
                Grid lImageGrid = new Grid { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.FillAndExpand, Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0) };
                lImageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60, GridUnitType.Absolute) });
                lImageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                lImageGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(32, GridUnitType.Absolute) });
                Label lHeader = new Label { Text = "BODYWORK", Margin = new Thickness(10, 0, 0, 0), HorizontalOptions = LayoutOptions.Start, HorizontalTextAlignment = TextAlignment.Start };
                lImageGrid.Children.Add(lHeader);
                Grid.SetRow(lHeader, 0);
                Label lSubHeader = new Label { IsVisible = !ReadOnly, Text = "TAP ON VEHICLE TO ADD DESCRIPTION", HorizontalOptions = LayoutOptions.Center, HorizontalTextAlignment = TextAlignment.Center };
                lImageGrid.Children.Add(lSubHeader);
                Grid.SetRow(lSubHeader, 2);
                imgDefects.SizeChanged += ImgDefects_SizeChanged;
                imgDefects.Source = ImageSource.FromStream(() => new System.IO.MemoryStream(DefectImage));
                imgDefects.Aspect = Aspect.AspectFit;
                if (!ReadOnly)
                {
                    // Taps are wired only when editable, so a read-only control never creates
                    // defects.
                    LocationTap.SetTapped(imgDefects, CanvasTappedCommand);
                }
                mImageLayout.Children.Add(imgDefects);
                // Proportional bounds with all flags make the picture fill the layout whatever its
                // size.
                AbsoluteLayout.SetLayoutBounds(imgDefects, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(imgDefects, AbsoluteLayoutFlags.All);
                mImageLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                mImageLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                mImageLayout.Margin = new Thickness(0, 0, 0, 0);
                lImageGrid.Children.Add(mImageLayout);
                Grid.SetRow(mImageLayout, 1);
                mFooter = new Grid { Padding = new Thickness(5, 5, 5, 5) };
                mFooter.HorizontalOptions = LayoutOptions.Fill;
                mFooter.VerticalOptions = LayoutOptions.Fill;
                // Two columns of five auto rows give one slot per defect, matching the limit of
                // ten defects enforced on tap.
                mFooter.ColumnDefinitions.Add(new ColumnDefinition());
                mFooter.ColumnDefinitions.Add(new ColumnDefinition());
                mFooter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                mFooter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                mFooter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                mFooter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                mFooter.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                lFrameOuter.Content = lImageGrid;
                lFrameInner.Content = mFooter;
                lGrid.Children.Add(lFrameOuter);
                Grid.SetRow(lFrameOuter, 0);
                lGrid.Children.Add(lFrameInner);
                Grid.SetRow(lFrameInner, 1);
                this.RowDefinitions[0].Height = GridLength.Star;
                this.Children.Add(lGrid);
                Grid.SetColumnSpan(lGrid, 2);

                this.HorizontalOptions = LayoutOptions.Fill;
                this.VerticalOptions = LayoutOptions.FillAndExpand;
                var lImageResizer = DependencyService.Get<IImageResizer>();
                if (lImageResizer != null)
                {
                    mOriginalSize = lImageResizer.GetSize(DefectImage);
                }
                // An empty list is created so later code can count and append without null checks.
                if (Answer.Defects == null)
                {
                    Answer.Defects = new List<DefectModel>();
                }
                mAnswer = Answer;
                if (App.Api.ActiveChecklist != null)
                {
                    var lTemplate = App.Api.ActiveChecklist.Template;
                    if (lTemplate != null && lTemplate.DefectTypes != null)
                    {
                        mDefectTypes = new string[lTemplate.DefectTypes.Count];
                        for (int i = 0; i < lTemplate.DefectTypes.Count; i++)
                        {
                            mDefectTypes[i] = lTemplate.DefectTypes[i].Name;
                        }
                    }
                }
                // With no active checklist or no template types, a fixed list of types is used.
                if (mDefectTypes == null)
                {
                    mDefectTypes = new string[] { "CHIP", "SCRATCH", "DENT", "MARK", "RIP", "OTHER" };
                }
            }
            catch (Exception ex)
            {
            }
        }
        void ImgDefects_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                // Bounds are computed only once; later size changes keep the first result.
                if (mBounds == Rectangle.Zero)
                {
                    if (sender is Image)
                    {
                        Image img = (Image)sender;
                        double lScale = 1;
                        double lMargin = 0;
                        // Cross-multiplying compares aspect ratios without dividing. Example: a
                        // 400×200 view with an 800×600 picture gives 240000 > 160000, so the view
                        // is wider. Scale is 200/600 ≈ 0.333, drawn width ≈ 266.7 and side margin
                        // ≈ 66.7, so the bounds run from x 66.7 to 333.3 and from y 0 to 200.
                        if (img.Width * mOriginalSize.Height > img.Height * mOriginalSize.Width)
                        {
                            lScale = img.Height / mOriginalSize.Height;
                            double lWidth = mOriginalSize.Width * lScale;
                            lMargin = (img.Width - lWidth) / 2;
                            mBounds.Top = 0;
                            mBounds.Bottom = img.Height;
                            mBounds.Left = lMargin;
                            mBounds.Right = img.Width - lMargin;
                        }
                        else if (img.Width * mOriginalSize.Height < img.Height * mOriginalSize.Width)
                        {
                            // View taller than the picture: the picture fills the width and is
                            // centred vertically, leaving equal bands above and below.
                            lScale = img.Width / mOriginalSize.Width;
                            lMargin = (img.Height - (mOriginalSize.Height * lScale)) / 2;
                            mBounds.Top = lMargin;
                            mBounds.Bottom = img.Height - lMargin;
                            mBounds.Left = 0;
                            mBounds.Right = img.Width;
                        }
                        else
                        {
                            // Same ratio: the picture fills the whole view.
                            mBounds.Top = 0;
                            mBounds.Left = 0;
                            mBounds.Right = img.Width;
                            mBounds.Bottom = img.Height;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
        public void LayoutDefects()
        {
            try
            {
                //Update pixel data based on the bounds
                //Only execute for non new defects
                foreach (var o in mAnswer.Defects)
                {
                    // Defects with no stored pixel position get one from their relative position.
                    // Example: bounds left 66.7, width 266.7 and X 0.5 give Xpx of about 200.
                    if (o.Position.Xpx == 0 && o.Position.Ypx == 0)
                    {
                        o.Position.Xpx = (mBounds.Width * o.Position.X) + mBounds.Left;
                        o.Position.Ypx = (mBounds.Height * o.Position.Y) + mBounds.Top;
                    }
                }
                // Redraws icons and footer rows from the updated positions.
                SetAnswer(mAnswer);
            }
            catch (Exception ex)
            {
            }
        }
        private void MResetImage_Clicked(object sender, EventArgs e)
        {
            // Clears every defect and removes all icons, keeping the picture at child 0.
            mAnswer.Defects.Clear();
            while (mImageLayout.Children.Count > 1)
            {
                mImageLayout.Children.RemoveAt(mImageLayout.Children.Count - 1);
            }
            mResetImage.IsVisible = false;
        }
        public override void SetAnswer(VCAnswer Answer)
        {
            try
            {
                int count = 1;
                // Draws only when mLoaded is false and there are defects; iterating over a copy
                // keeps the loop unaffected by changes to the list.
                if (!mLoaded && Answer.Defects != null)
                {
                    double X, Y;
                    foreach (var o in Answer.Defects.ToArray())
                    {
                        // A stored pixel position wins; otherwise one is derived from the relative
                        // position and mBounds. The offset of 8 centres the 16×16 icon on the
                        // point.
                        if (o.Position.Xpx > 0 && o.Position.Ypx > 0)
                        {
                            X = o.Position.Xpx - 8;
                            Y = o.Position.Ypx - 8;
                        }
                        else
                        {
                            X = (mBounds.Width * o.Position.X) + mBounds.Left - 8;
                            Y = (mBounds.Height * o.Position.Y) + mBounds.Top - 8;
                        }
                        // The icon image name is built from the defect ID, so each number has its
                        // own picture.
                        Image img = new Image { Aspect = Aspect.AspectFit, WidthRequest = 16, Source = "No" + o.ID.ToString() + ".png", };
                        mImageLayout.Children.Add(img, new Rectangle(new Point(X, Y), new Size(16, 16)), AbsoluteLayoutFlags.None);
                        Grid grid = new Grid();
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                        Label lDefect = new Label { Text = o.ID.ToString() + ". " + o.Name };
                        grid.Children.Add(lDefect);
                        Grid.SetColumn(lDefect, 0);
                        // The camera label, which requests a photo, is only offered when editable.
                        if (!IsReadOnly)
                        {
                            var lPhoto = new Label { FontSize = 24, Text = "\uf030" };
                            lPhoto.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomePro");
                            lPhoto.SetDynamicResource(Label.TextColorProperty, "TextColor");
                            var tPhoto = new TapGestureRecognizer();
                            tPhoto.Tapped += DefectPhoto_Tapped;
                            lPhoto.GestureRecognizers.Add(tPhoto);
                            grid.Children.Add(lPhoto);
                            Grid.SetColumn(lPhoto, 1);
                        }
                        mFooter.Children.Add(grid);
                        // Slots fill column 0, rows 0–4, for defects 1–5, then column 1, rows 0–4,
                        // for defects 6–10. For example, count 7 goes to column 6/5 = 1, row 1.
                        Grid.SetColumn(grid, (count - 1) / 5);
                        Grid.SetRow(grid, count < 6 ? count - 1 : count - 6);
                        count++;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        public Command<Point> CanvasTappedCommand
        {
            get
            {
                // A new command wrapping OnCanvasTapped is built on each read.
                return new Command<Point>(p =>
                     OnCanvasTapped(p));
            }
        }
        public async void OnCanvasTapped(Point p)
        {
            var lTap = new TapGestureRecognizer();
            try
            {
                //Ignore tapped events outside of the image bounds
                if (p.X < mBounds.Left || p.X > mBounds.Right || p.Y < mBounds.Top ||
                    p.Y > mBounds.Bottom)
                {
                    return;
                }
                // The tap is converted to a fraction of the drawn picture. Example: bounds left
                // 66.7, width 266.7, top 0 and height 200, with a tap at (200, 100), give 0.5 and
                // 0.5.
                double relativeX = (p.X - mBounds.Left) / mBounds.Width;
                double relativeY = (p.Y - mBounds.Top) / mBounds.Height;
                double absoluteX = Math.Round(p.X - mBounds.Left);
                double absoluteY = Math.Round(p.Y - mBounds.Top);
                // With no pending defect, a new one is started and its icon drawn, but only while
                // fewer than ten exist.
                if (mDefect == null)
                {
                    if (mAnswer.Defects.Count < 10)
                    {
                        NewDefect(p.X, p.Y, relativeX, relativeY);
                        CreateIcon(p.X, p.Y, relativeX, relativeY);
                    }
                }
                else
                {
                    // While a defect is still pending, for example while the type sheet is open,
                    // the last icon is moved to the new point and its relative position updated
                    // instead of adding another.
                    if (mImageLayout.Children.Count > 1)
                    {
                        var lIcon = mImageLayout.Children[mImageLayout.Children.Count - 1];
                        mImageLayout.Children.RemoveAt(mImageLayout.Children.Count - 1);
                        mImageLayout.Children.Add(lIcon, new Rectangle(new Point(p.X - 8, p.Y - 8), new Size(16, 16)), AbsoluteLayoutFlags.None);
                        mDefect.Position.X = relativeX;
                        mDefect.Position.Y = relativeY;
                    }
                }
                if (mAnswer.Defects.Count < 10)
                {
                    Element lParent = Parent;
                    // Walks up the visual tree to the page hosting this control, which must exist
                    // to show the sheet.
                    while (!(lParent is Page))
                    {
                        lParent = lParent.Parent;
                    }

                    // Awaiting hands control back to the UI, so further taps can arrive before a
                    // type is chosen.
                    var lResult = await ((Page)lParent).DisplayActionSheet("DEFECT TYPE", "CANCEL", null, mDefectTypes);
                    // Choosing the cancel button drops the pending defect and its icon.
                    if (lResult == "CANCEL")
                    {
                        CancelDefect();
                        return;
                    }
                    // The ID is the defect's 1-based position in the list, which
                    // DefectPhoto_Tapped relies on to find it again.
                    mDefect.ID = mAnswer.Defects.Count + 1;
                    mDefect.Name = lResult;
                    mAnswer.Defects.Add(mDefect);
                    //Hide Confirm and cancel
                    mConfirmImage.IsVisible = false;
                    mCancelImage.IsVisible = false;
                    mResetImage.IsVisible = mAnswer.Defects.Count > 0;

                    Grid grid = new Grid();
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    Label lDefect = new Label { Text = mDefect.ID.ToString() + ". " + lResult };
                    grid.Children.Add(lDefect);
                    Grid.SetColumn(lDefect, 0);
                    Label lPhoto = new Label { FontSize = 24, Text = "\uf030" };
                    lPhoto.SetDynamicResource(Label.FontFamilyProperty, "FontAwesomePro");
                    lPhoto.SetDynamicResource(Label.TextColorProperty, "TextColor");
                    lTap.Tapped += DefectPhoto_Tapped;
                    lPhoto.GestureRecognizers.Add(lTap);
                    grid.Children.Add(lPhoto);
                    Grid.SetColumn(lPhoto, 1);
                    mFooter.Children.Add(grid);
                    // Same slot layout as in SetAnswer, based on the new count.
                    Grid.SetColumn(grid, (mAnswer.Defects.Count - 1) / 5);
                    Grid.SetRow(grid, mAnswer.Defects.Count < 6 ? mAnswer.Defects.Count - 1 : mAnswer.Defects.Count - 6);
                    // Clearing the pending defect lets the next tap start a new one.
                    mDefect = null;
                }
            }
            catch (Exception ex)
            {

            }

        }
        private void DefectPhoto_Tapped(object sender, EventArgs e)
        {
            DefectModel lDefect = null;
            try
            {
                if (sender is Label l)
                {
                    // The defect is found from the row's first label, whose text starts with its
                    // ID and a dot. Example: "3. DENT" parses to 3 and selects Defects[2].
                    string lText = ((Label)((Grid)l.Parent).Children[0]).Text;
                    if (int.TryParse(lText.Substring(0, lText.IndexOf('.')), out int i))
                    {
                        lDefect = mAnswer.Defects[i - 1];
                    }
                    if (lDefect != null && OnPhotoRequired != null)
                    {
                        // Listeners receive the whole answer and the chosen defect.
                        OnPhotoRequired(mAnswer, lDefect);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        private async void NewDefect(double PhysicalX, double PhysicalY, double AtX, double AtY)
        {
            // The new defect has no Position yet, so IsNew stays true until CreateIcon assigns
            // one.
            mDefect = new DefectModel();
            //Show Confirm and cancel
            mConfirmImage.IsVisible = true;
            mCancelImage.IsVisible = true;
            mResetImage.IsVisible = false;
        }
        private void CancelDefect()
        {
            //Remove the Highlight Icon
            if (mDefect != null && !mDefect.IsNew)
            {
                // An icon exists only once a Position was set, so only then is the last child
                // removed.
                mImageLayout.Children.RemoveAt(mImageLayout.Children.Count - 1);
            }
            mDefect = null;
            //Hide Confirm and cancel
            mConfirmImage.IsVisible = false;
            mCancelImage.IsVisible = false;
            // Reset is offered again only if confirmed defects remain.
            mResetImage.IsVisible = mAnswer.Defects.Count > 0;
        }
        private void CreateIcon(double PhysicalX, double PhysicalY, double AtX, double AtY)
        {
            try
            {
                // Position is set first, which turns IsNew false. The icon number is the ID the
                // defect will get if confirmed.
                mDefect.Position = new DefectLocation { X = AtX, Y = AtY, Xpx = PhysicalX, Ypx = PhysicalY };
                Image img = new Image { Aspect = Aspect.AspectFit, WidthRequest = 16, Source = "No" + (mAnswer.Defects.Count + 1).ToString() + ".png", };
                mImageLayout.Children.Add(img, new Rectangle(new Point(PhysicalX - 8, PhysicalY - 8), new Size(16, 16)), AbsoluteLayoutFlags.None);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
