/*
 * A Xamarin.Forms map built around a starting region that also carries a settable list of
 * CustomPin objects.
 */
using System.Collections.Generic;

using Xamarin.Forms.Maps;

namespace TalroRen
{
    public class CustomMap : Map
    {
        public List<CustomPin> CustomPins { get; set; }

        public CustomMap(MapSpan region) : base(region)
        {
            
        }
    }
}
