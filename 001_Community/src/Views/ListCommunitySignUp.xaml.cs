/*
 * Fetches the pending community sign-ups from the server each time the page appears, and lets the
 * user confirm or reject one of them. Selecting a row fills a detail panel and stores that row's
 * id in mID. The confirm and reject handlers post that id, show any non-empty reply, hide the
 * panel and reload the list. A shared overlay is shown during each request and hidden afterwards,
 * and exceptions are swallowed so the overlay still clears. Row shading alternates through
 * isRowEven, which is reset on every load.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListCommunitySignUp : ContentPage
    {
        private ObservableCollection<ModelSignUpCommunity> ListViewData;
        /// <summary>
        /// Flipped by Cell_Appearing each time it shades a cell. LoadData resets it, so the first
        /// shaded row of each load gets the even colour.
        /// </summary>
        private bool isRowEven;

        /// <summary>
        /// Id of the last selected sign-up. Both action handlers send it, so they act on the most
        /// recently selected row, or send 0 if no row has been selected yet.
        /// </summary>
        private int mID;

        public ListCommunitySignUp()
        {
            InitializeComponent();
            // Appearing fires on every return to the page, so the list is re-fetched each time.
            this.Appearing += _Appring;
        }    
        private void _Appring(object sender, EventArgs e)
        {
            this.Title = "New Community SignUp";
            LoadData();
        }
        private void Cell_Appearing(object sender, EventArgs e)
        {

            var viewCell = (ViewCell)sender;
            // Only cells still at the default colour are shaded and flip the toggle, so a cell
            // that is shown again keeps its colour and does not shift the alternation.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString());
                }

                isRowEven = !isRowEven;
            }
        }
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                var values = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string,string>("id",mID.ToString()),
                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Community/RejectSignUp", values);
                string result = await response.Content.ReadAsStringAsync();

                // The server's plain-text reply is shown only when it is non-empty.
                if (result != "")
                {
                    await DisplayAlert("Message", result, "Ok");
                }
                // The panel is hidden and the list reloaded even when no message came back.
                AddEdit_Data.IsVisible = false;
                LoadData();
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        private async void BtnActive_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                var values = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string,string>("id",mID.ToString()),
                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Community/ConfirmSignUp", values);
                string result = await response.Content.ReadAsStringAsync();

                if (result != "")
                {
                    await DisplayAlert("Message", result, "Ok");
                }
                AddEdit_Data.IsVisible = false;
                LoadData();
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (null != e.SelectedItem)
            {
                // The title is cleared while the detail panel is open and is set again by _Appring
                // the next time the page appears.
                Title = "";
                var data = (ModelSignUpCommunity)e.SelectedItem;

                mID = data.id;
                lblCommunityName.Text = data.communityname;
                lblPersonName.Text = data.contactperson;
                lblCustCareNo.Text = data.custcareno;
                AddEdit_Data.IsVisible = true;
            }
        }

        #region LoadData ==========================
        protected async void LoadData()
        {
            isRowEven = false;
            // Clearing the source first removes the old rows during the fetch. If the new list is
            // empty, the source stays null.
            ListDetail.ItemsSource = null;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Community/GetSignUpList", null);
                string result = await response.Content.ReadAsStringAsync();

                // A null result makes the ObservableCollection constructor throw. The catch then
                // leaves the list empty and the record count unchanged.
                var lst = JsonConvert.DeserializeObject<List<ModelSignUpCommunity>>(result);
                ListViewData = new ObservableCollection<ModelSignUpCommunity>(lst);

                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                // The count is followed by a fixed label, so three rows give "3 રેકોર્ડ".
                RecordCount.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (System.Exception)
            {

            }
            overlay.IsVisible = false;
        }
        #endregion
    }
}
