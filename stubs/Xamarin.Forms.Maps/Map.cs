// Stand-in for the Xamarin.Forms.Maps package: a map view. It is a model only: no tiles are
// drawn; the device's screen lists its pins.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        readonly ObservableCollection<Pin> pins = new ObservableCollection<Pin>();

        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        /// <summary>The region the map shows.</summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>Whether the user's own location is marked on the map.</summary>
        public bool IsShowingUser { get; set; }

        /// <summary>The markers on the map, in the order they were added.</summary>
        public IList<Pin> Pins => pins;
    }
}
