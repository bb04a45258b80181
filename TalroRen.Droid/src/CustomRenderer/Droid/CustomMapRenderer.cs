/*
 * Android map renderer for CustomMap that colours pins. On each element change it takes the
 * CustomPins list from the new CustomMap. While building each native marker, a CustomPin with a
 * non-default Color gets the standard marker icon tinted to that colour's hue.
 */
using System.Collections.Generic;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using TalroRen;
using Android.Gms.Maps.Model;

[assembly: ExportRenderer(typeof(TalroRen.CustomMap), typeof(CustomRenderer.Droid.CustomMapRenderer))]
namespace CustomRenderer.Droid
{
    public class CustomMapRenderer : MapRenderer
    {
        private List<CustomPin> customPins;

        public CustomMapRenderer(Android.Content.Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // The cast relies on the assembly export, which attaches this renderer only to
                // CustomMap elements.
                var formsMap = (CustomMap)e.NewElement;
                customPins = formsMap.CustomPins;
            }
        }

        protected override void OnMapReady(Android.Gms.Maps.GoogleMap map)
        {
            base.OnMapReady(map);
        }

        protected override MarkerOptions CreateMarker(Xamarin.Forms.Maps.Pin pin)
        {
            var marker = base.CreateMarker(pin);

            if(pin is CustomPin customPin)
            {
                // Pins left at Color.Default keep the icon chosen by the base renderer.
                if (customPin != null && customPin.Color != Xamarin.Forms.Color.Default)
                {
                    // GetHue returns degrees from 0 to 360, and the modulo maps 360 to 0 to fit
                    // DefaultMarker's range of 0 up to but not including 360. For example, pure
                    // green gives hue 120, which draws a green pin.
                    var hue = customPin.Color.ToAndroid().GetHue() % 360;
                    marker.SetIcon(BitmapDescriptorFactory.DefaultMarker(hue));
                }
            }

            return marker;
        }
    }
}
