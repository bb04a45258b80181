// Stand-in for the Xamarin.Forms.Maps package: its start-up call from the Android activity.
namespace Xamarin
{
    public static class FormsMaps
    {
        /// <summary>Called once by the activity; there is no map service to set up.</summary>
        public static void Init(object activity, object bundle)
        {
        }
    }
}
