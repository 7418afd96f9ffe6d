/*
 * Declares the payment record and a pending-fee record. Their read-only properties only format
 * stored fields for display: dates in dd-MMM-yyyy form and phone numbers with a plus sign and
 * country code.
 */
using System;

namespace Community
{
    class ModelPayments
    {        
        public decimal id { get; set; }
        public DateTime paydate { get; set; }
        public string paydate_gmt { get { return this.paydate.ToString("dd-MMM-yyyy");}}
        public decimal trantype { get; set; }
        public string trantype_name { get; set; }
        public string payto { get; set; }
        public string payremarks { get; set; }
        public decimal payamount { get; set; }
    }
    public class ClsPendingFees
    {
        public int communityid { get; set; }
        public int familyid { get; set; }
        public int yearid { get; set; }
        public string membername { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        /// <summary>
        /// Yields the fee period as two formatted dates joined by " to ", both in dd-MMM-yyyy form
        /// under the current culture.
        /// </summary>
        public string FromTo { get { return startdate.ToString("dd-MMM-yyyy") + " to " + enddate.ToString("dd-MMM-yyyy"); } }
        public decimal feesamount { get; set; }
        public string nativename { get; set; }
        public string countrycode { get; set; }
        public string mobileno { get; set; }
        public string alternateno { get; set; }
        public string _mobileno { get { return"+" + this.countrycode + this.mobileno; } }
        /// <summary>
        /// Uses the same countrycode as the main number, so countrycode "1" and alternateno
        /// "5550101" give "+15550101". An empty alternate number still yields "+" plus the code.
        /// </summary>
        public string _alternateno { get { return "+" + this.countrycode + this.alternateno; } }
    }
}
