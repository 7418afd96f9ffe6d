/*
 * Matrimonial fair record with dates, address, fees per gender and preformatted date and time
 * strings for display.
 */
using System;

namespace Community.Models
{
    public class ModelMatrimonialFair
    {
        public int fairid { get; set; }
        public int communityid { get; set; }
        public string communityname { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
        /// <summary>
        /// Day, abbreviated month and four-digit year, with month names from the current culture.
        /// </summary>
        public string _enddate => enddate.ToString("dd-MMM-yyyy");
        public string remarks { get; set; }
        public DateTime fairdate { get; set; }
        public string _fairdate => fairdate.ToString("dd-MMM-yyyy");
        /// <summary>
        /// 12-hour clock with the AM/PM designator, taken from the same fairdate.
        /// </summary>
        public string _fairtime => fairdate.ToString("hh:mm tt");
        public string address { get; set; }
        public decimal femaleamount { get; set; }
        public decimal maleamount { get; set; }

    }
}
