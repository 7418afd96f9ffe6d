/*
 * News item with posting and end dates and a ready-made display text.
 */
using System;

namespace Community.Models
{
    class ModelNewsBoard
    {
        public decimal id { get; set; }
        public decimal communityid { get; set; }
        public DateTime newsdate { get; set; }
        public string news { get; set; }
        public DateTime enddate { get; set; }
        /// <summary>
        /// Display text is "Dt. ", the formatted news date, a blank line, then the news body.
        /// </summary>
        public string newsboard => "Dt. " + newsdate.ToString("dd-MMM-yyyy") + "\n\n" + news;
        public string _enddate => enddate.ToString("dd-MMM-yyyy");
    }
}
