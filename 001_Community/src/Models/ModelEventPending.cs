/*
 * Lists families with their member count, last login and phone numbers. EventPendingGroup gathers
 * them under a native name for a grouped list header, starting either empty or with a copy of
 * source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Community.Models
{
    public class ModelEventPending
    {
        public decimal communityid { get; set; }
        public string nativename { get; set; }
        public string cityname { get; set; }
        public string membername { get; set; }
        public decimal familyid { get; set; }
        public decimal personcount { get; set; }
        /// <summary>
        /// Truncates personcount to int for binding.
        /// </summary>
        public int _personcount { get { return (int)personcount; } }
        public DateTime logintime { get; set; }
        /// <summary>
        /// hh with tt gives a 12-hour time with an AM or PM designator after the dd-MMM-yyyy date.
        /// </summary>
        public string _logintime { get { return "Last Login " + logintime.ToString("dd-MMM-yyyy hh:mm tt"); } }
        public string countrycode { get; set; }
        public string mobileno { get; set; }
        public string alternateno { get; set; }
        public string _mobileno { get { return "+" + countrycode + mobileno; } }
        /// <summary>
        /// Both numbers always get the plus sign and countrycode, so an empty alternateno still
        /// yields the plus sign and code alone.
        /// </summary>
        public string _alternateno { get { return "+" + countrycode + alternateno; } }
        public bool fullview { get; set; }
        public bool showsetperson { get; set; }
    }
    class EventPendingGroup : ObservableCollection<ModelEventPending>
    {
        public string Nativename { get; private set; }
        public EventPendingGroup(string nativename)
        {
            Nativename = nativename;
        }

        public EventPendingGroup(string nativename, IEnumerable<ModelEventPending> source) : base(source)
        {
            Nativename = nativename;
        }
    }
}
