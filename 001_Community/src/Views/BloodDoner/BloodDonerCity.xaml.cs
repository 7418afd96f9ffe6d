/*
 * Shows a searchable list of the cities that have donors for the current blood group, and opens
 * the donor list for the city the user taps. Each time the page appears, and on pull-to-refresh,
 * LoadData posts to the server, fills ListViewData with the returned cities, binds the list and
 * shows a record count. The search box filters that same collection, and cells get alternating row
 * colours through isRowEven, which LoadData resets.
 */
namespace Community.Views.BloodDoner {
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.Collections.ObjectModel;
    using System.Net.Http;
    using Community;
    using Xamarin.Essentials;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BloodDonerCity : ContentPage
    {

        private class ModelBloodDonnerCity
        {
            public string cityname { get; set; }
        }
        /// <summary>
        /// Chooses the colour of the next cell that appears; it flips after each cell is painted.
        /// </summary>
        private bool isRowEven;
        private ObservableCollection<ModelBloodDonnerCity> ListViewData;
        public BloodDonerCity()
        {
            InitializeComponent();
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {         
            LoadData();
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty search, or no loaded data yet, shows the full collection again.
            if (string.IsNullOrEmpty(e.NewTextValue) || ListViewData == null)
                ListDetail.ItemsSource = ListViewData;
            else
                ListDetail.ItemsSource = ListViewData.Where(x => x.cityname.ToUpper().Contains(e.NewTextValue.ToUpper()));
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Title = "";
                var SelectedData = (ModelBloodDonnerCity)e.SelectedItem;

                Navigation.PushAsync(new BloodDonerList(InitData.mBloodGroup, SelectedData.cityname));
            }

            // Clearing the selection lets the same city be tapped again after returning to this
            // page.
            ListDetail.SelectedItem = null;
        }
        private void ViewCell_Appearing(object sender, EventArgs e)
        {

            ViewCell view = (ViewCell)sender;

            // Only cells still at the default colour are painted, so a cell that is already
            // coloured keeps its colour and does not flip the flag.
            if (view.View != null && view.View.BackgroundColor == Color.Default)
            {
                view.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                isRowEven = !isRowEven;
            }
        }
        private async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                HttpClient client = new HttpClient();
                // A null blood group is sent as an empty string.
                var Data = JsonConvert.DeserializeObject<List<ModelBloodDonnerCity>>(await (await client.PostAsync(InitData.URL + "misc/GetBloodDonerCity?BloodGroup=" + Uri.EscapeDataString(InitData.mBloodGroup ?? string.Empty) + "&personid=" + InitData.LoginID, null)).Content.ReadAsStringAsync());
                ListViewData = new ObservableCollection<ModelBloodDonnerCity>(Data);
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                RowCounts.Text = $@"{ListViewData.Count()} રેકોર્ડ";
            }
            catch (Exception)
            {

            }

            // Exceptions are caught above, so the overlay is hidden even when the request fails.
            overlay.IsVisible = false;
        }
    }
}
