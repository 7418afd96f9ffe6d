/*
 * Supplies the pieces of a grouped record list: a header template whose label binds to each
 * group's CommunityName, a group collection that carries a community ID and name alongside its
 * ClassRecords items, and the record type, whose BackClr alternates between two application
 * resource colours by record number. Styles are applied as dynamic resources, so they follow
 * resource changes at runtime.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class GeoLocationRecords : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs once per header created, so each header gets its own controls; the
            // binding context is the group, which is why the path names RecordGroup's
            // CommunityName.
            return new DataTemplate(() =>
            {
                var header = new StackLayout();
                header.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeader");

                var name = new Label();
                name.SetBinding(Label.TextProperty, "CommunityName");
                name.SetDynamicResource(VisualElement.StyleProperty, "ListViewHeaderLabel");
                header.Children.Add(name);

                // This empty layout draws nothing itself; its style alone shows it as the line
                // under the name.
                var underline = new StackLayout();
                underline.SetDynamicResource(VisualElement.StyleProperty, "GroupRowUnderLine");
                header.Children.Add(underline);

                // The header cell height is fixed at 30 whatever the styles set.
                return new ViewCell { Height = 30, View = header };
            });
        }

        /// <summary>
        /// The group is itself the item collection, so its records are enumerated directly from it;
        /// ID and name can only be set through the constructors.
        /// </summary>
        private class RecordGroup : System.Collections.ObjectModel.ObservableCollection<ClassRecords>
        {
            public decimal CommunityID { get; private set; }
            public string CommunityName { get; private set; }

            public RecordGroup(decimal communityid, string communityname)
            {
                CommunityID = communityid;
                CommunityName = communityname;
            }
            /// <summary>
            /// The base constructor copies the source items into the group.
            /// </summary>
            public RecordGroup(decimal communityid, string communityname, IEnumerable<ClassRecords> source) : base(source)
            {
                CommunityID = communityid;
                CommunityName = communityname;
            }
        }
        private class ClassRecords
        {
            public int recordno { get; set; }
            public int communityid { get; set; }
            public string communityname { get; set; }
            public int personid { get; set; }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string peraddr { get; set; }
            public string perarea { get; set; }
            public string cityname { get; set; }
            public string perpin { get; set; }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            public bool fullview { get; set; }
            public string gendername { get; set; }
            public string relation { get; set; }
            public string occupation { get; set; }
            public string husbandname { get; set; }
            public string inlaw_native { get; set; }
            public bool view_inlaw_native { get; set; }
            public bool updateinfo { get; set; }
            public DateTime update_dt { get; set; }
            public string updateby { get; set; }
            public string statusname { get; set; }
            public double latitude { get; set; }
            public double longitude { get; set; }
            public bool viewprofile { get; set; }
            public string home_featurename { get; set; }
            public string home_locality { get; set; }
            public string home_adminarea { get; set; }
            public string home_postalcode { get; set; }
            public string home_countryname { get; set; }
            public string home_countrycode { get; set; }
            public Color BackClr
            {
                get
                {
                    // The colour is looked up on every read and the resource's text is parsed as
                    // hex; for example recordno 4 gives ListviewEvenRow and 7 gives
                    // ListviewOddRow, and a negative odd number such as -3 yields -1 here and so
                    // also takes the odd colour.
                    if (recordno % 2 == 0)
                        return Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    else
                        return Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
            }
        }
    }
}
