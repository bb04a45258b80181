// Stand-in for the Xamarin.Essentials package: the device's runtime permissions. The device user
// grants every permission except those named in the environment variable DEVICE_DENY (a comma
// list of class names, e.g. "Camera,LocationWhenInUse"), read at each call.
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Permissions
    {
        public abstract class BasePermission
        {
            /// <summary>Denied when the device user refuses this permission, else Granted.</summary>
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(IsRefused() ? PermissionStatus.Denied : PermissionStatus.Granted);
            }

            /// <summary>Asks the device user: Denied when they refuse it, else Granted.</summary>
            public virtual Task<PermissionStatus> RequestAsync()
            {
                return Task.FromResult(IsRefused() ? PermissionStatus.Denied : PermissionStatus.Granted);
            }

            bool IsRefused()
            {
                string deny = Environment.GetEnvironmentVariable("DEVICE_DENY");
                if (string.IsNullOrWhiteSpace(deny))
                    return false;
                string name = GetType().Name;
                return deny.Split(',').Any(n => string.Equals(n.Trim(), name, StringComparison.OrdinalIgnoreCase));
            }
        }

        public class LocationWhenInUse : BasePermission { }

        public class LocationAlways : BasePermission { }

        public class StorageRead : BasePermission { }

        public class StorageWrite : BasePermission { }

        public class Camera : BasePermission { }
    }
}
