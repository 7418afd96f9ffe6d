/*
 * Lists the pending relation requests for the current family and lets the user accept one with a
 * chosen relation, or reject it. The constructor starts two loads without waiting for either: the
 * request list, fetched by posting the family id, and the relation picker, fetched by posting the
 * app language. Tapping a row stores its id in mID, copies its fields into the detail panel and
 * shows that panel. Accept and reject post mID to the server and then reload the list. The overlay
 * is shown while each request runs.
 */
using Community.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Internals;
using Newtonsoft.Json;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingRelationRequest : ContentPage
    {
        /// <summary>
        /// Rebuilt from the server on each LoadData call and bound as the list's item source.
        /// </summary>
        private ObservableCollection<ModelPendingRelation> ListViewData;
        /// <summary>
        /// Relation master list; AddUpdateData looks up the picker's selected text here to find the
        /// relation id.
        /// </summary>
        private ObservableCollection<ModelRelationMst> PickerRelation;
        /// <summary>
        /// Toggled each time a cell without a color appears, so rows alternate colors: the first
        /// such cell gets the odd color, the next the even color, and so on.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Id of the request last tapped, sent by both accept and reject; it stays 0 until a row is
        /// selected.
        /// </summary>
        private int mID;
        public PendingRelationRequest()
        {
            InitializeComponent();
            Appearing += _Appring;
            LoadData();
            LoadPickerData();
        }
        void _Appring(object sender, EventArgs e)
        {
            Title = "Relation Request";
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cellView = (ViewCell)sender;
            if (cellView.View != null)
            {
                // Cells that already have a color keep it and do not flip the flag, so a cell
                // shown again keeps its first color.
                if (cellView.View.BackgroundColor == Color.Default)
                {
                    // if you want different color for rows based on RowIndex
                    if (isRowEven)
                    {
                        // The resource values are hex color strings.
                        cellView.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        cellView.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    // flip the value for after the row
                    isRowEven = !isRowEven;
                }
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem;
                // Process Your ListItem on Tapped
                ModelPendingRelation CI = (ModelPendingRelation)item;
                mID = CI.id;
                requestfrom.Text = CI.requestfrom;
                relation.Text = CI.relation;
                requestto.Text = CI.requestto;
                AddEdit_Data.IsVisible = true;
            }
            // Clearing the selection lets the same row be tapped again; it raises this event again
            // with a null item, which the null check skips.
            ListDetail.SelectedItem = null;
        }
        private async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                var formContentLogin = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("familyid", InitData.FamilyID.ToString()),
                });
                HttpClient client = new HttpClient();
                // The reply is expected to be a JSON array of pending requests for this family.
                var responseFee = await client.PostAsync(InitData.URL + "Relation/GETPending", formContentLogin);
                var JSonfacilityFee = await responseFee.Content.ReadAsStringAsync();
                var FeesFromJson = JsonConvert.DeserializeObject<List<ModelPendingRelation>>(JSonfacilityFee);
                ListViewData = new ObservableCollection<ModelPendingRelation>(FeesFromJson);
                ListDetail.ItemsSource = ListViewData;
                // With 3 requests this shows "3" followed by the localized record-count label.
                RowCounts.Text = string.Format("{0} {1}", ListViewData.Count(), Community.AppResources.Resources.NoOfRecords);
            }
            catch (Exception)
            {
                // If the request or parsing fails, the dashboard is flagged for reload and the app
                // replaces its main page, which leaves this page.
                InitData.ReloadDashboard = true;
                Application.Current.MainPage = new MainPage();
            }
            overlay.IsVisible = false;
        }
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                var formContentLogin = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("lang", InitData.AppLanguage),
                });
                HttpClient client = new HttpClient();
                var responseFee = await client.PostAsync(InitData.URL + "Relation/GetRelationMST", formContentLogin);
                var JSonfacilityFee = await responseFee.Content.ReadAsStringAsync();
                var FeesFromJson = JsonConvert.DeserializeObject<List<ModelRelationMst>>(JSonfacilityFee);
                PickerRelation = new ObservableCollection<ModelRelationMst>(FeesFromJson);
                // An empty list leaves the picker's earlier source unchanged.
                if (PickerRelation.Count > 0)
                {
                    relation2.ItemsSource = PickerRelation;
                }
            }
            catch (Exception)
            {
            }
            // The overlay is hidden whether the load succeeded or not.
            overlay.IsVisible = false;
        }

        private void BtnAccept_Clicked(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when no relation is chosen, so accepting needs a picker choice.
            if(relation2.SelectedIndex < 0)
            {
                DisplayAlert("Error", "Select Your relation", "Ok");
                return;
            }
            AddUpdateData();
        }
        protected async void AddUpdateData()
        {
            overlay.IsVisible = true;
            try
            {
                // Maps the displayed relation text back to its id by matching it against the
                // relation field of each entry; the first match is used.
                var val = (from ph in PickerRelation
                           where ph.relation.Equals(relation2.Items[relation2.SelectedIndex])
                           select ph).FirstOrDefault().id;
                var formContentLogin = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("id", mID.ToString()),
                    new KeyValuePair<string, string>("relationid", val.ToString()),
                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Relation/AcceptRelation", formContentLogin);
                var json1 = await response.Content.ReadAsStringAsync();
                // The panel closes only after the server replies; if the post throws, it stays
                // open.
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
            // The list is reloaded after every accept attempt, whatever the result.
            LoadData();
        }

        private async void BtnReject_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                var formContentLogin = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("id", mID.ToString()),
                });
                HttpClient client = new HttpClient();
                // Rejecting sends only the request id, with no relation.
                var response = await client.PostAsync(InitData.URL + "Relation/RejectRelation", formContentLogin);
                var json1 = await response.Content.ReadAsStringAsync();
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
            LoadData();
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Closing only hides the panel; mID keeps the last tapped id.
            AddEdit_Data.IsVisible = false;
        }
    }
}
