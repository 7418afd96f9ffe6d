/*
 * Plain data record for a city tied to a community, with its country dialling code, expected
 * mobile number digit count and an SMS-enabled flag.
 */
namespace Community.Models
{
    class ClassCityMst
    {
        public decimal cityid { get; set; }
        public decimal communityid { get; set; }
        public bool	isnative { get; set; }
        public string cityname { get; set; }
        public string statename { get; set; }
        public string country { get; set; }
        public string countrycode { get; set; }
        public decimal mobiledigit { get; set; }
        public bool smsenable { get; set; }
    }
}
