/*
 * Loads the communities for the logged-in user from the server, groups them by group title in a
 * list view, and lets the user filter them by text or pick one to open its family book. A flat
 * copy of the server records is kept in ListViewData. Every rebuild of the grouped collection
 * mListViewData reads from that copy, so filtering never calls the server again. Selecting a row
 * stores the community id in the shared InitData before pushing the next page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Community.AppResources;
using Community.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.FamilyBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListCommunity : ContentPage
    {
        /// <summary>
        /// Grouped collection bound to ListDetails; each load or search clears and refills it in
        /// place rather than replacing it.
        /// </summary>
        private ObservableCollection<CommunityGroup> mListViewData = new ObservableCollection<CommunityGroup>();
        /// <summary>
        /// Flat list of every record from the last successful load; search filters this list, not
        /// the groups.
        /// </summary>
        private ObservableCollection<ModelCommunity> ListViewData = new ObservableCollection<ModelCommunity>();
        public ListCommunity()
        {
            InitializeComponent();
            // LoadData is async void and is not awaited, so the constructor goes on to the next
            // line before the records arrive.
            LoadData();
            InitData.AddsOnThisPage = false;
        }
        private void ListDetails_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Title = "";
                var Data = (ModelCommunity)e.SelectedItem;
                // Stored in shared state before the push so that the pushed page can read which
                // community was chosen.
                InitData.mCommunityID = (int)Data.communityid;
                Navigation.PushAsync(new FamilyBook(Data.communityname + "," + Data.communityalias));
            }
            // Clearing the selection raises ItemSelected again with a null item, which the check
            // above ignores; this lets the same row be tapped twice in a row.
            ListDetails.SelectedItem = null;
        }
        protected async void LoadData()
        {
            // The overlay stays visible until the request finishes or fails, because the line that
            // hides it comes after the catch.
            overlay.IsVisible = true;
            try
            {
                mListViewData.Clear();
                var httpResponse = await InitData.GetDataFromHostUrl(InitData.URL + "community/GetCommunityforBook?loginid=" + InitData.LoginID,
                "POST");
                var Result = await httpResponse.Content.ReadAsStringAsync();
                var mDetailsCommunity = JsonConvert.DeserializeObject<List<ModelCommunity>>(Result);
                ListViewData = new ObservableCollection<ModelCommunity>(mDetailsCommunity);
                // With no community the list is left empty, though the record count below
                // still shows that number.
                if (ListViewData.Count > 0)
                {
                    foreach (ModelCommunity details in ListViewData)
                    {
                        // A group is created the first time a title is seen and is labelled with
                        // that record's alias; later records with the same title join it whatever
                        // their alias. For records A (title X, alias a1), B (title X, alias b1)
                        // and C (title Y), two groups result: X labelled a1 holding A and B, then
                        // Y holding C.
                        if (!mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle
                        == details.communitygrouptitle))
                        {
                            mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle));
                        }

                        var mRow = (mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle
                        == details.communitygrouptitle));

                        mRow.Add(details);
                    }
                    ListDetails.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetails.ItemsSource = null;
                }
                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (Exception)
            {

            }
            overlay.IsVisible = false;
        }
        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the search rebuilds every group from ListViewData; if loading failed,
            // ListViewData is still empty here.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();
                foreach (ModelCommunity details in ListViewData)
                {
                    if (!mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle
                    == details.communitygrouptitle))
                    {
                        mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle));
                    }

                    var mRow = (mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle
                    == details.communitygrouptitle));

                    mRow.Add(details);
                }
                ListDetails.ItemsSource = mListViewData;
                RowCounts.Text = string.Format("{0} {1}", ListViewData.Count(), Community.AppResources.Resources.NoOfRecords);
            }
            else
            {

                // The title matches anywhere and the name only at the start, both ignoring case;
                // the alias must start with the text in the same case. Typing "ab" matches title
                // "Labour", name "Abc" and alias "ab1", but not alias "AB1".
                IEnumerable<ModelCommunity> query = ListViewData
                .Where(x => x.communitygrouptitle.ToUpper().Contains(e.NewTextValue.ToUpper()) ||
                x.communityname.ToUpper().StartsWith(e.NewTextValue.ToUpper()) ||
                x.communityalias.StartsWith(e.NewTextValue));
                mListViewData.Clear();
                foreach (ModelCommunity details in query)
                {
                    if (!mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle
                    == details.communitygrouptitle))
                    {
                        mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle));
                    }

                    var mRow = (mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle
                    == details.communitygrouptitle));

                    mRow.Add(details);
                }
                ListDetails.ItemsSource = mListViewData;
                // Counts the matching records, not the groups they fall into.
                RowCounts.Text = string.Format("{0} {1}", query.Count(), Community.AppResources.Resources.NoOfRecords);
            }
        }
    }
}
