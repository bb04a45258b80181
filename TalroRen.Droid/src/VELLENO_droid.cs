/*
 * Static holder where MainActivity.OnCreate stores the running activity; trigger is a process-wide
 * boolean flag.
 */
using System.Runtime.Versioning;
using Android.Content;
using Android.OS;
using Java.IO;
using Xamarin.Forms;
using static Xamarin.Forms.Color;

namespace TalroRen.Droid
{
    public static class VELLENO_droid
    {
        public static MainActivity mainActivity;
        public static bool trigger;
    }
}
