// Stand-in for the Xam.Plugin.Geolocator package: the device's location service.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.Geolocator.Abstractions
{
    public interface IGeolocator
    {
        /// <summary>The accuracy asked for, in metres.</summary>
        double DesiredAccuracy { get; set; }

        /// <summary>The current location; throws when the device has no fix.</summary>
        Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false);
    }
}
