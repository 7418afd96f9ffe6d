/*
 * Shows the blood donors for one blood group and city, fetched from a server endpoint each time
 * the page appears or is pulled to refresh. The fetched rows are kept in ListViewData. The search
 * box filters those rows by member name without a new request, and picking a row opens a detail
 * page for that person. Row backgrounds alternate through the isRowEven flag, which LoadData
 * resets before each fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Community.Controls;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.BloodDoner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class BloodDonerList : ContentPage
    {
        private bool isRowEven = false;
        private ObservableCollection<ClsPrivar> ListViewData;
        private string mBloodGroup = "";
        private string mCity;
        public BloodDonerList(string bloodgroup, string cityname)
        {
            InitializeComponent();
            mBloodGroup = bloodgroup;
            mCity = cityname;
            // Hooking Appearing rather than loading once means the list is fetched again whenever
            // the page returns to view, such as coming back from the detail page.
            this.Appearing += _Appring;
        }
        private void _Appring(object sender, EventArgs e)
        {
            LoadData();
        }
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty text, or no data loaded yet, restores the full collection; otherwise rows
            // match when membername contains the text, ignoring case.
            if (string.IsNullOrEmpty(e.NewTextValue) || ListViewData == null)
                ListDetail.ItemsSource = ListViewData;
            else
                ListDetail.ItemsSource = (from item in ListViewData where item.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) select item);
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsPrivar m = (ClsPrivar)e.SelectedItem;

                Title = "";
                Navigation.PushAsync(new PersonDetails((int)m.personid, "BLOOD", false, 0));
            }
            // Clearing the selection lets the same row be tapped again.
            ListDetail.SelectedItem = null;
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var ss = (ViewCell)sender;

            if (ss.View != null)
            {
                // Only cells still at the default colour are painted. The flag flips per painted
                // cell, so the first cell gets ListviewEvenRow, the second ListviewOddRow, and so
                // on.
                if (ss.View.BackgroundColor == Color.Default)
                {
                    ss.View.BackgroundColor = (isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString()));
                    isRowEven = !isRowEven;
                }
            }
        }
        private async void LoadData()
        {
            overlay.IsVisible = true;
            // Resetting here makes the first row of each fresh load start with the even-row
            // colour.
            isRowEven = false;
            try
            {
                var client = new HttpClient();
                // City and blood group are URL-escaped, and a null value is sent as an empty
                // parameter.
                var response = await client.PostAsync(InitData.URL + "misc/GetBloodDonerList?CityName=" + Uri.EscapeDataString(mCity ?? "") + "&BloodGroup=" + Uri.EscapeDataString(mBloodGroup ?? "") + "&personid=" + InitData.LoginID, null);
                var content = await response.Content.ReadAsStringAsync();

                List<ClsPrivar> ListData = JsonConvert.DeserializeObject<List<ClsPrivar>>(content);

                ListViewData = new ObservableCollection<ClsPrivar>(ListData);

                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (Exception)
            {
            }
            // Because the catch swallows every exception, the overlay is hidden whether the
            // request succeeded or failed.
            overlay.IsVisible = false;
        }
    }
}
