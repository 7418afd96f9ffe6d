/*
 * Loads the attendance records for one event from the web service, groups them by nativename into
 * EventPresentGroup collections bound to the ListDetail list, and lets the user search, edit the
 * number of attendees, delete a record, call a member, open a QR page or start a payment. LoadData
 * fetches and rebuilds both collections, and it runs again after a delete or a save. Search
 * regroups the cached flat list without calling the server. The edit swipe stores mPresentID,
 * mFamilyID and noOfPersons, which the save button and AddUpdateEventPresent then read, so an edit
 * must come before a save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Community.AppResources;
using Community;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventConfirmation : ContentPage
    {
        /// <summary>
        /// mID is set once from InitData.mEventID in the constructor; the other three are filled by
        /// SWP_Edit_Invoked and used when saving.
        /// </summary>
        int mID, mFamilyID, noOfPersons,mPresentID;
        /// <summary>
        /// Grouped data bound to the list; it is cleared and refilled rather than replaced, so the
        /// same instance stays bound.
        /// </summary>
        ObservableCollection<EventPresentGroup> mListViewData = new ObservableCollection<EventPresentGroup>();
        /// <summary>
        /// Flat copy of the last server response, kept so search can regroup without reloading.
        /// </summary>
        ObservableCollection<ModelEventPresent> ListViewData = new ObservableCollection<ModelEventPresent>();
        private class ModelEventPresent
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
            public decimal amountperpax { get; set; }
            public decimal? paidamount { get; set; }
            public string remarks { get; set; }
            public DateTime updatedt { get; set; }
            public bool isdelete { get; set; }
            public bool isedit { get; set; }
            public bool showdigitalpass { get; set; }
            public int totalperson { get; set; }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            public string updateby_member { get; set; }
            public bool fullview { get; set; }

            /// <summary>
            /// The lifted comparison yields false when paidamount is null, so both null and 0 count
            /// as unpaid.
            /// </summary>
            public bool isPaid
            {
                get
                {
                 decimal? amount=paidamount;
                    return (amount > 0);
                }
            }
    }
        /// <summary>
        /// One list section per nativename; TotalPerson comes from the first record that created
        /// the group.
        /// </summary>
        private class EventPresentGroup : ObservableCollection<ModelEventPresent>
        {
            public string Nativename { get; private set; }
            public int TotalPerson { get; set; }

            public EventPresentGroup(string nativename,int totalperson) 
            {
                Nativename = nativename;
                TotalPerson = totalperson;
            }
            public EventPresentGroup(string nativename, int totalperson, IEnumerable<ModelEventPresent> source) : base(source)
            {
                Nativename = nativename;
                TotalPerson = totalperson;
            }
        }

        /// <summary>
        /// Parity flag for alternating row colours; LoadData resets it before each rebuild.
        /// </summary>
        bool isRowEven = false;
        public EventConfirmation()
        {
            InitializeComponent();
            mID = InitData.mEventID;
            Appearing += _Appring;
            // LoadData is async void, so the constructor returns before the data arrives.
            LoadData();
        }

        private void _Appring(object sender, EventArgs e)
        {
            Title = "Appear";
        }

        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is not awaited, so IsBusy goes back to false as soon as the request starts,
            // not when it finishes.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell vc = (ViewCell)sender;
            // Only cells still at the default colour are painted, so a cell that appears again
            // keeps its colour and does not advance the parity.
            if (vc.View != null && vc.View.BackgroundColor == default(Color))
            {
                vc.View.BackgroundColor = (isRowEven ? Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()));
                isRowEven = !isRowEven;
            }
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelEventPresent member = (ModelEventPresent)e.SelectedItem;
                // Amount due is pax times the per-pax rate, e.g. 3 × 250 = 750.
                decimal amount= member.noofpax * member.amountperpax;
                // Payment is offered only when a merchant id is configured and something is owed;
                // for familyid 12, eventid 5 and 3 pax the first parameter becomes "12-5-3".
                if (InitData.merchantid !="" && amount>0)
                {
                    try
                    {
                        Title = "";
                        var param = member.familyid.ToString() + "-" + member.eventid.ToString() + "-" + member.noofpax.ToString();
                        // Six InitData payment settings joined by commas in this fixed order.
                        var param2 = InitData.merchantid + "," + InitData.merchantkey + "," + InitData.industrytype + "," + InitData.transactionurl + "," + InitData.transactionwebsite + "," + InitData.transactionstatusurl;
                        // PushAsync is not awaited, so the catch sees only exceptions thrown
                        // before the navigation task is returned.
                        Navigation.PushAsync(new PaymentPaytm(InitData.LoginID.ToString(), param, amount.ToString(), param2,
                            InitData.URL + "paytm/EventPaymentCallBack"));
                    }
                    catch (Exception ex)
                    {
                        DisplayAlert("Error", ex.Message, "Close");
                    }
                }
            }
            // Clearing the selection lets the same row be tapped again; the resulting null
            // selection is skipped by the check above.
            ListDetail.SelectedItem = null;
        }

        protected async void LoadData() 
        {
            mListViewData.Clear();
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                // Parameters travel in the query string; the POST has no body.
                var URL = InitData.URL + "events/GETEventPresents_V2?eventid=" + mID + "&personid=" + InitData.LoginID ;
                HttpClient client = new HttpClient();
                var json = await (await client.PostAsync(URL, null)).Content.ReadAsStringAsync();
                var data = JsonConvert.DeserializeObject<List<ModelEventPresent>>(json);
                // Replaces the cached flat list that search later filters.
                ListViewData = new ObservableCollection<ModelEventPresent>(data);
                if (ListViewData.Count > 0)
                {

                    foreach (var eventpresent in ListViewData)
                    {
                        // Groups appear in order of first occurrence: records with names A, B, A
                        // give group A with two rows, then B with one.
                        if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                        {
                            mListViewData.Add(new EventPresentGroup(eventpresent.nativename,eventpresent.totalperson));
                        }

                        // Single cannot fail here, because the check above guarantees exactly one
                        // group with this name.
                        var seatedPersons = mListViewData.Single(datas => datas.Nativename == eventpresent.nativename);
                        seatedPersons.Add(eventpresent);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // The count is of records, not of groups.
                RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception)
            {
            }
            // Reached on both success and failure; failures are swallowed, leaving the list empty.
            overlay.IsVisible = false;
        }

        protected async void DeleteRecord(int presentid) 
        {
            try
            {
                overlay.IsVisible = true;
                var URL = InitData.URL + "events/DeleteEventPresent?tID=" + presentid;
                HttpClient client = new HttpClient();
                // The response text is shown to the user unchanged as the result message.
                var msg = await (await client.PostAsync(URL, null)).Content.ReadAsStringAsync();
                // Not awaited, so the alert appears while the reload is still running.
                LoadData();
                overlay.IsVisible = false;
                await DisplayAlert("", msg, "Ok");


            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            // Each swipe item's BindingContext is the row's ModelEventPresent.
            ModelEventPresent eventpresent = (sender as SwipeItem).BindingContext as ModelEventPresent;
            DeleteRecord(eventpresent.presentid);
        }
        void SWP_QRCode_Invoked(object sender, EventArgs e)
        {
            ModelEventPresent eventpresent = (sender as SwipeItem).BindingContext as ModelEventPresent;
            Navigation.PushAsync(new MyQR(eventpresent.personid, 1));


        }

        void BtnSave_Clicked(object sender, EventArgs e)
        {
            // The save runs only if the text parses and does not exceed the member's limit; with a
            // limit of 4, "5" is ignored silently and "3" is saved.
            if (Int32.TryParse(noofpax.Text, out int pax) && noOfPersons >= pax)
            {

                AddUpdateEventPresent();
            }
        }

        protected async void AddUpdateEventPresent()
        {
            overlay.IsVisible = true;
            try
            {
                // presentid and familyid come from the row last chosen for editing.
                var keyValues = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("presentid", mPresentID.ToString()),
                        new KeyValuePair<string, string>("eventid", mID.ToString()),
                        new KeyValuePair<string, string>("familyid", mFamilyID.ToString()),
                        new KeyValuePair<string, string>("noofpax", noofpax.Text),
                        new KeyValuePair<string, string>("updateby", InitData.LoginID.ToString()),
                    };
                var req = new FormUrlEncodedContent(keyValues);
                var client = new HttpClient();
                var msg = await (await client.PostAsync(InitData.URL + "Events/SetPresent", req)).Content.ReadAsStringAsync();

                // Any non-empty server reply is shown before reloading.
                if (msg != "")
                {
                    await DisplayAlert("Message", msg, "Ok");
                }
                // On this path the overlay is not hidden here; LoadData hides it when it
                // completes.
                if ((noofpax.Text != "") && (!String.IsNullOrEmpty(noofpax.Text)))
                {
                    LoadData();
                    AddEdit_Data.IsVisible = false;
                }
            }

            catch (Exception ex)
            {
                // The overlay is cleared here only, because the success path relies on LoadData to
                // clear it.
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            ModelEventPresent eventpresent = (sender as SwipeItem).BindingContext as ModelEventPresent;
            mPresentID = eventpresent.presentid;
            mFamilyID = eventpresent.familyid;
            noOfPersons = eventpresent.personcount;
            // The displayed maximum is the same personcount bound that BtnSave_Clicked enforces.
            MaxPersons.Text = string.Format("Max. Allow {0} person(s)", noOfPersons);
            noofpax.Text = eventpresent.noofpax.ToString();
            AddEdit_Data.IsVisible = true;

        }


        void SWP_Call_Invoked(object sender, EventArgs e)
        {
            ModelEventPresent eventpresent = (sender as SwipeItem).BindingContext as ModelEventPresent;
            if (eventpresent != null)
            {
                // Builds a tel URI from "+", then the country code, then the number, with no
                // separators.
                Launcher.OpenAsync(new Uri("tel:+" + eventpresent.countrycode + eventpresent.mobileno));
            }

        }

        void SearchinListView_SearchButtonPressed(object sender, EventArgs e)
        {
            int totRecs = 0;
            // An empty search restores every group from the cached list without a server call.
            if (String.IsNullOrEmpty(SearchinListView.Text))
            {
                mListViewData.Clear();
                foreach (var eventpresent in ListViewData)
                {
                    if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                    {
                        mListViewData.Add(new EventPresentGroup(eventpresent.nativename, eventpresent.totalperson));
                    }

                    var seatedPersons = mListViewData.Single(datas => datas.Nativename == eventpresent.nativename);
                    seatedPersons.Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;
                totRecs = ListViewData.Count();
            }
            else
            {
                // Case-insensitive substring match on membername; the query is lazy, so it is
                // evaluated again for the Count below.
                var searchList = ListViewData.Where(x => x.membername.ToUpper().Contains(SearchinListView.Text.ToUpper()));

                mListViewData.Clear();
                foreach (var eventpresent in searchList)
                {
                    if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename))
                    {
                        mListViewData.Add(new EventPresentGroup(eventpresent.nativename, eventpresent.totalperson));
                    }

                    var seatedPersons = mListViewData.Single(datas => datas.Nativename == eventpresent.nativename);
                    seatedPersons.Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;
                totRecs = searchList.Count();
            }
            // Shows the number of matching records, or every cached record when the search text is
            // empty.
            RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, totRecs);
        }
    }
}
