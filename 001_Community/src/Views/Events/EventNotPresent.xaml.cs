/*
 * Shows the records returned by the server's GETEventNotPresents call for the current event and
 * login, grouped by native name, with a record count, a search box and swipe actions to delete a
 * record, open a QR page or edit the pax count. LoadData fetches the flat list into ListViewData
 * and rebuilds the grouped mListViewData that the list view shows. Search regroups from that
 * cached flat list without another request. An edit swipe stores the row's present id, family id
 * and person limit in fields that the save button then posts, and both delete and save reload the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Community.Views.Events
{
    public partial class EventNotPresent : ContentPage
    {
        /// <summary>
        /// mPresentID, mFamilyID and noOfPersons are filled by SWP_Edit_Invoked and read by
        /// BtnSave_Clicked and AddUpdateEventPresent, so a save uses whichever row was last swiped
        /// for edit.
        /// </summary>
        private int mID, mFamilyID, noOfPersons, mPresentID;

        /// <summary>
        /// Grouped collection bound to the list view; it is cleared and refilled on every load or
        /// search, so the same instance stays bound.
        /// </summary>
        private readonly ObservableCollection<EventNotPresentGroup> mListViewData = new ObservableCollection<EventNotPresentGroup>();

        /// <summary>
        /// Flat copy of the last server result that search filters; it stays null until a load
        /// succeeds, which is why search returns early on null.
        /// </summary>
        private ObservableCollection<ModelEventNotPresent> ListViewData;
        /// <summary>
        /// Alternation flag for row colours, flipped each time a cell is coloured and reset to
        /// false at the start of every load.
        /// </summary>
        private bool isRowEven;

        public EventNotPresent()
        {
            InitializeComponent();
            // The event id is read once here, so later changes to InitData.mEventID do not affect
            // this page.
            mID = InitData.mEventID;
            Appearing += _Appring;
            LoadData();
        }
        private void _Appring(object sender, EventArgs e) => Title = "Not Appear";

        private void ListDetail_Refreshing(object sender, System.EventArgs e) { IsBusy = true; LoadData(); IsBusy = false; }
        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell viewcell = (ViewCell)sender;
            if (viewcell.View != null)
            {
                // Only views still on the default background are coloured, so a cell that appears
                // again keeps its first colour and does not flip the flag. With the flag starting
                // false, the first row gets ListviewOddRow and the second ListviewEvenRow.
                if (viewcell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                        viewcell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString());
                    else
                        viewcell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }
        protected async void LoadData()
        {
            // The grouped list is emptied before the request, so the view shows no rows while data
            // is fetched.
            mListViewData.Clear();
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                // Event id and login id go in the query string and the POST is sent with no body.
                string queryString = InitData.URL + "events/GETEventNotPresents" +
                                     "?eventid=" + mID.ToString() +
                                     "&personid=" + InitData.LoginID.ToString();
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.PostAsync(queryString, null);
                string jsonResult = await response.Content.ReadAsStringAsync();
                // If the body deserializes to null, the ObservableCollection constructor throws
                // and the empty catch below leaves the list empty.
                List<ModelEventNotPresent> ModelPresent = JsonConvert.DeserializeObject<List<ModelEventNotPresent>>(jsonResult);
                ListViewData = new ObservableCollection<ModelEventNotPresent>(ModelPresent);
                if (ListViewData.Count > 0)
                {
                    foreach (var eventpresent in ListViewData)
                    {
                        // A group is created the first time a native name is seen, so groups
                        // follow first-appearance order and Single always finds exactly one match.
                        // Records A, B, A give group A with two rows and group B with one.
                        if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                            mListViewData.Add(new EventNotPresentGroup(eventpresent.nativename));
                        mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else ListDetail.ItemsSource = null;
                // The count is the number of flat records, not the number of groups.
                RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";
            }
            catch (Exception) { }
            // Reached after success or a swallowed exception, so the overlay is always hidden
            // here.
            overlay.IsVisible = false;

        }

        protected async void DeleteRecord(int presentid)
        {
            try
            {
                overlay.IsVisible = true;
                HttpClient httpClient = new HttpClient();
                string queryString = InitData.URL + "events/DeleteEventPresent?tID=" + presentid.ToString();
                HttpResponseMessage response = await httpClient.PostAsync(queryString, null);
                string jsonResult = await response.Content.ReadAsStringAsync();
                // LoadData is async void and is not awaited, so the server's reply text is shown
                // while the reload may still be running.
                LoadData();
                overlay.IsVisible = false;
                await DisplayAlert("", jsonResult, "Ok");
            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }
        private void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            // The swipe item's binding context is the row's ModelEventNotPresent.
            var m = (sender as SwipeItem).BindingContext as ModelEventNotPresent;
            DeleteRecord(m.presentid);
        }
        private void SWP_QRCode_Invoked(object sender, EventArgs e)
        {
            var m = (sender as SwipeItem).BindingContext as ModelEventNotPresent;
            Navigation.PushAsync(new MyQR(m.personid, 1));
        }
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Saving runs only when the text parses as an integer no larger than the swiped row's
            // person count; with a limit of 3, "2" saves, while "4" or "abc" silently do nothing.
            // Zero and negative values pass this check.
            if (int.TryParse(noofpax.Text, out int pax) && noOfPersons >= pax)
                AddUpdateEventPresent();
        }

        protected async void AddUpdateEventPresent()
        {
            overlay.IsVisible = true;
            try
            {
                // The pax count is sent as the raw entry text, which the guard above has already
                // shown to be a valid integer.
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("presentid", mPresentID.ToString()),
                    new KeyValuePair<string, string>("eventid", mID.ToString()),
                    new KeyValuePair<string, string>("familyid", mFamilyID.ToString()),
                    new KeyValuePair<string, string>("noofpax", noofpax.Text),
                    new KeyValuePair<string, string>("updateby", InitData.LoginID.ToString())
                };
                var request = new FormUrlEncodedContent(keyValues);
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.PostAsync(InitData.URL + "Events/SetPresent", request);
                string _result = await response.Content.ReadAsStringAsync();
                // Any non-empty server reply is shown as a message.
                if (_result != "")
                {
                    await DisplayAlert("Message", _result, "Ok");
                }
                // On this path the text is never empty, so the list reloads and the edit panel
                // closes; LoadData hides the overlay when it finishes.
                if (!string.IsNullOrEmpty(noofpax.Text))
                {
                    LoadData();
                    AddEdit_Data.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }

        }
        private void BtnClose_Clicked(object sender, EventArgs e) => AddEdit_Data.IsVisible = false;

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var m = (sender as SwipeItem).BindingContext as ModelEventNotPresent;
            // These values stay set after the panel closes and are overwritten only by the next
            // edit swipe.
            mPresentID = m.presentid;
            mFamilyID = m.familyid;
            noOfPersons = m.personcount;
            MaxPersons.Text = $"Max. Allow {noOfPersons} person(s)";
            noofpax.Text = m.noofpax.ToString();
            AddEdit_Data.IsVisible = true;
        }

        /// <summary>
        /// Filtering works only on the cached flat list; an empty search text rebuilds every group
        /// and restores the full count.
        /// </summary>
        private void SearchinListView_SearchButtonPressed(object sender, EventArgs e)
        {
            int count = 0;
            if (ListViewData == null)
                return;
            if (string.IsNullOrEmpty(SearchinListView.Text))
            {
                mListViewData.Clear();
                foreach (var eventpresent in ListViewData)
                {
                    if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                        mListViewData.Add(new EventNotPresentGroup(eventpresent.nativename));
                    mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;
                count = ListViewData.Count();
            }
            else
            {
                // Case is ignored by upper-casing both sides before a substring test on
                // membername.
                var results = ListViewData.Where(x => x.membername.ToUpper().Contains(SearchinListView.Text.ToUpper()));
                mListViewData.Clear();
                foreach (var eventpresent in results)
                {
                    if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                        mListViewData.Add(new EventNotPresentGroup(eventpresent.nativename));
                    mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;
                // results is a deferred query, so Count runs the filter again over ListViewData.
                count = results.Count();
            }
            RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {count}";
        }
        /// <summary>
        /// Deserialization target for each row of the server's JSON array and the binding context
        /// of each list cell.
        /// </summary>
        private class ModelEventNotPresent
        {
            public int presentid { get; set; }
            public string nativename { get; set; }
            public string cityname { get; set; }
            public int personid { get; set; }
            public string membername { get; set; }
            public int eventid { get; set; }
            public int familyid { get; set; }
            public int personcount { get; set; }
            public int noofpax { get; set; }
            public DateTime updatedt { get; set; }
            public bool isdelete { get; set; }
            public bool isedit { get; set; }
            public bool fullview { get; set; }
            public string updateby_member { get; set; }
        }
        /// <summary>
        /// A group is an observable list of rows with a Nativename key used to match records to
        /// their group.
        /// </summary>
        private class EventNotPresentGroup : ObservableCollection<ModelEventNotPresent>
        {
            public string Nativename { get; private set; }
            public EventNotPresentGroup(string nativename)
            {
                Nativename = nativename;
            }
            public EventNotPresentGroup(string nativename, IEnumerable<ModelEventNotPresent> source)
                : base(source)
            {
                Nativename = nativename;
            }
        }
    }
}
