/*
 * Describes one community event with its dates, counts, per-head amount, and the flags a view uses
 * to show or hide actions.
 */
using System;

namespace Community.Models
{
    public class ModelEventMst
    {
        public decimal eventid { get; set; }
        public decimal communityid { get; set; }
        public string communityname { get; set; }
        public string communityalias { get; set; }
        public DateTime startdate { get; set; }
        public string title { get; set; }
        public string notes { get; set; }
        public DateTime enddate { get; set; }
        public DateTime eventdate { get; set; }
        public decimal paxcount { get; set; }
        public decimal presentcount { get; set; }
        /// <summary>
        /// Formats enddate as dd-MMM-yyyy text.
        /// </summary>
        public string _enddate { get { return enddate.ToString("dd-MMM-yyyy"); } }
        /// <summary>
        /// paxcount is truncated to int and printed after the localized PersonCount label, so 12.9
        /// shows as 12.
        /// </summary>
        public string _paxcount { get { return AppResources.Resources.PersonCount + " " + ((int)paxcount).ToString(); } }
        public decimal amountperpax { get; set; }
        public bool addguest { get; set; }
        public bool isedit { get; set; }
        public bool isadmin { get; set; }
        public bool showconfirmation { get; set; }
        public bool showpending { get; set; }
        public bool startpresent { get; set; }
        /// <summary>
        /// True only for a presentcount above zero; zero or a negative value gives false.
        /// </summary>
        public bool showcounts { get { if (presentcount > 0) { return true; } return false; } }
        public bool showqrcode { get; set; }
        public bool showinvitation { get; set; }
    }
}
