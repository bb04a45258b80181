/*
 * A map pin that also carries a name, a URL and a color.
 */
using Xamarin.Forms.Maps;
using Xamarin.Forms;

namespace TalroRen
{
    public class CustomPin : Pin
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public Color Color { get; set; }
    }
}
