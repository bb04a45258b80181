// Stand-in for the Microsoft.AppCenter package: starting the analytics and crash services.
// No analytics service exists here, so nothing is recorded or sent.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Accepts the app secret and the service types; starts nothing.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
