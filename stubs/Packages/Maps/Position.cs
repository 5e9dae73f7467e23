// Stand-in for Xamarin.Forms.Maps (not served here): the Position the app reads.
namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double Latitude, double Longitude)
        {
            this.Latitude = Latitude;
            this.Longitude = Longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
