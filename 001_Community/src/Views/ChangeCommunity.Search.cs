/*
 * Filters, groups and acts on the community list of the ChangeCommunity page. Both search handlers
 * rebuild the shared grouped collection mListViewData from the flat ListViewData source. They use
 * every record when the search text is empty, or a filtered subset otherwise, then rebind
 * ListDetail and set the record count in RowCounts. The swipe and delete handlers post to
 * endpoints under InitData.URL and show the overlay while each request runs. A successful delete
 * reloads the page through LoadData.
 */
using Community.Models;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Community.Controls;
using Plugin.Media.Abstractions;
using MediaOptions = Plugin.Media.Abstractions.MediaOptions;
using StoreCameraMediaOptions = Plugin.Media.Abstractions.StoreCameraMediaOptions;
using Xamarin.Forms.Internals;

namespace Community.Views
{
    public partial class ChangeCommunity : ContentPage
    {
        /// <summary>
        /// Runs on every text change. Null or empty text restores all records in groups; any other
        /// text filters them first.
        /// </summary>
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();
                foreach (ModelCommunity details in ListViewData)
                {
                    // Records are grouped by communitygrouptitle. A group is created the first
                    // time a title appears, using the alias and title of that first record, so
                    // each title occurs once and Single finds it. Example: records A(title X),
                    // B(title Y), C(title X) give groups X[A, C] and Y[B], in order of first
                    // appearance.
                    if (!mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle))
                    {
                        mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle) { });
                    }
                    mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                RowCounts.Text = $"{ListViewData.Count()} રેકોર્ડ";
            }
            else
            {
                // A record matches if its group title contains the text or its name starts with
                // it, both ignoring case through ToUpper, or if its alias starts with the text in
                // exact case. Example: "pa" matches the title "Patel Samaj", because "PATEL SAMAJ"
                // contains "PA".
                var mListViewDataSearch = ListViewData.Where(x => (x.communitygrouptitle.ToUpper().Contains(e.NewTextValue.ToUpper())) || (x.communityname.ToUpper().StartsWith(e.NewTextValue.ToUpper())) || (x.communityalias.StartsWith(e.NewTextValue)));

                mListViewData.Clear();
                foreach (ModelCommunity details in mListViewDataSearch)
                {
                    if (!mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle))
                    {
                        mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle) { });
                    }
                    mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                // Counts matching records, not groups. The lazy Where query is enumerated again
                // here.
                RowCounts.Text = $"{mListViewDataSearch.Count()} રેકોર્ડ";
            }
        }

        private async void SWP_GroupInfo_Invoked(object sender, EventArgs e)
        {
            
            // The swipe item's binding context must be a group header. Any other context gives
            // null, and nothing happens.
            CommunityGroup CommunityGroup = (sender as SwipeItem).BindingContext as CommunityGroup;
            if (CommunityGroup != null)
            {
                overlay.IsVisible = true;
                try
                {
                    HttpClient client = new HttpClient();
                    HttpResponseMessage responses;
                    // The group title is escaped for the query string, and a null title is sent as
                    // empty.
                    responses = await client.PostAsync(InitData.URL + "Community/GetCommunityGroupInfo?communitygrouptitle=" + Uri.EscapeDataString(CommunityGroup.CommunityGroupTitle ?? ""), null);
                    var ss = await responses.Content.ReadAsStringAsync();
                    // Only a non-empty reply replaces the info text and shows the info panel.
                    // Otherwise the panel stays as it was.
                    if (ss != null && ss != "")
                    {
                        txtNativeInfo.Text = ss;
                        View_CommunityInfo.IsVisible = true;
                    }
                }
                catch (Exception ee)
                { }
                // Placed after the try/catch, so the overlay is hidden even when the request
                // throws.
                overlay.IsVisible = false;
            }
            
        }

        /// <summary>
        /// Same regrouping as the text-change handler, but it reads the text from the
        /// SearchinListView control when the search key is pressed.
        /// </summary>
        private void SearchinListView_SearchButtonPressed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(SearchinListView.Text))
            {
                mListViewData.Clear();
                foreach (ModelCommunity details in ListViewData)
                {
                    if (!mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle))
                    {
                        mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle) { });
                    }
                    mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                RowCounts.Text = $"{ListViewData.Count()} રેકોર્ડ";
            }
            else
            {
                var mListViewDataSearch = ListViewData.Where(x => (x.communitygrouptitle.ToUpper().Contains(SearchinListView.Text.ToUpper())) || (x.communityname.ToUpper().StartsWith(SearchinListView.Text.ToUpper())) || (x.communityalias.StartsWith(SearchinListView.Text)));

                mListViewData.Clear();
                foreach (ModelCommunity details in mListViewDataSearch)
                {
                    if (!mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle))
                    {
                        mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle) { });
                    }
                    mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                RowCounts.Text = $"{mListViewDataSearch.Count()} રેકોર્ડ";
            }
        }

        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                HttpResponseMessage responses;
                // mID identifies the community record being edited. The deletion counts as done
                // when the reply contains "SUCCESS" in any letter case.
                responses = await client.PostAsync(InitData.URL + $"Community/DeleteCommunity?communityid={mID}", null);
                var ss = await responses.Content.ReadAsStringAsync();
                if (ss.ToUpper().Contains("SUCCESS"))
                {
                    AddEdit_Data.IsVisible = false;
                    // Hides the edit panel and reloads the list, so the deleted record disappears
                    // from both ListViewData and the groups.
                    LoadData();
                }
            }
            catch(Exception ee)
            { }
            // Reached after success, failure or an exception, so the overlay never stays on
            // screen.
            overlay.IsVisible = false;
        }
    }
}
