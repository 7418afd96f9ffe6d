/*
 * Holds a country name, countrycode and mobiledigit value, with no logic.
 */
namespace Community
{
    class ClassCountry
    {
        public string country { get; set; }
        public string countrycode { get; set; }
        public string mobiledigit { get; set; }
    }
}
