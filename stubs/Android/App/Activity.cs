// Stands in for Android.App.Activity: one screen of the app, created and driven by the device.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>The theme resource set last (SetTheme); the device draws no theme.</summary>
        public int ThemeResource { get; private set; }

        public ScreenOrientation RequestedOrientation { get; set; }

        public bool IsFinishing { get; private set; }

        /// <summary>Run by the device on its main thread when the activity starts.</summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>The answer to a permission request the activity made.</summary>
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void SetTheme(int resid)
        {
            ThemeResource = resid;
        }

        /// <summary>Closes the activity: the app goes to sleep (its Properties are saved) and the device ends.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Handset.Require().Finish();
        }

        internal void Create(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }
    }
}
