/*
 * Describes one user account row: person, family and community ids, user type, contact and device
 * info, last login time, and flags for view and login actions.
 */
using System;

namespace Community
{
    class ModelUserMst
    {
        public decimal personid { get; set; }
        public decimal communityid { get; set; }
        public decimal familyid { get; set; }
        public string membername { get; set; }
        public decimal usertype { get; set; }
        public string countrycode { get; set; }
        public string mobileno { get; set; }
        /// <summary>
        /// Always puts a plus sign and countrycode first, even when mobileno is empty.
        /// </summary>
        public string fullmobileno { get { return "+" + countrycode + mobileno; } }
        public string deviceinfo { get; set; }
        public string notification_id { get; set; }
        public DateTime logintime { get; set; }
        public string nativename { get; set; }
        public string cityname { get; set; }
        public string usertypename { get; set; }
        public decimal members { get; set; }
        /// <summary>
        /// Appends members in parentheses after a fixed label literal; decimal text keeps its
        /// scale, so 3.0 prints as 3.0.
        /// </summary>
        public string _membername { get { return membername + " ( વ્યક્તિ " + members.ToString() + " )"; } }
        public bool fullview { get; set; }
        public bool loginas { get; set; }
        public bool logout { get; set; }
    }
}
