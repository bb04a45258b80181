// Stand-in for the Xamarin.Essentials package: its hooks in the Android activity.
using System;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        /// <summary>Called once by the activity; there is nothing to set up.</summary>
        public static void Init(object activity, object bundle)
        {
        }

        /// <summary>
        /// Called by the activity with the answers to a permission request. Requests here are
        /// answered at once (see Permissions), so none is waiting for them.
        /// </summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }
}
