// Stand-in for the Rg.Plugins.Popup package: its start-up call from the Android activity.
namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        internal static bool IsInitialized { get; private set; }

        /// <summary>Called once by the activity; there is no native layer to set up.</summary>
        public static void Init(object context, object bundle)
        {
            IsInitialized = true;
        }
    }
}
