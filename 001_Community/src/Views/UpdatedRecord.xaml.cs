/*
 * Shows member records fetched from the server, either those updated on a picked date or those
 * matching a search text, grouped by community with alternating row colors. LoadData builds the
 * request URL, posts it, turns the JSON reply into ClsPrivar items and groups them into
 * mListViewData, which is bound to the list; pull to refresh, the search button and an image
 * button all call it. The Edit swipe stores the chosen person's id in mPersonID, fills the name
 * editor with a translated name and shows the edit panel, and Save then posts that name through
 * AddUpdateData. A second swipe opens a map popup and posts the chosen home location for that
 * record. The overlay is shown around the network calls as a busy indicator.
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
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class UpdatedRecord : ContentPage
    {
        /// <summary>
        /// Ungrouped records from the last reply that had content; RowCounts is set from its count.
        /// </summary>
        ObservableCollection<ClsPrivar> ListViewData;
        /// <summary>
        /// Created once and cleared at the start of each load, so the same collection instance
        /// stays bound to ListDetail and is refilled in place.
        /// </summary>
        ObservableCollection<UpdateRecordGroup> mListViewData = new ObservableCollection<UpdateRecordGroup>();
        /// <summary>
        /// Flipped by each newly colored cell to alternate row colors; it is never reset between
        /// loads, so a fresh list may start with either color.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Set by the Edit swipe and sent by AddUpdateData, so a save carries the id of the record
        /// last opened for editing; it starts at 0.
        /// </summary>
        int mPersonID = 0;
        string mTitle;
        public UpdatedRecord(string PageTitle)
        {
            InitializeComponent();
            mTitle = PageTitle;
            // The title is set again on each appearance because the selection handler blanks it
            // before pushing the detail page.
            this.Appearing += _Appring;

            // The date row starts visible only for user types 0, 2, 3, 4, 6, 7, 8 and 9; type 1 or
            // 5, for example, starts with it hidden, though the text-changed handler later shows
            // or hides it by search text alone.
            if ((InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType == 3 || InitData.UserType == 4 || InitData.UserType == 6 || InitData.UserType == 7 || InitData.UserType == 8 || InitData.UserType == 9))
            {
                STK_SearchDate.IsVisible = true;
            }
            else
            {
                STK_SearchDate.IsVisible = false;
            }
        }
        void _Appring(object sender, EventArgs e)
        {
            this.Title = mTitle;
        }
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var tDetails = (ClsPrivar)e.SelectedItem;
                // Clearing the selection lets the same row be tapped again; it raises this handler
                // once more with a null item, which the check above ignores.
                ListDetail.SelectedItem = null;

                // Only records flagged viewprofile open PersonDetails; other rows are just
                // deselected.
                if (tDetails.viewprofile)
                {
                    this.Title = "";
                    Navigation.PushAsync(new PersonDetails((int)tDetails.personid, "SRC", true, 0));
                }
            }
        }

        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            LoadData();
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                mListViewData.Clear();
                // Non-empty search text keeps this SearchRecords URL with the escaped text;
                // otherwise it is replaced below by UpdatedRecords for the picked date.
                var resUrl = InitData.URL + "misc/SearchRecords?personid=" + InitData.LoginID + "&search=" + Uri.EscapeDataString(SearchinListView.Text ?? ""); ;
                if (string.IsNullOrEmpty(SearchinListView.Text))
                {
                    // A fixed en-US culture keeps the month part an English abbreviation such as
                    // Mar whatever the device language is.
                    CultureInfo culture = new CultureInfo("en-US");
                    var sDate = PicDate.Date.ToString("dd-MMM-yyyy", culture);
                    resUrl = InitData.URL + "misc/UpdatedRecords?personid=" + InitData.LoginID + "&date=" + sDate;
                }
                var webClient = new HttpClient();
                // The POST has no body, so all parameters travel in the query string; the reply
                // status is not checked and the body is read as text either way.
                var result = await(await webClient.PostAsync(resUrl, null)).Content.ReadAsStringAsync();
                if (result != "" && result != null)
                {
                    var data = JsonConvert.DeserializeObject<List<ClsPrivar>>(result);
                    ListViewData = new ObservableCollection<ClsPrivar>(data);
                    // Each record joins the group for its communityid, which is created on first
                    // sight with that record's community name; records from communities 5, 7, 5
                    // give two groups, 5 holding two items and 7 one, in order of first
                    // appearance.
                    foreach (ClsPrivar details in ListViewData)
                    {
                        if (!mListViewData.Any(x => x.CommunityID == details.communityid))
                        {
                            mListViewData.Add(new UpdateRecordGroup(details.communityid, details.communityname));
                        }
                        // Single finds exactly one match because the check above adds a group only
                        // when none exists for that id.
                        mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
                    }

                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // The count shown is of records, not of community groups.
                RowCounts.Text = string.Format("{0} {1}", ListViewData.Count(), Community.AppResources.Resources.NoOfRecords);
            }
            catch (Exception)
            {
            }
            // This runs after the catch too, so the overlay is always hidden and any pull to
            // refresh is ended once the load finishes or fails.
            overlay.IsVisible = false;
            ListDetail.IsRefreshing = false;
        }
        void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;

            // Only cells still at the default background get colored, so a cell that appears again
            // keeps its color and does not advance the toggle.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (this.isRowEven)
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }

                this.isRowEven = !this.isRowEven;
            }
        }
        async void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            ClsPrivar Datas = (sender as SwipeItem).BindingContext as ClsPrivar;
            // Kept in the field because the save runs later from BtnSave_Clicked.
            mPersonID = (int)Datas.personid;
            lblMemberName.Text = Datas.membername;
            membername.Text = Datas.membername;
            // GOOGLE records are translated in the app through InitData.Translate into the
            // community language; any other value sends the name to the server's translate
            // endpoint and puts the reply body in the editor, while lblMemberName keeps the
            // untranslated name. If that request fails, the editor keeps the untranslated name.
            if (Datas.translateservice == "GOOGLE")
            {
                overlay.IsVisible = true;
                membername.Text = InitData.Translate(Datas.membername, Datas.communitylanguage);
                overlay.IsVisible = false;
            }
            else
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("text", membername.Text),
                    new KeyValuePair<string, string>("translate_to", Datas.communitylanguage),
                });
                overlay.IsVisible = true;
                try
                {
                    var webClient = new HttpClient();
                    var res = await (await webClient.PostAsync(InitData.URL + "MicrosoftApi/Translate", formContent)).Content.ReadAsStringAsync();
                    membername.Text = res.ToString();
                }
                catch (Exception)
                {
                }
                overlay.IsVisible = false;
            }

            // The panel opens only after translation ends; focusing the editor means leaving it
            // later triggers membername_Unfocused.
            AddEdit_Data.IsVisible = true;
            membername.Focus();
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Names under 15 characters are rejected before any request, so a 14-character name
            // shows the error and leaves the panel open.
            if (string.IsNullOrEmpty(membername.Text) || membername.Text.Length < 15)
            {
                DisplayAlert("Error", "Atleast 15 Character Name Required", Community.AppResources.Resources.Ok);
                return;
            }
            AddUpdateData();
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                    new KeyValuePair<string, string>("membername", membername.Text),
                    new KeyValuePair<string, string>("update_by", InitData.LoginID.ToString()),
                });

                var webClient = new HttpClient();
                var result = await (await webClient.PostAsync(InitData.URL + "FamilyDetails/UpdateMemberName", formContent)).Content.ReadAsStringAsync();

                overlay.IsVisible = false;

                // The list is reloaded after a save for every user type except 0 and 4.
                if (InitData.UserType != 0 && InitData.UserType != 4)
                {
                    LoadData();
                }

                // Any non-empty reply is shown as the message, whatever its content.
                if (result != "")
                {
                    await DisplayAlert("Message", result, "Ok");
                }
            }
            catch (Exception e)
            {
                // The overlay is hidden here too, since the hide above is skipped when the request
                // throws; the panel is closed below in both cases.
                overlay.IsVisible = false;
                await DisplayAlert("Error", e.Message, "Close");
            }

            AddEdit_Data.IsVisible = false;
        }

        private void membername_Unfocused(object sender, FocusEventArgs e)
        {
            // Each time the editor loses focus its text is replaced by InitData.Translate of it
            // with the code gu.
            membername.Text = InitData.Translate(membername.Text, "gu");
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            LoadData();
        }

        private void SearchinListView_SearchButtonPressed(object sender, EventArgs e)
        {
            LoadData();
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The date row is hidden while search text is present because LoadData then ignores
            // the date.
            if (!string.IsNullOrEmpty(SearchinListView.Text))
            {
                STK_SearchDate.IsVisible = false;
            }
            else
            {
                STK_SearchDate.IsVisible = true;
            }
        }

        async void SWP_SetLocation_Invoked(object sender, EventArgs e)
        {
            SwipeItem SWPItm = sender as SwipeItem;
            ClsPrivar Datas = (SWPItm).BindingContext as ClsPrivar;
            // View_Maps is visible only while the popup is open.
            View_Maps.IsVisible = true;
            var contentPopup = await Navigation.ShowPopupAsync(new SetGeoLoc(Community.AppResources.Resources.SelectHomeLocation, Datas.latitude, Datas.longitude));
            View_Maps.IsVisible = false;

            ModelGeoLocation ModGeo = (ModelGeoLocation)contentPopup;
            // An empty CountryCode ends the action without asking or saving.
            if (string.IsNullOrEmpty(ModGeo.CountryCode))
            {
                return;
            }
            // Shown for confirmation in the form "feature, locality, admin area, country-postal
            // code".
            string address = ModGeo.FeatureName + ", " + ModGeo.Locality + ", " + ModGeo.AdminArea + ", " + ModGeo.CountryName + "-" + ModGeo.PostalCode;

            if (await this.DisplayAlert(Community.AppResources.Resources.Confirmation, "\n" + address + "\n\n is this corrent ?", Community.AppResources.Resources.Yes, Community.AppResources.Resources.No))
            {
                overlay.IsVisible = true;

                try
                {
                    // Coordinates use invariant culture so the decimal separator is a dot on any
                    // device locale; the record's personid goes under the loginid key.
                    FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                           {
                                        new KeyValuePair<string, string>("loginid", Datas.personid.ToString()),
                                        new KeyValuePair<string, string>("latitude", ModGeo.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                                        new KeyValuePair<string, string>("longitude", ModGeo.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                                        new KeyValuePair<string, string>("perpin", ModGeo.PostalCode),
                                        new KeyValuePair<string, string>("featurename", ModGeo.FeatureName),
                                        new KeyValuePair<string, string>("locality", ModGeo.Locality),
                                        new KeyValuePair<string, string>("adminarea", ModGeo.AdminArea),
                                        new KeyValuePair<string, string>("countryname", ModGeo.CountryName),
                                        new KeyValuePair<string, string>("countrycode", ModGeo.CountryCode)
                                    });
                    var result = await (await InitData.GetDataFromHostUrl(InitData.URL + "misc/sethomelocation", "Post", formContent)).Content.ReadAsStringAsync();
                    // A message appears only when the reply equals SUCCESS ignoring case; other
                    // replies and exceptions show nothing.
                    if (result.ToUpper().Equals("SUCCESS"))
                    {
                        await this.DisplayAlert(Community.AppResources.Resources.InformationTitle, result, Community.AppResources.Resources.Ok);
                    }
                }
                catch (Exception)
                {
                }
                overlay.IsVisible = false;
            }

        }
    }
}
