/*
 * Plain record for a latitude and longitude with their address parts: feature name, locality,
 * admin area, country code and name, and postal code.
 */
namespace Community.Models
{
    public class ModelGeoLocation
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string FeatureName { get; set; }
        public string Locality { get; set; }
        public string AdminArea { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string PostalCode { get; set; }
    }
}
