/*
 * Shows the current community's donation records, fetched from a web service, and lets the user
 * add, edit or delete one through an inline form panel. LoadData posts to the GetDonations
 * endpoint, turns the JSON reply into ClsDonationMst items and binds them to the list with a
 * record count. Selecting a row or tapping the floating button fills the form and sets mID, the
 * field that tells save and delete which record they act on. Save and delete post to the service
 * and then call LoadData to refresh the list. An overlay covers the page while requests run.
 */
using Community.AppResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;


namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DonationMst : ContentPage
    {
        /// <summary>
        /// Replaced with a new collection on every load, not updated in place.
        /// </summary>
        ObservableCollection<ClsDonationMst> ListViewData;

        /// <summary>
        /// Flipped each time a cell is colored, so the colors alternate in the order cells appear,
        /// not by item position.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Id of the record shown in the form; 0 means a new record.
        /// </summary>
        int mID;
        public DonationMst()
        {
            InitializeComponent();

            // The help toolbar button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem ti = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png", (System.Reflection.Assembly)null)
                };
                ti.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(ti);
            }

            LoadData();
        }
        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells that still have the default background are colored, so a cell that
                // already has a color keeps it and does not flip the toggle.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    isRowEven = !isRowEven;
                }

            }

        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // Resetting mID to 0 makes the next save send id 0 for a new record.
            mID = 0;

            donationname.Text = "";
            donationname_en.Text = "";
            minamount.Text = "";

            isactive.IsToggled = true;

            AddEdit_Data.IsVisible = true;
        }

        protected async void LoadData()
        {
            overlay.IsVisible = true;

            try
            {
                var client = new HttpClient();
                // The community id goes in the query string and the POST has no body; the reply is
                // read as raw JSON text.
                var httpContent = await (await client.PostAsync(InitData.URL + "donation/GetDonations?communityid=" + InitData.CommunityID.ToString(), null)).Content.ReadAsStringAsync();

                var model = JsonConvert.DeserializeObject<List<ClsDonationMst>>(httpContent);

                ListViewData = new ObservableCollection<ClsDonationMst>(model);

                // An empty result clears ItemsSource instead of binding an empty collection.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                // For example, 3 records give "3 " followed by the localized records label.
                RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";

            }
            catch (Exception)
            {

            }

            // Runs on success and on failure, because the catch above swallows the exception.
            overlay.IsVisible = false;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsDonationMst item = (ClsDonationMst)e.SelectedItem;

                // Kept so that a later save or delete targets this record.
                mID = item.id;

                donationname.Text = item.donationname;
                donationname_en.Text = item.donationname_en;
                minamount.Text = item.minamount.ToString();

                isactive.IsToggled = item.isactive;
                
                AddEdit_Data.IsVisible = true;

            }

            // Clearing the selection lets the same row be tapped again. It raises ItemSelected
            // once more with a null item, which the check above skips.
            ListDetail.SelectedItem = null;
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {

            bool hasError = false;

            // Both names need at least 5 characters, so "Food" fails. Each failing check takes
            // focus, so the last failing field ends up focused.
            if (string.IsNullOrEmpty(donationname.Text) || donationname.Text.Length < 5)
            {
                hasError = true;
                donationname.Focus();
            }

            if (string.IsNullOrEmpty(donationname_en.Text) || donationname_en.Text.Length < 5)
            {
                hasError = true;
                donationname_en.Focus();
            }

            // The minimum amount is only checked for being empty and is sent as typed text.
            if (string.IsNullOrEmpty(minamount.Text))
            {
                hasError = true;
                minamount.Focus();
            }

            if (!hasError)
            {
                // AddUpdateData is not awaited, so the panel hides at once. Its catch block shows
                // the panel again if the request fails.
                AddUpdateData();
                AddEdit_Data.IsVisible = false;
            }
        }

        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;

                var client = new HttpClient();
                // Deletes the record whose id is held in mID, then reloads the list.
                var httpContent = await (await client.PostAsync(InitData.URL + "donation/DeleteDonations?id=" + mID.ToString(), null)).Content.ReadAsStringAsync();

                LoadData();

                AddEdit_Data.IsVisible = false;
            }
            catch (Exception)
            {
                this.IsBusy = false;
            }

            overlay.IsVisible = false;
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

                // Form fields sent as URL-encoded pairs; isactive becomes "True" or "False"
                // through bool.ToString.
                var keyValues = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("id", mID.ToString()),
                        new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                        new KeyValuePair<string, string>("donationname", donationname.Text),
                        new KeyValuePair<string, string>("donationname_en", donationname_en.Text),
                        new KeyValuePair<string, string>("minamount", minamount.Text),
                        new KeyValuePair<string, string>("isactive", isactive.IsToggled.ToString())
                    };

                var content = new FormUrlEncodedContent(keyValues);

                var client = new HttpClient();
                var httpContent = await (await client.PostAsync(InitData.URL + "donation/SaveDonations", content)).Content.ReadAsStringAsync();

                LoadData();

                overlay.IsVisible = false;

                // Any non-empty reply text from the save endpoint is shown to the user as an
                // alert.
                if (httpContent != "")
                {
                    await DisplayAlert("Title", httpContent, "Ok");
                }
            }
            catch (Exception ex)
            {
                this.IsBusy = false;
                overlay.IsVisible = false;
                // Reopens the form that BtnSave_Clicked hid, so the entered values can be saved
                // again.
                AddEdit_Data.IsVisible = true;
                await DisplayAlert("Title", ex.Message, "Ok");
            }

        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the donation help page in the app's language inside an in-app web view.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/donation?language=" + InitData.AppLanguage));
        }

    }

}
