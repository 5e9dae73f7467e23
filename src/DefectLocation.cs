namespace DriverApp
{
    /// <summary>
    /// A point on a picture: X and Y relative to the picture (0 to 1) for defects, or the touch
    /// point for signature strokes; Xpx and Ypx where the mark was drawn on the screen.
    /// </summary>
    public class DefectLocation
    {
        public DefectLocation()
        {
        }

        public DefectLocation(double X, double Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Xpx { get; set; }
        public double Ypx { get; set; }
    }
}
