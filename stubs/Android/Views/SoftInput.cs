// Stands in for Android.Views.SoftInput: how the window makes room for the keyboard.
using System;

namespace Android.Views
{
    [Flags]
    public enum SoftInput
    {
        AdjustResize = 0x10
    }
}
