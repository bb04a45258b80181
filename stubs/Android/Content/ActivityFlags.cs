// Stands in for Android.Content.ActivityFlags: how an intent starts its activity.
using System;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000
    }
}
