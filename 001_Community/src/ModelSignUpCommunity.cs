/*
 * Holds one community sign-up record: id, names, contact person, support number, city and sign-up
 * time.
 */
using System;

namespace Community
{
    class ModelSignUpCommunity
    {
        public int id { get; set; }
        public string communityname { get; set; }
        public string contactperson { get; set; }
        public string custcareno { get; set; }
        public DateTime signupon { get; set; }
        /// <summary>
        /// Read-only text of signupon to the minute, rebuilt on each read with current-culture
        /// month names.
        /// </summary>
        public string mSignupOn { get
            {
                return signupon.ToString("dd-MMM-yyyy HH:mm");
            }
        }
        public string nativename { get; set; }
        public string cityname { get; set; }
    }
}
