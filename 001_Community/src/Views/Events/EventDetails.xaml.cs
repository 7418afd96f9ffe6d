/*
 * Tabbed page for a single event, built from XAML, that records the given event id.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventDetails : TabbedPage
    {
        public EventDetails(int eventid)
        {
            InitializeComponent();
            // Set after InitializeComponent, so this static value holds whichever event was opened
            // last.
            InitData.mEventID = eventid;
        }
    }

}
