// Stand-in for the Xamarin.Forms.Maps package: a point on the map.
namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
