/*
 * Nested data holders for the Events page: one per attendee with a computed remaining head count,
 * and one pairing an admin flag with event records.
 */
using Community.Models;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Community.Views.Events
{
    public partial class Events : ContentPage
    {
        #region Declaration
        class EventPerson
        {
            public int personid { get; set; }
            public string membername { get; set; }
            public string nativename { get; set; }
            public int noofpax { get; set; }
            public int presents { get; set; }
            /// <summary>
            /// Computed on each read, so noofpax 5 and presents 3 give 2.
            /// </summary>
            public int leftpax => noofpax - presents;
        }

        public class ModelHeaders
        {
            public bool isadmin { get; set; }
            public List<ModelEventMst> eventsmst { get; set; }
        }
        #endregion
    }
}
