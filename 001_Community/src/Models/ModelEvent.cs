/*
 * ModelGetEvent holds one response to an event, keyed by presentid and eventid, with notes, guest
 * count, persons and a per-head amount. ModelAlert holds a community alert text with its start and
 * end dates.
 */
using System;
using Community.AppResources;

namespace Community.Models
{
    public class ModelGetEvent
    {
        public double presentid { get; set; }
        public double eventid { get; set; }
        public string notes { get; set; }
        public decimal noofpax { get; set; }
        public int persons { get; set; }
        public double amountperpax { get; set; }
    }
    public class ModelAlert
    {
        public double id { get; set; }
        public double communityid { get; set; }
        public string alert { get; set; }
        public DateTime startdate { get; set; }
        public DateTime enddate { get; set; }
    }
}
