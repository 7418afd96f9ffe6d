// Stands in for Xamarin.Essentials Location, Geolocation and Geocoding: the GPS gives the phone's
// position (StandIn.Gps, set by the launcher from COMMUNITY_POSITION and its go command); the
// geocoder knows the places the launcher named (COMMUNITY_PLACE, go), each around the point where
// it was named.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
        // A new fix of the phone's position; null, as on a phone that has no fix, when it has none.
        public static Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken = default)
        {
            var at = StandIn.Gps.Read();
            return Task.FromResult(at == null ? null : new Location(at.Latitude, at.Longitude));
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
        // The named place nearest to the point (within 2 km); elsewhere a place with no names.
        public static Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            var place = StandIn.Gps.PlaceAt(new Location(latitude, longitude)) ?? new Placemark();
            place.Location = new Location(latitude, longitude);
            return Task.FromResult<IEnumerable<Placemark>>(new[] { place });
        }
    }
}

namespace Xamarin.Essentials.StandIn
{
    public static class Gps
    {
        static readonly object gate = new object();
        static Location position;
        static readonly List<(Location at, string[] names)> places = new List<(Location, string[])>();

        /// <summary>How many fixes the app has asked for.</summary>
        public static int Reads { get; private set; }

        /// <summary>Moves the phone (null: no fix); names, "sublocality,locality,adminarea,postalcode,countrycode", name the place there.</summary>
        public static void MoveTo(Location at, string names = null)
        {
            lock (gate)
            {
                position = at;
                if (at != null && !string.IsNullOrWhiteSpace(names)) places.Add((at, names.Split(',').Select(n => n.Trim()).ToArray()));
            }
        }

        /// <summary>A phone just switched on: no fix, no places known.</summary>
        public static void Reset()
        {
            lock (gate) { position = null; places.Clear(); Reads = 0; }
        }

        internal static Location Read()
        {
            lock (gate) { Reads++; return position; }
        }

        internal static Placemark PlaceAt(Location point)
        {
            lock (gate)
            {
                var near = places.Where(p => Location.CalculateDistance(p.at, point, DistanceUnits.Kilometers) <= 2)
                    .OrderBy(p => Location.CalculateDistance(p.at, point, DistanceUnits.Kilometers)).Select(p => p.names).FirstOrDefault();
                if (near == null) return null;
                string Name(int i) => i < near.Length ? near[i] : "";
                string country = Name(4);
                try { country = new RegionInfo(Name(4)).EnglishName; } catch (ArgumentException) { }
                return new Placemark { FeatureName = Name(0), SubLocality = Name(0), Locality = Name(1), AdminArea = Name(2), PostalCode = Name(3), CountryCode = Name(4), CountryName = country };
            }
        }
    }
}
