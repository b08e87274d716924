// Stand-in for Xamarin.Essentials' Geolocation: this machine has no GPS, so there is no fix
// unless a caller sets LastKnownLocation and CurrentLocation.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Geolocation
    {
        public static Location LastKnownLocation { get; set; }

        public static Location CurrentLocation { get; set; }

        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(LastKnownLocation);

        /// <summary>
        /// Ignores the request's accuracy and timeout and asks no permission; Xamarin.Essentials
        /// requests location permission and waits up to the timeout for a fix.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            if (CurrentLocation == null)
            {
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            }
            return Task.FromResult(CurrentLocation);
        }
    }

    public class GeolocationRequest
    {
        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class Location
    {
        public Location(double latitude, double longitude, DateTimeOffset timestamp)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = timestamp;
        }

        public DateTimeOffset Timestamp { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? Altitude { get; set; }
    }
}
