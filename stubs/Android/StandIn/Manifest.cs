// Part of the Android stand-in: the installed app's AndroidManifest.xml, read as Android reads it.
using System;
using System.IO;
using System.Xml.Linq;

namespace Android.StandIn
{
    sealed class Manifest
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public string Package { get; private set; }
        public string VersionName { get; private set; }
        public int VersionCode { get; private set; }

        /// <summary>Reads the manifest the app's build put beside its assembly.</summary>
        public static Manifest Read(string path)
        {
            if (!File.Exists(path))
                throw new InvalidOperationException("The app is not installed: no AndroidManifest.xml at " + path);
            var root = XDocument.Load(path).Root;
            return new Manifest
            {
                Package = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(AndroidNs + "versionName"),
                VersionCode = (int?)root.Attribute(AndroidNs + "versionCode") ?? 1
            };
        }
    }
}
