/*
 * Declares data shapes for death notices, receipt and expense totals, receipts, and the lookup
 * lists of receipt purposes and transaction types. Only ModelReceipts computes anything: a
 * formatted copy of its receipt date.
 */
using System;

namespace Community
{
    class ModelDeathNotes
    {
        public string deathid { get; set; }
        public int personid { get; set; }
        public DateTime deathdate { get; set; }
        public DateTime publishdate1 { get; set; }
        public DateTime publishdate2 { get; set; }
        public string deathnotes { get; set; }
        public int publishby { get; set; }
    }

    class ModelRecExp
    {
        public decimal recexpid { get; set; }
        public string recexptype { get; set; }
        public decimal netamount { get; set; }

    }

    class ModelReceipts
    {
        public decimal id { get; set; }
        public DateTime recdate { get; set; }
        /// <summary>
        /// Formats recdate as a two-digit day, an abbreviated month name and a four-digit year
        /// joined by hyphens, using the current culture's month names. The stored value is
        /// formatted as it is, with no time-zone conversion.
        /// </summary>
        public string recdate_gmt { get { return this.recdate.ToString("dd-MMM-yyyy"); } }
        public decimal recfor { get; set; }
        public string recfor_name { get; set; }
        public decimal trantype { get; set; }
        public string trantype_name { get; set; }
        public string recfrom { get; set; }
        public string recremarks { get; set; }
        public decimal recamount { get; set; }
    }

    class ModelReceiptFor
    {        
        public decimal id { get; set; }
        public string recfor { get; set; }
    }

    class ModelTranType
    {
        public decimal id { get; set; }
        public string trantype { get; set; }
    }
}
