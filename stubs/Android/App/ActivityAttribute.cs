// Stands in for Android.App.ActivityAttribute: how an activity is declared in the app's manifest.
using System;
using Android.Content.PM;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }

        /// <summary>The activity the launcher starts; Phone.Launch looks for it.</summary>
        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }
}
