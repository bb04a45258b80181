// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that shows a Forms app.
using Android.StandIn;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>The layout resource of the tab bar; the device draws no native bars.</summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>The layout resource of the toolbar; the device draws no native bars.</summary>
        public static int ToolbarResource { get; set; }

        /// <summary>Shows the app's MainPage on the device; the device then starts the app.</summary>
        protected void LoadApplication(Application application)
        {
            Handset.Require().Load(application);
        }
    }
}
