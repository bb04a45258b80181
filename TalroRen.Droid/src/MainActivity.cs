/*
 * The launcher activity. It fixes the screen to portrait and picks the toolbar and tab layouts and
 * the main theme before the base activity is created. It then stores itself in
 * VELLENO_droid.mainActivity and initialises Forms, the popup, maps, Essentials and cached-image
 * libraries before loading App.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Android.Views;
using Rg.Plugins.Popup;
using FFImageLoading.Forms.Platform;

namespace TalroRen.Droid
{
    [Activity(Label = "talroRen", Icon = "@drawable/icon", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            TabLayoutResource = Resource.Layout.Tabbar;
            ToolbarResource = Resource.Layout.Toolbar;
            // The splash theme named in the attribute is replaced here, before base.OnCreate
            // builds the window.
            SetTheme(Resource.Style.MainTheme);

            RequestedOrientation = ScreenOrientation.Portrait;

            base.OnCreate(bundle);

            VELLENO_droid.mainActivity = this;

            // All of these set-up calls come before LoadApplication, so the pages App creates can
            // use these libraries.
            Xamarin.Forms.Forms.Init(this, bundle);
            Popup.Init(this, bundle);
            Xamarin.FormsMaps.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);
            CachedImageRenderer.Init(true);


            LoadApplication(new App());
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Permission results are forwarded to Essentials so that its pending permission
            // requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

    }
}
