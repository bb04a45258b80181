// Stand-in for the Xam.Plugin.Geolocator package: the device's GPS. The device's location is the
// environment variable DEVICE_LOCATION ("lat,lon", invariant culture), read at each request;
// when it is unset or empty the GPS is off and a request fails.
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator
{
    public static class CrossGeolocator
    {
        static readonly IGeolocator current = new DeviceGeolocator();

        public static IGeolocator Current => current;
    }

    class DeviceGeolocator : IGeolocator
    {
        public double DesiredAccuracy { get; set; } = 100;

        public Task<Position> GetPositionAsync(TimeSpan? timeout = null, CancellationToken? token = null, bool includeHeading = false)
        {
            token?.ThrowIfCancellationRequested();

            string value = Environment.GetEnvironmentVariable("DEVICE_LOCATION");
            if (string.IsNullOrWhiteSpace(value))
                throw new InvalidOperationException("No location fix: the GPS is off.");

            string[] parts = value.Split(',');
            if (parts.Length != 2)
                throw new FormatException("DEVICE_LOCATION must be \"lat,lon\".");

            double latitude = double.Parse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            double longitude = double.Parse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            return Task.FromResult(new Position(latitude, longitude));
        }
    }
}
