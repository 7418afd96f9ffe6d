/*
 * Nested private types for the Meetings page: one pairs a boolean flag with a list of meetings,
 * and the other is an observable collection of ModelPresent items that also carries a count and a
 * name.
 */
using Community.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;


namespace Community.Views
{
    public partial class Meetings : ContentPage
    {
        private class ModelMeetingsMaster
        {
            public bool addmeetings { get; set; }
            public List<ModelMeetings> meetings { get; set; }
        }

        private class PresentRecordGroup : ObservableCollection<ModelPresent>
        {
            public int NativeCount { get; set; }
            /// <summary>
            /// Only the constructors set the name, but the count can still be changed afterwards.
            /// </summary>
            public string NativeName { get; private set; }

            public PresentRecordGroup(int nativecount, string nativename)
            {
                NativeCount = nativecount;
                NativeName = nativename;
            }

            /// <summary>
            /// The base constructor fills the collection from source, so a null source throws
            /// ArgumentNullException.
            /// </summary>
            public PresentRecordGroup(int nativecount, string nativename, IEnumerable<ModelPresent> source)
                : base(source)
            {
                NativeCount = nativecount;
                NativeName = nativename;
            }
        }
    }
}
