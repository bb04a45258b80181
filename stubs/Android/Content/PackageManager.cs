// Stands in for Android.Content.PM: the installed package's information and the manifest enums.
using System;
using Android.StandIn;

namespace Android.Content.PM
{
    public class PackageManager
    {
        /// <summary>The app's versionName and versionCode, as its AndroidManifest.xml declares them.</summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            var manifest = Handset.Require().Manifest;
            // Here flags is ignored, and an unknown package throws InvalidOperationException,
            // unlike Android, which throws PackageManager.NameNotFoundException.
            if (packageName != manifest.Package)
                throw new InvalidOperationException("Package not installed: " + packageName);
            return new PackageInfo { PackageName = manifest.Package, VersionName = manifest.VersionName, VersionCode = manifest.VersionCode };
        }
    }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}
