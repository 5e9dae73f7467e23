/*
 * A latitude and longitude pair that can be built from a Xamarin.Forms.Maps Position.
 */
using Xamarin.Forms.Maps;

namespace DriverApp.Models
{
    public class Coordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// Only the exact point (0, 0) is invalid; a point with one zero axis, such as (0, 12.5),
        /// is still valid.
        /// </summary>
        public bool ValidCoordinates => ((Latitude != 0) || (Longitude != 0));

        public static Coordinates FromMapPosition(Position Pos)
        {
            var result = new Coordinates()
            {
                Latitude = Pos.Latitude,
                Longitude = Pos.Longitude
            };
            return result;
        }

    }
}
