// Stands in for Android.App.Application: the app's own context, reachable from anywhere.
using Android.StandIn;

namespace Android.App
{
    public class Application : Android.Content.Context
    {
        /// <summary>The application context of the app running on the device.</summary>
        public static Android.Content.Context Context => Handset.Require().ApplicationContext;
    }
}
