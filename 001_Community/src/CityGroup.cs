/*
 * Groups ModelCityMst items under one country so a grouped list can show CountryCode and Country
 * as its header. The first constructor starts empty, the second copies the items from source, and
 * both header values are fixed after construction.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Community.Models;

namespace Community
{
    class CityGroup : ObservableCollection<ModelCityMst>
    {
        public string CountryCode { get; private set; }
        public string Country { get; private set; }
        public CityGroup(string countrycode, string country)
        {
            CountryCode = countrycode;
            Country = country;
        }

        public CityGroup(string countrycode, string country, IEnumerable<ModelCityMst> source) : base(source)
        {
            CountryCode = countrycode;
            Country = country;
        }
    }
}
