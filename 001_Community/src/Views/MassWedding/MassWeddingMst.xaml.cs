/*
 * Shows mass wedding records fetched from a web service for the logged-in person and current
 * community, with an add and edit panel and swipe actions that open member lists for a record. The
 * field mID is shared state: add, edit and the record swipes set it, and the later save, delete,
 * accept and remove-person calls send whatever it last held, so those calls depend on an earlier
 * action having chosen the record. Each request builds its own HttpClient and shows the overlay
 * while it runs, and the write operations call LoadData afterwards to refresh the list. The
 * community picker is filled once, on the first Appearing, while the record list reloads on every
 * Appearing.
 */
using Community.AppResources;
using Community.Controls;
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.MassWedding
{
    public partial class MassWeddingMst : ContentPage
    {
        /// <summary>
        /// Stays true until the first Appearing, so the community picker is fetched only once per
        /// page instance.
        /// </summary>
        private bool isLoad = true;
        /// <summary>
        /// mID is the wedding id of the record in the panel or of the last swiped record, and 0
        /// marks a new record on save; mCommunityID is sent as communityid on save.
        /// </summary>
        private int mID, mCommunityID;
        private ObservableCollection<ModelMassWeddingMst> ListViewData;
        private ObservableCollection<ClassSamajMst> PickerCommunity;

        public MassWeddingMst()
        {
            InitializeComponent();
            // Appearing fires each time the page comes back to the front, for example after
            // returning from PersonDetails, so the list is reloaded then too.
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.MassWeddingTitle;
            if (isLoad)
            {
                // LoadPickerData is async void, so LoadData below starts without waiting for it
                // and the two requests run at the same time.
                LoadPickerData();
                isLoad = false;
            }
            LoadData();
        }

        /// <summary>
        /// Flips each time a cell is coloured; LoadData resets it to false so the first cell
        /// coloured after a reload gets the ListviewEvenRow colour.
        /// </summary>
        private bool isRowEven = false;

        #region Cell Tapped Even Odd
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            if (cell.View != null)
            {
                // Only cells still at the default colour are painted, so a view that already has a
                // colour keeps it and does not flip the toggle; three fresh cells get even, odd,
                // even.
                if (cell.View.BackgroundColor == Color.Default)
                {
                    // The resource values go through ToString and FromHex, so both resources must
                    // hold hex colour strings.
                    cell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }
        #endregion

        #region Common Methods
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // Wedding date, the two checkboxes and the picker are not reset here, so they show
            // whatever the panel last held.
            mID = 0;
            mCommunityID = InitData.CommunityID;
            startdate.Date = DateTime.Today.Date;
            details.Text = "";
            enddate.Date = DateTime.Today.Date;
            AddEdit_Data.IsVisible = true;
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            AddUpdateData();
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = sender as ListView;
            // Clearing the selection stops the row staying highlighted; the ItemSelected event
            // this raises again only sets null once more.
            item.SelectedItem = null;
        }
        #endregion

        #region Database Methods
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + "community?appsid=" + InitData.AppsIdentityName + "&personid=" + InitData.LoginID.ToString());
                var json = await response.Content.ReadAsStringAsync();

                var data = JsonConvert.DeserializeObject<List<ClassSamajMst>>(json);
                PickerCommunity = new ObservableCollection<ClassSamajMst>(data);
                if (PickerCommunity.Count > 0)
                {
                    PicCommunity.ItemsSource = PickerCommunity;
                    // Selection goes by display name: the community whose id equals
                    // InitData.CommunityID is found, then its dispname is located in the picker
                    // items. With no such community, FirstOrDefault gives null, the dereference
                    // throws and the empty catch leaves the picker unselected.
                    PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals(Convert.ToInt32(InitData.CommunityID))).dispname.ToString());
                }
            }
            catch (Exception)
            {
            }
        }

        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                // The query string carries the parameters and the POST body is null.
                var response = await client.PostAsync(InitData.URL + "Events/GetMassWeddingMst?personid=" + InitData.LoginID.ToString() +
                                                                                 "&communityid=" + InitData.CommunityID.ToString()
                                                                                 , null);
                var json = await response.Content.ReadAsStringAsync();

                // Only the first element of the returned array is used; it carries the permission
                // flags and the record list.
                var data = JsonConvert.DeserializeObject<List<ModelMassWedding>>(json).FirstOrDefault();

                // addedit shows or hides the add button, and issuperadmin shows or hides the
                // community picker row.
                FloatingActionButton.IsVisible = data.addedit;
                StkCommunity.IsVisible = data.issuperadmin;

                ListViewData = new ObservableCollection<ModelMassWeddingMst>(data.massweddingmst);
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    // An empty result clears the list rather than binding an empty collection.
                    ListDetail.ItemsSource = null;
                }

                // With three records this reads as the NoOfRecords text followed by 3; if anything
                // above throws, the label keeps its previous text.
                RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";
            }
            catch (Exception)
            {
            }
            // Outside the try, so the overlay is hidden after success and after a caught failure
            // alike.
            overlay.IsVisible = false;
        }

        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // The organizer id is found by matching the picker's selected text back to a
                // community's dispname; with no selection, SelectedIndex is -1, the indexer throws
                // and the catch shows the error alert.
                int communityid = (int)PickerCommunity.FirstOrDefault(x => x.dispname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;
                // The fixed en-US culture keeps the month in the English three-letter form, such
                // as Mar, whatever the device language.
                CultureInfo culture = new CultureInfo("en-US");

                // weddingid is 0 for a new record; bool.ToString sends the checkbox states as True
                // or False.
                FormUrlEncodedContent content = new FormUrlEncodedContent(
                                        new[]
                                        {

                                            new KeyValuePair<string, string>("weddingid", mID.ToString()),
                                            new KeyValuePair<string, string>("communityid", mCommunityID.ToString()),
                                            new KeyValuePair<string, string>("startdate", startdate.Date.ToString("dd-MMM-yyyy", culture)),
                                            new KeyValuePair<string, string>("enddate", enddate.Date.ToString("dd-MMM-yyyy", culture)),
                                            new KeyValuePair<string, string>("details", details.Text),
                                            new KeyValuePair<string, string>("weddingdate", weddingdate.Date.ToString("dd-MMM-yyyy", culture)),
                                            new KeyValuePair<string, string>("allow_girls", allow_girls.IsChecked.ToString()),
                                            new KeyValuePair<string, string>("allow_boys", allow_boys.IsChecked.ToString()),
                                            new KeyValuePair<string, string>("organizedby", communityid.ToString()),
                                        });

                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Events/SaveMassWeddingMst", content);
                var message = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;

                // LoadData is async void and not awaited, so the list reloads while the alert
                // below is shown.
                LoadData();
                // Any non-empty response body is shown to the user as the server's message.
                if (message != "")
                {
                    await DisplayAlert("Message", message, "Ok");
                }
            }
            catch (Exception e)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", e.Message, "Close");
            }
            // After the try and catch, so the panel closes after both a saved record and an error.
            AddEdit_Data.IsVisible = false;
        }

        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                HttpClient client = new HttpClient();
                // Deletes by mID, the record last opened in the panel or last swiped.
                var response = await client.GetAsync(InitData.URL + "events/DeleteMassWeddingMst?tID=" + mID.ToString());
                var message = await response.Content.ReadAsStringAsync();
                // Not awaited, so the reload runs while the alert is shown.
                LoadData();
                overlay.IsVisible = false;
                await DisplayAlert("", message, "Ok");
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception e)
            {
                // On failure the panel stays open.
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", e.Message, "Close");
            }
        }
        #endregion

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var mi = ((SwipeItem)sender);
            // The swipe item's BindingContext is the row's record.
            var Datas = mi.BindingContext as ModelMassWeddingMst;
            // Keeping the record's id and community makes a later save update this record instead
            // of adding one.
            mID = Datas.weddingid;
            mCommunityID = Datas.communityid;
            // Only the date part of weddingdate is kept, while the start and end dates are
            // assigned directly.
            weddingdate.Date = Datas.weddingdate.Date;
            startdate.Date = Datas.startdate;
            details.Text = Datas.details;
            enddate.Date = Datas.enddate;
            allow_girls.IsChecked = Datas.allow_girls;
            allow_boys.IsChecked = Datas.allow_boys;
            // If organizedby matches no community in the picker list, the picker is left with no
            // selection.
            PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity?.FirstOrDefault(x => x.communityid.Equals(Convert.ToInt32(Datas.organizedby)))?.dispname?.ToString());
            AddEdit_Data.IsVisible = true;
        }

        private async void SWP_Approved_Invoked(object sender, EventArgs e)
        {
            var mi = ((SwipeItem)sender);
            var Datas = mi.BindingContext as ModelMassWeddingMst;
            // Storing the id here is what lets the accept and remove-person swipes in the member
            // lists act on this wedding.
            mID = Datas.weddingid;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Events/GetMassWeddingApproved?personid=" + InitData.LoginID.ToString() +
                                                                                 "&weddingid=" + Datas.weddingid.ToString(), null);
                var json = await response.Content.ReadAsStringAsync();
                // ReadAsStringAsync gives an empty string rather than null for an empty body.
                // Deserializing that gives null, and building the collection from it throws into
                // the catch, which clears the list.
                if (json != null)
                {
                    // Fills the list from the GetMassWeddingApproved response for this wedding and
                    // the logged-in person.
                    var d = new ObservableCollection<ModelMassWeddingMembers>(JsonConvert.DeserializeObject<List<ModelMassWeddingMembers>>(json));
                    ListApproved.ItemsSource = d;
                }
                else
                {
                    ListApproved.ItemsSource = null;
                }
            }
            catch (Exception)
            {
                ListApproved.ItemsSource = null;
            }
            // The panel opens even after a failed request, with an empty list.
            overlay.IsVisible = false;
            ShowApproved.IsVisible = true;
        }

        private async void SWP_New_Invoked(object sender, EventArgs e)
        {
            var mi = ((SwipeItem)sender);
            var Datas = mi.BindingContext as ModelMassWeddingMst;
            // Sets the wedding id that the accept and remove-person swipes send.
            mID = Datas.weddingid;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Events/GetMassWeddingNew?personid=" + InitData.LoginID.ToString() +
                                                                                 "&weddingid=" + Datas.weddingid.ToString(), null);
                var json = await response.Content.ReadAsStringAsync();
                // As in the approved list, an empty body reaches the catch rather than the else
                // branch.
                if (json != null)
                {
                    var d = new ObservableCollection<ModelMassWeddingMembers>(JsonConvert.DeserializeObject<List<ModelMassWeddingMembers>>(json));
                    ListNew.ItemsSource = d;
                }
                else
                {
                    ListNew.ItemsSource = null;
                }
            }
            catch (Exception)
            {
                ListNew.ItemsSource = null;
            }
            overlay.IsVisible = false;
            // Opens even after a failed request, with an empty list.
            ShowNew.IsVisible = true;
        }

        private async void SWP_Accept_Invoked(object sender, EventArgs e)
        {
            var mi = ((SwipeItem)sender);
            // Here the row is a member, not a wedding, so the wedding id comes from mID, set when
            // the list was opened.
            var Datas = mi.BindingContext as ModelMassWeddingMembers;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                // Sends the member's person id, the wedding id and the logged-in person as
                // approvedby; the response body is read but not used.
                var response = await client.PostAsync(InitData.URL + "Events/MassWeddingAproved?personid=" + Datas.personid.ToString() +
                                                                                 "&weddingid=" + mID.ToString() +
                                                                                 "&approvedby=" + InitData.LoginID.ToString(), null);
                var json = await response.Content.ReadAsStringAsync();

                LoadData();
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
            // Only the New panel is closed after accepting.
            ShowNew.IsVisible = false;
        }

        private async void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            var mi = ((SwipeItem)sender);
            // The member row gives the person id; the wedding comes from mID as with accept.
            var Datas = mi.BindingContext as ModelMassWeddingMembers;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Events/MassWeddingDeletePerson?personid=" + Datas.personid.ToString() +
                                                                                 "&weddingid=" + mID.ToString(), null);
                var json = await response.Content.ReadAsStringAsync();

                // The response is ignored and the record list reloads, not awaited.
                LoadData();
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
            ShowNew.IsVisible = false;
            // Both the New and Approved panels are closed after the call.
            ShowApproved.IsVisible = false;
        }

        private void BTN_CloseNew_Clicked(object sender, EventArgs e)
        {
            ShowNew.IsVisible = false;
        }

        private void ListNew_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var M = e.SelectedItem as ModelMassWeddingMembers;
            // Title is cleared before navigating; _Appring sets it again when this page reappears.
            Title = "";
            // Opens the member's details by person id, with the other arguments passed as shown.
            Navigation.PushAsync(new PersonDetails(M.personid, "", true, 0));
        }

        private void BTN_CloseApproved_Clicked(object sender, EventArgs e)
        {
            ShowApproved.IsVisible = false;
        }

        private async void SWP_NoInterest_Invoked(object sender, EventArgs e)
        {
            var mi = ((SwipeItem)sender);
            var Datas = mi.BindingContext as ModelMassWeddingMst;
            // Sets mID like the other record swipes, then loads this wedding's list from
            // GetMassWeddingNointerest.
            mID = Datas.weddingid;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Events/GetMassWeddingNointerest?personid=" + InitData.LoginID.ToString() +
                                                                                 "&weddingid=" + Datas.weddingid.ToString(), null);
                var json = await response.Content.ReadAsStringAsync();
                // An empty body again fails in the catch, which clears the list.
                if (json != null)
                {
                    var d = new ObservableCollection<ModelMassWeddingMembers>(JsonConvert.DeserializeObject<List<ModelMassWeddingMembers>>(json));
                    ListNoInterest.ItemsSource = d;
                }
                else
                {
                    ListNoInterest.ItemsSource = null;
                }
            }
            catch (Exception)
            {
                ListNoInterest.ItemsSource = null;
            }
            overlay.IsVisible = false;
            // Opens even after a failed request, with an empty list.
            ShowNointerest.IsVisible = true;
        }

        private void ListNoInterest_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var M = e.SelectedItem as ModelMassWeddingMembers;
            Title = "";
            // Same navigation as for the New list, by the member's person id.
            Navigation.PushAsync(new PersonDetails(M.personid, "", true, 0));
        }

        private void BTN_CloseNoInterest_Clicked(object sender, EventArgs e)
        {
            ShowNointerest.IsVisible = false;
        }
    }
}
