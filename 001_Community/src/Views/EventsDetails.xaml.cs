/*
 * Shows one event's attendee records for the logged-in person, fetched from the server, grouped by
 * city, and lets the user search, delete or pay for them. LoadData posts the event id and login
 * id, keeps the flat result in ListViewData, and rebuilds the city groups in mListViewData that
 * the list is bound to. LoadData runs from the constructor, from pull-to-refresh and after a
 * delete. The search handler regroups the cached flat list without a network call. Selecting a row
 * with a positive amount opens the Paytm payment page.
 */
using Community.AppResources;
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventsDetails : ContentPage
    {
        /// <summary>
        /// Event id passed to the constructor and sent as the eventid query parameter on every
        /// load.
        /// </summary>
        int mID;

        /// <summary>
        /// Collection bound to ListDetail, holding one EventPresentGroup per distinct city name; it
        /// is cleared and refilled in place on each load or search.
        /// </summary>
        ObservableCollection<EventPresentGroup> mListViewData = new ObservableCollection<EventPresentGroup>();
        /// <summary>
        /// Flat server result that search filters; it stays null until a load succeeds, which the
        /// search handler checks before doing anything.
        /// </summary>
        ObservableCollection<ModelEventPresent> ListViewData;

        public EventsDetails(int eventid)
        {
            InitializeComponent();

            mID = eventid;

            this.Appearing += _Appring;
            LoadData();
        }

        void _Appring(object sender, EventArgs e)
        {
        }

        void ListDetail_Refreshing(object sender, System.EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        bool isRowEven = false;
        /// <summary>
        /// Colours only cells whose view still has the default background, so a cell that appears
        /// again keeps its first colour. The flag flips only when a colour is assigned, so colours
        /// alternate in the order cells first appear.
        /// </summary>
        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                    viewCell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString());
                else
                    viewCell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // don't do anything if we just de-selected the row
            if (e.SelectedItem != null)
            {
                ModelEventPresent item = (ModelEventPresent)e.SelectedItem;

                // For example, 3 pax at 150 per pax gives 450; a zero amount or an empty merchant
                // id skips payment and only deselects the row.
                decimal amt = item.noofpax * item.amountperpax;

                if (InitData.merchantid != "" && amt > 0)
                {
                    try
                    {
                        Title = "";

                        // A family id of 12, event 7 and 3 pax give the reference "12-7-3".
                        string refid = (int)item.familyid + "-" + item.eventid + "-" + item.noofpax;

                        // Merchant settings are joined with commas into one string for the payment
                        // page.
                        string data = InitData.merchantid + "," + InitData.merchantkey + "," + InitData.industrytype + "," +
                            InitData.transactionurl + "," +
                            InitData.transactionwebsite + "," +
                            InitData.transactionstatusurl;

                        Navigation.PushAsync(new PaymentPaytm(InitData.LoginID+"", refid, amt+"", data,
                            InitData.URL + "paytm/EventPaymentCallBack"));

                    }
                    catch (Exception theExp)
                    {
                        DisplayAlert("Error", theExp.Message, "Close");
                    }

                }
            }
            // de-select the row
            ListDetail.SelectedItem = null;
        }

        /// <summary>
        /// Async void, so callers continue before it finishes. Any exception from the request or
        /// the JSON parse is swallowed, leaving the groups cleared and the overlay hidden.
        /// </summary>
        protected async void LoadData()
        {
            mListViewData.Clear();
            isRowEven = false;
            overlay.IsVisible = true;

            try
            {
                HttpClient client = new HttpClient();

                var response = await client.PostAsync(InitData.URL + "events/GETEventPresents?eventid=" + mID + "&personid=" + InitData.LoginID, null);

                var contents = await response.Content.ReadAsStringAsync();

                var res = JsonConvert.DeserializeObject<List<ModelEventPresent>>(contents);
                ListViewData = new ObservableCollection<ModelEventPresent>(res);

                if (ListViewData.Count > 0)
                {
                    foreach (ModelEventPresent eventpresent in ListViewData)
                    {
                        // Adds a group on the first record of each city, so Single always finds
                        // exactly one match. Groups appear in order of first occurrence.
                        if (!mListViewData.Any(datas => datas.Cityname == eventpresent.cityname))
                            mListViewData.Add(new EventPresentGroup(eventpresent.cityname));
                        mListViewData.Single(datas => datas.Cityname == eventpresent.cityname).Add(eventpresent);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                // Counts flat records, not city groups.
                RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());

            }
            catch (Exception) { }

            overlay.IsVisible = false;

        }

        /// <summary>
        /// Posts the record id, reloads the list and shows the server's response text as the alert
        /// message.
        /// </summary>
        protected async void DeleteRecord(int presentid)
        {
            try
            {
                overlay.IsVisible = true;

                HttpClient aClient = new HttpClient();

                var response = await aClient.PostAsync(InitData.URL + "events/DeleteEventPresent?tID=" + presentid, null);

                var contents = await response.Content.ReadAsStringAsync();

                // LoadData is not awaited, so the alert below can appear before the reloaded list
                // does.
                LoadData();

                overlay.IsVisible = false;

                await DisplayAlert("", contents, "Ok");
            }
            catch (Exception theExp) { IsBusy = false; overlay.IsVisible = false; await DisplayAlert("Error", theExp.Message, "Close"); }

        }

        void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            var swp = sender as SwipeItem;
            var ConBind = swp.BindingContext as ModelEventPresent;

            // Uses the swiped item's bound record to find the id to delete.
            DeleteRecord((int)ConBind.presentid);

        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListViewData == null)
                return;

            int rowcount = 0;
            // Empty text restores every cached record, regrouped from scratch.
            if (string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue == "")
            {
                mListViewData.Clear();
                foreach (ModelEventPresent eventpresent in ListViewData)
                {
                    if (!mListViewData.Any(datas => datas.Cityname == eventpresent.cityname))
                        mListViewData.Add(new EventPresentGroup(eventpresent.cityname));
                    mListViewData.Single(datas => datas.Cityname == eventpresent.cityname).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;
                rowcount = ListViewData.Count();
            }
            else
            {
                // Case-insensitive substring match on the member name. ien is deferred, so the
                // Count below runs the filter again.
                IEnumerable<ModelEventPresent> ien = ListViewData.Where(x => (x.membername.ToUpper().Contains(e.NewTextValue.ToUpper())));
                mListViewData.Clear();
                foreach (ModelEventPresent eventpresent in ien)
                {
                    if (!mListViewData.Any(datas => datas.Cityname == eventpresent.cityname))
                        mListViewData.Add(new EventPresentGroup(eventpresent.cityname));
                    mListViewData.Single(datas => datas.Cityname == eventpresent.cityname).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;
                rowcount = ien.Count();
            }

            RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, rowcount);

        }

    }

}
