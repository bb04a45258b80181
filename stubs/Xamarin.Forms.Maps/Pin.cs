// Stand-in for the Xamarin.Forms.Maps package: a marker on the map.
namespace Xamarin.Forms.Maps
{
    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public Position Position { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
    }
}
