// Stands in for Android.Content.Context: the app's package, its files and the activities it starts.
using System.IO;
using Android.Content.PM;
using Android.StandIn;

namespace Android.Content
{
    public abstract class Context
    {
        /// <summary>The package name from the app's AndroidManifest.xml.</summary>
        public string PackageName => Handset.Require().Manifest.Package;

        public PackageManager PackageManager => new PackageManager();

        /// <summary>
        /// The app's folder on external storage, $DEVICE_DIR/files, or the named folder in it; it
        /// is created when missing.
        /// </summary>
        public Java.IO.File GetExternalFilesDir(string type)
        {
            var path = Path.Combine(Handset.Require().Dir, "files");
            if (!string.IsNullOrEmpty(type))
                path = Path.Combine(path, type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>Another app opens what the intent names; the device prints it.</summary>
        public void StartActivity(Intent intent)
        {
            Handset.Require().Open(intent.Data?.ToString() ?? intent.Action);
        }
    }
}
