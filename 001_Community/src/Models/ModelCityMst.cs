/*
 * City row with counts of families and persons, plus derived values for display.
 */
namespace Community.Models
{
    class ModelCityMst
    {
        public decimal cityid { get; set; }
        public decimal communiyid { get; set; }
        public bool isnative { get; set; }
        public string cityname { get; set; }
        public string statename { get; set; }
        public string country { get; set; }
        public string countrycode { get; set; }
        public string cityinfo { get; set; }
        public decimal mobiledigit { get; set; }
        /// <summary>
        /// Explicit cast truncates the decimal toward zero, so 10.0 becomes 10.
        /// </summary>
        public int _mobiledigit => (int)mobiledigit;
        public bool isresident { get; set; }
        public bool issignup { get; set; }
        /// <summary>
        /// City and state joined by a comma, so "A" and "B" give "A, B".
        /// </summary>
        public string fullcityname => cityname + ", " + statename;
        public int familycount { get; set; }
        public int personscount { get; set; }
    }
}
