/*
 * Each time the page appears it sets its title and posts the family id to the server, then binds
 * the JSON list of fee records to the list view while an overlay covers the page. Rows are striped
 * as cells appear, using one flag shared by all cells. Tapping a record whose recid is zero or
 * below opens a payment page built from that record, and the selection is then cleared.
 */
using System;
using System.Net.Http;
using Community.Views;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Schema;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListMyMembershipFees : ContentPage
    {
        /// <summary>
        /// Starts false and flips only when a cell is colored, so the first colored row gets the
        /// odd-row color.
        /// </summary>
        bool isRowEven;
        ObservableCollection<ModelListMyMembershipFees> ListViewData;
        public ListMyMembershipFees()
        {
            InitializeComponent();
            // Reloading on every appearance refreshes the list when the user returns from the
            // payment page.
            this.Appearing += _Appring;
        }
        private void _Appring(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.Menu19;
            LoadData();
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            // The Default check stops an already colored cell from being recolored and flipping
            // the flag again.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
                isRowEven = !isRowEven;
            }
        }

        protected async void LoadData() // START LISTING
        {
            overlay.IsVisible = true;

            try
            {
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "memberfees/ListMyMembershipFees?familyid=" + InitData.FamilyID.ToString(), null);
                var jsonResponse = await response.Content.ReadAsStringAsync();
                var deserializedData = JsonConvert.DeserializeObject<List<ModelListMyMembershipFees>>(jsonResponse);

                ListViewData = new ObservableCollection<ModelListMyMembershipFees>(deserializedData);
                ListDetail.ItemsSource = ListViewData;
            }
            catch (Exception ex)
            {
                // Any failure, including bad JSON, ends here, and the list keeps its previous
                // items.
                await DisplayAlert("Error", ex.Message, Community.AppResources.Resources.BTNClose);


            }
            // Reached after both success and error, so the overlay never stays up.
            overlay.IsVisible = false;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                _ = e.SelectedItem;

                ModelListMyMembershipFees item = (ModelListMyMembershipFees)e.SelectedItem;
                if (item.recid <= 0)
                {
                    // The title is set again by the appearing handler on return.
                    this.Title = "";
                    // For example, family 12 and year 3 give "12-3".
                    string order_id = item.familyid.ToString() + "-" + item.yearid.ToString();
                    string transsettings = InitData.merchantid + "," + InitData.merchantkey + "," + InitData.industrytype + "," + InitData.transactionurl + "," + InitData.transactionwebsite + "," + InitData.transactionstatusurl;

                    Navigation.PushAsync(new PaymentPaytm(item.familyid.ToString(), order_id, item.feesamount.ToString(), transsettings, InitData.URL + "paytm/MemberFeesCallBack"));
                }
            }
            // Clearing the selection lets the same row be tapped again, and the null selection
            // this raises is ignored by the check above.
            ListDetail.SelectedItem = null;
        }
    }
}
