// Stands in for Android.OS.Process: the app's process, which the device can kill.
using Android.StandIn;

namespace Android.OS
{
    public static class Process
    {
        public static int MyPid()
        {
            return System.Environment.ProcessId;
        }

        /// <summary>Killing the app's own process ends the device at once: nothing is saved.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                Handset.Current?.Kill();
        }
    }
}
