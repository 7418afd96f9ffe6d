/*
 * Shows the pending attendees of one event, fetched by POST from the server, grouped by native
 * name into a list with alternating row colors. LoadData fills ListViewData with the full result
 * and rebuilds the grouped mListViewData bound to ListDetail. The search handler regroups from
 * that same full list. Swipe actions on a row open the dialler, WhatsApp or the family's details,
 * or open the editor for the number of persons present. SWP_SetPerson_Invoked must run before
 * BtnSave_Clicked, because it stores the family id and person count that the save reads.
 */
using Community.AppResources;
using Community.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace Community.Views.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPending : ContentPage
    {
        /// <summary>
        /// Event id copied from InitData.mEventID in the constructor; it is used both in the load
        /// query and in the save form.
        /// </summary>
        int mID;
        /// <summary>
        /// Set from the swiped row by SWP_SetPerson_Invoked; it keeps its last value until another
        /// row is swiped.
        /// </summary>
        int mFamilyID;
        /// <summary>
        /// Person count of the swiped family, used as the upper limit for the pax value on save.
        /// </summary>
        int noOfPersons;
        /// <summary>
        /// Full, unfiltered result of the last load; it stays null until a load gets that far,
        /// which is why search returns early on null.
        /// </summary>
        ObservableCollection<ModelEventPending> ListViewData;
        /// <summary>
        /// Grouped collection bound to ListDetail; loading and searching clear it and refill it in
        /// place.
        /// </summary>
        ObservableCollection<EventPendingGroup> mListViewData = new ObservableCollection<EventPendingGroup>();
        /// <summary>
        /// Flips on each newly colored cell; reset to false on every load so the first cell gets
        /// the even-row color.
        /// </summary>
        bool isRowEven;

        public EventPending()
        {
            InitializeComponent();
            mID = InitData.mEventID;

            Appearing += _Appring;

            LoadData();
        }
        void _Appring(object sender, EventArgs e)
        {
        }
        private void ListDetail_Refreshing(object sender, System.EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        void Cell_Appearing(object sender, System.EventArgs e)
        {
            // Only views still on the default background are colored, so an already colored cell
            // neither changes nor flips the toggle; three fresh cells come out even, odd, even.
            var cell = (ViewCell)sender;

            if (cell.View != null)
                if (cell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                        cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    else
                        cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());

                    isRowEven = !isRowEven;
                }
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises this event again with null, which is ignored
            // here.
            if (e.SelectedItem != null)
            {
                var Datas = (ModelEventPending)e.SelectedItem as ModelEventPending;

                // With no alternate number the mobile is dialled directly; otherwise both numbers
                // are shown in a panel and each label dials its own number.
                if (Datas.alternateno == "")
                {
                    Launcher.OpenAsync(new Uri("tel:" + Datas._mobileno));
                }
                else
                {
                    lblMobileNo.Text = Datas._mobileno;
                    lblalternateno.Text = Datas._alternateno;

                    // Earlier recognizers are removed so a tap dials only the currently selected
                    // member, not every member selected before.
                    lblMobileNo.GestureRecognizers.Clear();
                    TapGestureRecognizer tapGestureRecognizerA = new TapGestureRecognizer();
                    tapGestureRecognizerA.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new Uri("tel:" + Datas._mobileno));
                    };
                    lblMobileNo.GestureRecognizers.Add(tapGestureRecognizerA);


                    lblalternateno.GestureRecognizers.Clear();
                    TapGestureRecognizer tapGestureRecognizerB = new TapGestureRecognizer();
                    tapGestureRecognizerB.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new Uri("tel:" + Datas._alternateno));
                    };
                    lblalternateno.GestureRecognizers.Add(tapGestureRecognizerB);

                    View_ContactNos.IsVisible = true;
                }
            }
            // Clearing the selection lets the same row be tapped again.
            ListDetail.SelectedItem = null;
        }


        protected async void LoadData()
        {
            mListViewData.Clear();
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                // Event id and login id travel in the query string; the POST has no body.
                string uri = InitData.URL + $"events/GETEventPending?eventid=" + mID + $"&personid=" + InitData.LoginID;
                var response = await client.PostAsync(uri, null);
                string responseBody = await response.Content.ReadAsStringAsync();
                // The body is parsed as a JSON array of ModelEventPending.
                List<ModelEventPending> items = JsonConvert.DeserializeObject<List<ModelEventPending>>(responseBody);

                ListViewData = new ObservableCollection<ModelEventPending>(items);  // populate collection

                if (ListViewData.Count > 0)
                {
                    // A group per native name is created the first time that name appears, then
                    // each item joins its single matching group; items with native names A, B, A
                    // give group A with two items and group B with one.
                    foreach (ModelEventPending eventpresent in ListViewData)
                    {
                        if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                        {
                            mListViewData.Add(new EventPendingGroup(eventpresent.nativename));
                        }
                        mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                // Shows the count of records, not of groups.
                RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());

            }
            catch (Exception ex)
            {
                // Any failure in the request or parsing is shown as an alert; the overlay is
                // hidden afterwards in both paths.
                await DisplayAlert("Error", ex.Message, "Close");
            }

            overlay.IsVisible = false;
        }

        protected async void AddUpdateEventPresent()
        {
            try
            {
                // presentid is always sent as "0"; the pax value is sent as the raw text of the
                // entry.
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("presentid", "0"),
                    new KeyValuePair<string, string>("eventid", mID.ToString()),
                    new KeyValuePair<string, string>("familyid", mFamilyID.ToString()),
                    new KeyValuePair<string, string>("noofpax", noofpax.Text),
                    new KeyValuePair<string, string>("updateby", InitData.LoginID.ToString())
                };

                var content = new FormUrlEncodedContent(keyValues);

                HttpClient client = new HttpClient();

                string uri = InitData.URL + "Events/SetPresent";

                var response = await client.PostAsync(uri, content);
                string responsedBody = await response.Content.ReadAsStringAsync();

                // Any non-empty server reply is shown as a message.
                if (responsedBody != "")
                {
                    await DisplayAlert("Message", responsedBody, "Ok");
                }

                // The list is reloaded and the editor closed only when the pax text is not empty.
                if (!string.IsNullOrEmpty(noofpax.Text))
                {
                    LoadData();
                    AddEdit_Data.IsVisible = false;
                }
            }
            catch (Exception ex)
            {

                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        private void btnViewContact_Close_Clicked(object sender, EventArgs e)
        {
            View_ContactNos.IsVisible = false;
        }
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Saves only when the text parses as an integer no greater than the swiped family's
            // person count; with personcount 4, "3" saves, while "5" or "abc" does nothing.
            if (int.TryParse(noofpax.Text, out int paxCount) && noOfPersons >= paxCount)
            {
                AddUpdateEventPresent();
            }
        }

        void SWP_Call_Invoked(object sender, System.EventArgs e)
        {
            var obj = (sender as SwipeItem).BindingContext as ModelEventPending;
            Launcher.OpenAsync(new Uri("tel:" + obj._mobileno));
        }

        void SWP_WhatsApp_Invoked(object sender, System.EventArgs e)
        {
            var obj = (sender as SwipeItem).BindingContext as ModelEventPending;

            try
            {
                // Opens a WhatsApp chat to the member's mobile number with an empty message text.
                Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + obj._mobileno + "&text=" + ""));
            }
            catch (Exception ex)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
            }
        }

        void SWP_family_Invoked(object sender, System.EventArgs e)
        {
            var obj = (sender as SwipeItem).BindingContext as ModelEventPending;

            // The title is cleared before the family details page is pushed.
            Title = "";
            Navigation.PushAsync(new ViewFamilyDetails((int)obj.communityid, (int)obj.familyid, obj.membername));

        }

        void SWP_SetPerson_Invoked(object sender, System.EventArgs e)
        {
            var obj = (sender as SwipeItem).BindingContext as ModelEventPending;
            // Stores which family the editor is for and its person count, which BtnSave_Clicked
            // uses as the limit.
            mFamilyID = (int)obj.familyid;
            noOfPersons = (int)obj.personcount;
            AddEdit_Data.IsVisible = true;

        }

        void SearchinListView_SearchButtonPressed(System.Object sender, System.EventArgs e)
        {
            int MyCount = 0;

            // Nothing to search before a load has filled the full list.
            if (ListViewData == null)
                return;

            // An empty search restores every group from the full list.
            if (string.IsNullOrEmpty(SearchinListView.Text))
            {
                mListViewData.Clear();

                foreach (ModelEventPending eventpresent in ListViewData)
                {
                    if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                    {
                        mListViewData.Add(new EventPendingGroup(eventpresent.nativename));
                    }
                    mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;

                MyCount = ListViewData.Count();
            }
            else
            {
                // Case-insensitive substring match on membername, done by upper-casing both sides.
                var mSearchData = ListViewData.Where(x => x.membername.ToUpper().Contains(SearchinListView.Text.ToUpper()));

                mListViewData.Clear();

                foreach (ModelEventPending eventpresent in mSearchData)
                {
                    if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                    {
                        mListViewData.Add(new EventPendingGroup(eventpresent.nativename));
                    }
                    mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;
                // Counts the matching records, not the groups they fall into.
                MyCount = mSearchData.Count();
            }
            RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, MyCount);
        }
    }
}
