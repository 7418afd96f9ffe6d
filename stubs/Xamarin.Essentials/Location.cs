// Stands in for Xamarin.Essentials Location, Geolocation and Geocoding: the phone's position is
// the setting COMMUNITY_POSITION ("lat,lon"); there is no geocoding service here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum DistanceUnits { Kilometers, Miles }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        // Great-circle (haversine) distance, on the mean earth radius as Essentials does.
        public static double CalculateDistance(Location locationStart, Location locationEnd, DistanceUnits units)
        {
            double rad(double deg) => deg * Math.PI / 180;
            var dLat = rad(locationEnd.Latitude - locationStart.Latitude);
            var dLon = rad(locationEnd.Longitude - locationStart.Longitude);
            var a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(rad(locationStart.Latitude)) * Math.Cos(rad(locationEnd.Latitude)) * Math.Pow(Math.Sin(dLon / 2), 2);
            return (units == DistanceUnits.Kilometers ? 6371.0 : 3958.8) * 2 * Math.Asin(Math.Sqrt(a));
        }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) => DesiredAccuracy = accuracy;

        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout) : this(accuracy) => Timeout = timeout;

        public GeolocationAccuracy DesiredAccuracy { get; set; }

        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        // null, as on a phone that has no fix, when the setting is not there.
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken = default)
        {
            var parts = (Environment.GetEnvironmentVariable("COMMUNITY_POSITION") ?? "").Split(',');
            if (parts.Length != 2) return Task.FromResult<Location>(null);
            return Task.FromResult(new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }

    public class Placemark
    {
        public Location Location { get; set; }
        public string CountryCode { get; set; } = "";
        public string CountryName { get; set; } = "";
        public string FeatureName { get; set; } = "";
        public string PostalCode { get; set; } = "";
        public string SubLocality { get; set; } = "";
        public string Thoroughfare { get; set; } = "";
        public string SubThoroughfare { get; set; } = "";
        public string Locality { get; set; } = "";
        public string AdminArea { get; set; } = "";
    }

    public static class Geocoding
    {
        // No geocoding service is reachable: the point comes back as a place with no names.
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) =>
            Task.FromResult<IEnumerable<Placemark>>(new[] { new Placemark { Location = new Location(latitude, longitude) } });
    }
}
