// Stand-in for the Xamarin.Forms.Maps package: a distance on the map.
namespace Xamarin.Forms.Maps
{
    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles)
        {
            return new Distance(miles * MetersPerMile);
        }
    }
}
