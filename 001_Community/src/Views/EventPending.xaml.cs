/*
 * Fetches the pending entries for one event from a web service, groups them by nativename into
 * EventPendingGroup collections and binds those groups to ListDetail. LoadData runs from the
 * constructor and from pull-to-refresh. Search text rebuilds the same grouping from the cached
 * ListViewData, filtered by membername. Row taps and swipe items dial or message the member's
 * numbers, or open a family page. The SetPerson handlers store mFamilyID and show AddEdit_Data,
 * and saving posts that id with noofpax and reloads.
 */
using Community.Models;
using Community.AppResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventPending : ContentPage
    {
        /// <summary>
        /// Event id set once in the constructor and sent with both the load and the save request.
        /// </summary>
        int mID;
        /// <summary>
        /// Written only by the two SetPerson handlers and read by AddUpdateEventPresent, so the
        /// save panel must be opened through them for the right family to be posted.
        /// </summary>
        int mFamilyID;
        /// <summary>
        /// Ungrouped result of the last successful load; search filters this list, and it stays
        /// null until a load succeeds.
        /// </summary>
        private ObservableCollection<ModelEventPending> ListViewData;
        /// <summary>
        /// A single group collection that is cleared and refilled on every load or search, then
        /// reassigned as ListDetail.ItemsSource.
        /// </summary>
        private ObservableCollection<EventPendingGroup> mListViewData = new ObservableCollection<EventPendingGroup>();
        /// <summary>
        /// Colour toggle for Cell_Appearing; LoadData resets it so the first cell after a load gets
        /// the odd-row colour.
        /// </summary>
        private bool isRowEven;

        public EventPending(int eventid)
        {
            InitializeComponent();
            mID = eventid;

            // _Appring has an empty body, so data is loaded only here and on refresh.
            Appearing += _Appring; 
            // LoadData is async void and is not awaited, so the constructor returns while the
            // overlay is still shown.
            LoadData();
        }

        private void _Appring(object sender, EventArgs e)
        {
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData returns at its first await, so IsBusy is cleared before the request
            // finishes; the overlay covers the wait instead.
            this.IsBusy = true;
            LoadData();
            this.IsBusy = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var _cell = (ViewCell)sender;
            if (_cell.View != null)
            {
                // Alternate the row colors.
                if (_cell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        // The resource values are read as hex strings and converted with FromHex.
                        _cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        _cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    isRowEven = !isRowEven;
                }
            }
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelEventPending Datas = (ModelEventPending)e.SelectedItem;

                // A blank alternate number dials the mobile number straight away; otherwise both
                // numbers are shown in View_ContactNos, and each can be tapped to dial.
                if (Datas.alternateno == "")
                {
                    Launcher.OpenAsync(new Uri("tel:" + Datas._mobileno));
                }
                else
                {
                    lblMobileNo.Text = Datas._mobileno;
                    lblalternateno.Text = Datas._alternateno;

                    var mobileno_Call = new TapGestureRecognizer();
                    mobileno_Call.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new Uri("tel:" + Datas._mobileno));
                    };
                    // Clearing first leaves a single recognizer per label, so a tap dials only the
                    // most recently selected row's number.
                    lblMobileNo.GestureRecognizers.Clear();
                    lblMobileNo.GestureRecognizers.Add(mobileno_Call);

                    var alternateno_Call = new TapGestureRecognizer();
                    alternateno_Call.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new Uri("tel:" + Datas._alternateno));
                    };
                    lblalternateno.GestureRecognizers.Clear();
                    lblalternateno.GestureRecognizers.Add(alternateno_Call);
                    View_ContactNos.IsVisible = true;
                }
            }
            // Resetting the selection lets the same row be tapped again; the event this raises has
            // a null item and is skipped by the check above.
            ListDetail.SelectedItem = null;
        }

        protected async void LoadData()
        {
            // Clearing the groups and the colour flag before the request gives each reload a fresh
            // grouping.
            mListViewData.Clear();
            isRowEven = false;
            overlay.IsVisible = true;

            try
            {
                HttpClient httpClient = new HttpClient();
                // The event id and login id go in the query string; the POST has no body.
                HttpResponseMessage objresponse = await httpClient.PostAsync(InitData.URL + "events/GETEventPending?eventid=" + mID.ToString() + "&personid=" + InitData.LoginID.ToString(), null);
                var data = await objresponse.Content.ReadAsStringAsync();

                // Any exception from the request, JSON parsing or binding is shown in an alert,
                // and the overlay is still hidden afterwards.
                List<ModelEventPending> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ModelEventPending>>(data);
                ListViewData = new ObservableCollection<ModelEventPending>(list);

                if (ListViewData.Count > 0)
                {
                    // A group is created the first time a nativename is seen, then the entry joins
                    // it. Example: nativenames X, Y, X give group X with two entries and group Y
                    // with one, in first-seen order. Single always finds exactly one match,
                    // because a group is added only when none exists.
                    foreach (ModelEventPending eventpresent in ListViewData)
                    {
                        if (!mListViewData.Any((datas) =>
                        {
                            return datas.Nativename == eventpresent.nativename;
                        }))
                        {
                            mListViewData.Add(new EventPendingGroup(eventpresent.nativename));
                        }
                        mListViewData.Single((datas) =>
                        {
                            return datas.Nativename == eventpresent.nativename;
                        }).Add(eventpresent);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // The count is of entries, not groups.
                RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        private void MenuItem_SetPerson_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            ModelEventPending Datas = (ModelEventPending)mi.CommandParameter;

            mFamilyID = (int)Datas.familyid;
            AddEdit_Data.IsVisible = true;
        }

        protected async void AddUpdateEventPresent()
        {
            try
            {
                // presentid is always "0"; noofpax is sent as raw entry text.
                var values = new[]
                    {
                        new KeyValuePair<string, string>("presentid","0"),
                        new KeyValuePair<string, string>("eventid",mID.ToString()),
                        new KeyValuePair<string, string>("familyid",mFamilyID.ToString()),
                        new KeyValuePair<string, string>("noofpax",noofpax.Text),
                        new KeyValuePair<string, string>("updateby",InitData.LoginID.ToString()),
                };

                var content = new FormUrlEncodedContent(values);
                HttpClient httpClient = new HttpClient();

                HttpResponseMessage objresponse = await httpClient.PostAsync(InitData.URL + "Events/SetPresent", content);
                var data = await objresponse.Content.ReadAsStringAsync();

                // Any non-empty response body is shown to the user as a message.
                if (data != "")
                {
                    await DisplayAlert("Message", data, "Ok");
                }

                // The page reloads and the panel closes only when noofpax has text; with empty
                // text the request is still sent, but the panel stays open.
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
            // AddUpdateEventPresent is async void, so this returns before the save completes.
            AddUpdateEventPresent();
        }

        private void SWP_Call_Invoked(object sender, EventArgs e)
        {
            // The swipe item's BindingContext is the row's ModelEventPending.
            var swipeItem = sender as SwipeItem;
            ModelEventPending _Model = swipeItem.BindingContext as ModelEventPending;
            Launcher.OpenAsync(new Uri("tel:" + _Model._mobileno));
        }

        private void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            ModelEventPending _Model = swipeItem.BindingContext as ModelEventPending;

            try
            {
                // The empty text parameter opens a chat with the mobile number and no prefilled
                // message.
                Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + _Model._mobileno + "&text="));
            }
            catch (Exception ex)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!" + "\n" + ex.Message, "ok");
            }
        }

        private void SWP_family_Invoked(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            ModelEventPending _Model = swipeItem.BindingContext as ModelEventPending;

            Title = "";
            // The family page is given the row's community id, family id and member name.
            Navigation.PushAsync(new ViewFamilyDetails((int)_Model.communityid, (int)_Model.familyid, _Model.membername));
        }

        private void SWP_SetPerson_Invoked(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            ModelEventPending _Model = swipeItem.BindingContext as ModelEventPending;

            // Same effect as the context-menu SetPerson: it remembers the family and opens the
            // save panel.
            mFamilyID = (int)_Model.familyid;
            AddEdit_Data.IsVisible = true;
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // There is nothing to filter before the first successful load.
            if (ListViewData == null)
            {
                return;
            }

            int Records = 0;
            // Empty search text restores the full grouping from the cached list.
            if (string.IsNullOrEmpty(e.NewTextValue) || e.NewTextValue == "")
            {
                mListViewData.Clear();

                foreach (ModelEventPending eventpresent in ListViewData)
                {
                    if (!mListViewData.Any((datas) =>
                    {
                        return datas.Nativename == eventpresent.nativename;
                    }))
                    {
                        mListViewData.Add(new EventPendingGroup(eventpresent.nativename));
                    }
                    mListViewData.Single((datas) =>
                    {
                        return datas.Nativename == eventpresent.nativename;
                    }).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;

                Records = ListViewData.Count();
            }
            else
            {
                // Case-insensitive substring match on membername. Example: "ra" becomes "RA",
                // which matches "Ravi" through "RAVI".
                var filteredItems = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()));

                mListViewData.Clear();

                foreach (ModelEventPending eventpresent in filteredItems)
                {
                    if (!mListViewData.Any((datas) =>
                    {
                        return datas.Nativename == eventpresent.nativename;
                    }))
                    {
                        mListViewData.Add(new EventPendingGroup(eventpresent.nativename));
                    }
                    mListViewData.Single((datas) =>
                    {
                        return datas.Nativename == eventpresent.nativename;
                    }).Add(eventpresent);
                }
                ListDetail.ItemsSource = mListViewData;

                // filteredItems is a deferred query, so Count re-runs the filter instead of
                // counting the groups.
                Records = filteredItems.Count();

            }
            // Shows the number of matching entries, or every entry when the search is empty.
            RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, Records);
        }
    }
}
