// Stands in for Xamarin.Forms.Forms of Xamarin's Android platform: starts Forms on the device.
using Android.Content;
using Android.OS;
using Android.StandIn;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity Forms was started with.</summary>
        public static Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Hands Forms the device: its platform services, screen, resources and the store of the
        /// app's Properties.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Handset.Require().InitForms();
            IsInitialized = true;
        }
    }
}
