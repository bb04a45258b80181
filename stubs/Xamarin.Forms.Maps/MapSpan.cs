// Stand-in for the Xamarin.Forms.Maps package: the region a map shows.
namespace Xamarin.Forms.Maps
{
    public sealed class MapSpan
    {
        MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        /// <summary>The region within the given distance of the centre.</summary>
        public static MapSpan FromCenterAndRadius(Position center, Distance radius)
        {
            return new MapSpan(center, radius);
        }
    }
}
