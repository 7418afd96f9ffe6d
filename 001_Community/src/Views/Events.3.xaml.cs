/*
 * Declares a nested per-person record for the Events page that tracks booked places and
 * attendance.
 */
using Xamarin.Forms;

namespace Community.Views
{
    public partial class Events : ContentPage
    {
        #region Global

        private class EventPerson
        {
            public int personid { get; set; } 
            public string membername { get; set; }
            public int noofpax { get; set; }
            public int presents { get; set; }
            /// <summary>
            /// Computed on every read with no clamping, so 4 booked and 1 present gives 3, while 2
            /// booked and 3 present gives -1.
            /// </summary>
            public int leftpax { get { return noofpax - presents; } }
        }

        #endregion
    }
}
