/*
 * Holds one job posting as plain properties: the posting's own fields, the deadline and a view
 * count, alongside display fields such as category, community, native, member and city names and
 * contact numbers. No logic here fills or checks these values.
 */
using System;

namespace Community
{
    class ModelJobs
    {
        public string jobsid { get; set; }
        public string categoryid { get; set; }
        public int createby { get; set; }
        public DateTime createdate { get; set; }
        public string compname { get; set; }
        public string compaddress { get; set; }
        public int cityid { get; set; }
        public string emailid { get; set; }
        public string requirement { get; set; }
        public DateTime lastdate { get; set; }
        /// <summary>
        /// Computed on every read with no setter, using the current culture's abbreviated month, so
        /// an unset lastdate shows as 01-Jan-0001 in English cultures.
        /// </summary>
        public string _lastdate { get { return lastdate.ToString("dd-MMM-yyyy"); } }
        public string categoryname { get; set; }
        public int communityid { get; set; }
        public string communityname { get; set; }
        public string nativename { get; set; }
        public string membername { get; set; }
        public string cityname { get; set; }
        public string countrycode { get; set; }
        public string mobileno { get; set; }
        public string alternateno { get; set; }
        public int viewcount { get; set; }

    }
}
