/*
 * Lists the cities that have donors of one blood group, with search, pull-to-refresh, alternating
 * row colours and a tap-through to that city's donors. Each time the page appears, the Appearing
 * handler sets the title and calls LoadData, which fetches the cities, stores them in ListViewData
 * and binds them. The search handler filters that shared collection, and selecting a row pushes
 * BloodDonerList for the chosen group and city.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BloodDonerCity : ContentPage
    {
        /// <summary>
        /// Flipped by each cell that gets coloured. LoadData resets it, so the first row always
        /// gets ListviewEvenRow.
        /// </summary>
        private bool isRowEven = false;
        private ObservableCollection<ModelBloodDonnerCity> ListViewData;
        private string mBloodGroup = "";
        public BloodDonerCity(string bloodgroup)
        {
            InitializeComponent();
            mBloodGroup = bloodgroup;
            // Loading on Appearing rather than in the constructor means the list is fetched again
            // whenever the user comes back to this page.
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            this.Title = "Blood Group " + mBloodGroup;
            LoadData();
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty box restores the full list. Otherwise the match is case-insensitive, so
            // typing "ab" matches "xAbc".
            if (string.IsNullOrEmpty(e.NewTextValue))
                ListDetail.ItemsSource = ListViewData;
            else
                ListDetail.ItemsSource = ListViewData?.Where(x => x.cityname.ToUpper().Contains(e.NewTextValue.ToUpper()));
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            this.IsBusy = true;
            LoadData();
            this.IsBusy = false;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                this.Title = "";
                var lModelBloodDonnerCity = (ModelBloodDonnerCity)e.SelectedItem;

                Navigation.PushAsync(new Views.BloodDonerList(mBloodGroup, lModelBloodDonnerCity.cityname));
            }
            // Clearing the selection lets the same row be tapped again. The change event this
            // raises arrives with a null item, which the check above skips.
            ListDetail.SelectedItem = null;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            // Only cells still at the default colour are painted, so an already coloured view
            // keeps its colour and does not flip the toggle.
            if ((cell.View != null) && (cell.View.BackgroundColor == Color.Default))
            {
                if (isRowEven)
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                else
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        private async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                HttpClient Client = new HttpClient();

                // The blood group is escaped, with null sent as empty text. Both values go in the
                // query string and the post body is null.
                string tempStr = await (await Client.PostAsync(InitData.URL + "misc/GetBloodDonerCity?BloodGroup=" + Uri.EscapeDataString(mBloodGroup ?? "") + "&personid=" + InitData.LoginID.ToString(), null)).Content.ReadAsStringAsync();

                var lists = JsonConvert.DeserializeObject<System.Collections.Generic.List<ModelBloodDonnerCity>>(tempStr);

                ListViewData = new ObservableCollection<ModelBloodDonnerCity>(lists);

                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                // Counts the whole loaded list, not any filtered view.
                RowCounts.Text = $"{ListViewData.Count()} રેકોર્ડ";
            }
            catch (Exception)
            {
            }
            // Runs after both success and a swallowed failure, so the overlay is always hidden.
            overlay.IsVisible = false;
        }

        private class ModelBloodDonnerCity
        {
            public string cityname { get; set; }
        }
    }
}
