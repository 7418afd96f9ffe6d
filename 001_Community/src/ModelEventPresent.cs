/*
 * Holds one attendance record for an event, with read-only helpers for display, and groups such
 * records under a city name in an observable collection so that bound views see items being added
 * or removed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Community
{
    public class ModelEventPresent
    {
        public decimal presentid { get; set; }
        public string cityname { get; set; }
        public string membername { get; set; }
        public decimal eventid { get; set; }
        public decimal familyid { get; set; }
        public decimal noofpax { get; set; }
        /// <summary>
        /// The cast drops any fraction, so a noofpax of 2.7 shows as 2.
        /// </summary>
        public int _noofpax { get { return (int)noofpax; } }
        public decimal amountperpax { get; set; }
        public decimal? paidamount { get; set; }
        public string remarks { get; set; }
        public DateTime updatedt { get; set; }
        /// <summary>
        /// The month abbreviation follows the current culture.
        /// </summary>
        public string _updatedt { get { return updatedt.ToString("dd-MMM-yyyy"); } }
        public bool isdelete { get; set; }


        public bool isPaid { 
            get {
                // A null paidamount compares as false, so a missing amount and zero both give
                // false.
                if (paidamount > 0)
                    return true;
                return false;
            } 
        }

        

    }

    class EventPresentGroup : ObservableCollection<ModelEventPresent>
    {
        public string Cityname { get; private set; }
        public EventPresentGroup(string cityname)
        {
            Cityname = cityname;
        }
        /// <summary>
        /// The base constructor copies the source items into this collection.
        /// </summary>
        public EventPresentGroup(string cityname, IEnumerable<ModelEventPresent> source)
            : base(source)
        {
            Cityname = cityname;
        }
    }
}
