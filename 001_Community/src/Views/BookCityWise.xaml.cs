/*
 * Shows the people of one city, fetched from the server and grouped by family, in a list with a
 * search box, alternating row colours and a panel of city information. LoadData posts the
 * community, city, language and login values, keeps the flat result in ListViewData and
 * _ListViewData, and rebuilds the grouped mListViewData that the list is bound to. The search
 * handler rebuilds that same grouped collection from a filtered or full copy of the flat list. It
 * does nothing until a load has succeeded. Tapping a row opens the person's details, or shows an
 * alert when the profile may not be viewed.
 */
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookCityWise : ContentPage
    {
        /// <summary>
        /// Grouped collection bound to the list, reused by loading and by searching: each of them
        /// clears it and refills it instead of replacing it.
        /// </summary>
        ObservableCollection<FamilyGroup> mListViewData = new ObservableCollection<FamilyGroup>();
        /// <summary>
        /// Flat server result, replaced on each successful load and null until the first one, which
        /// the search handler checks before filtering.
        /// </summary>
        ObservableCollection<ClsPrivar> ListViewData;
        ObservableCollection<ClsPrivar> _ListViewData;
        /// <summary>
        /// Flips each time a cell is coloured, so stripes follow the order in which cells appear
        /// rather than item positions.
        /// </summary>
        bool isRowEven;
        int mCityID;
        string mCityName = "";

        public BookCityWise(int _cityid, string _cityname)
        {
            InitializeComponent();
            mCityID = _cityid; 
            mCityName = _cityname;
            // LoadData is async void, so the constructor returns before the data arrives.
            LoadData();
            // Resets the title on every appearance because selecting a row clears it before
            // pushing the details page.
            this.Appearing += _Appring; ;
            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;

            }
            InitData.AddsOnThisPage = true;
        }
        private void _Appring(object sender,EventArgs e)
        {
            this.Title = mCityName; 
        }
        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is not awaited, so IsBusy turns false as soon as the request starts, not
            // when it ends.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListViewData == null || _ListViewData == null)
                return;
            // An emptied search box regroups the whole stored list and restores the full record
            // count.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                this.overlay.IsVisible = true;
                mListViewData.Clear();
                foreach (var familydetails in _ListViewData)
                {
                    if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                    {
                        mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                    }
                    // Any creates at most one group per familyid and Single then finds it. For
                    // rows with familyid 5, 7, 5 this gives two groups, and group 5 holds two
                    // rows.
                    mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid).Add(familydetails);
                }
                 
                ListDetail.ItemsSource = mListViewData;
                RowCounts.Text = ListViewData.Count() + " " + AppResources.Resources.NoOfRecords;
                this.overlay.IsVisible = false;
            }
            else
            {
                // A one-letter search changes nothing, so the list keeps its previous contents.
                // For "ab", the filter matches names containing it in any case, blood groups
                // starting with "AB", and profile ids starting with exactly "ab".
                if (e.NewTextValue.Length >= 2)
                {
                    var filteredData = ListViewData.Where(x =>
                           x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) ||
                           (x.bloodgroup.ToUpper()).StartsWith(e.NewTextValue.ToUpper()) ||
                           (x.profileid).StartsWith(e.NewTextValue));

                    mListViewData.Clear();
                    foreach (var familydetails in filteredData)
                    {
                        if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                        {
                            mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                        }
                        mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid).Add(familydetails);
                    }
                    
                    ListDetail.ItemsSource = mListViewData;
                    // filteredData is a deferred query, so Count runs the filter again over
                    // ListViewData.
                    RowCounts.Text = filteredData.Count() + " " + AppResources.Resources.NoOfRecords;
                }
            }
        }

        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only views still on the default colour are painted, so a view that is already
                // coloured keeps its colour and does not advance the toggle.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven
                        ? Color.FromHex(App.Current.Resources["ListviewOddRow"].ToString())
                        : Color.FromHex(App.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem;
                var _Privar = (ClsPrivar)e.SelectedItem;
                // The selected item is cast to ClsPrivar and personid to int before the
                // viewprofile flag decides between navigation and an alert.
                int mpersonid = (int)_Privar.personid;
                if (_Privar.viewprofile)
                {
                    this.Title = "";
                    Navigation.PushAsync(new PersonDetails(mpersonid, "SRH", false, 0));
                }
                else
                {
                    DisplayAlert("", AppResources.Resources.ERRProfileNotSeenUnmarried, AppResources.Resources.BTNClose);
                }
            }
            // Clearing the selection lets the same row be tapped again. It raises this handler
            // once more with a null item, which the first check skips.
            this.ListDetail.SelectedItem = null;
        }

        protected async void LoadData()
        {
            
            this.overlay.IsVisible = true;
            try
            {
                mListViewData.Clear();
                // Form fields of the POST, taken from the shared InitData values and this page's
                // city.
                var values = new Dictionary<string, string>
                                { 
                                    { "communityid", InitData.mCommunityID.ToString() },
                                    { "cityid", this.mCityID.ToString()},
                                    { "lang",InitData.AppLanguage},
                                    { "personid",InitData.LoginID.ToString()}

                                };

                var content = new FormUrlEncodedContent(values);
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "searchparivar/city", content);
                var responseString = await response.Content.ReadAsStringAsync();

                // An error status, an empty body or a body that is not JSON throws here and
                // reaches the catch, which leaves the previous lists unchanged.
                var obj = JsonConvert.DeserializeObject<List<ClsPrivar>>(responseString);
                ListViewData = new ObservableCollection<ClsPrivar>(obj);
                mListViewData.Clear();
                if (ListViewData.Count > 0)
                {
                    foreach (var familydetails in ListViewData)
                    {
                        if (!mListViewData.Any(familyname => familyname.Familyid == familydetails.familyid))
                        {
                            mListViewData.Add(new FamilyGroup(familydetails.familyid, familydetails.headperson));
                        }
                        mListViewData.Single(familyname => familyname.Familyid == familydetails.familyid).Add(familydetails);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    // An empty result unbinds the list, and the count below then shows 0.
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = ListViewData.Count() + " " + AppResources.Resources.NoOfRecords;
                // Both fields now refer to the same collection, which the cleared-search branch
                // regroups.
                _ListViewData = ListViewData;
            }
            catch (Exception)
            {
            }
            // Runs after success or after a caught failure, so the overlay is hidden either way.
            this.overlay.IsVisible = false;
        }

        void BtnCloseCityInfo_Clicked(object sender, EventArgs e)
        {
            this.View_CityInfo.IsVisible = false;
        }

        void MnuInfo_Clicked(object sender, EventArgs e)
        {
            LoadCityInfo(this.mCityID);
        }

        /// <summary>
        /// Reads the city's row and shows the cityinfo of the first row in the panel. When no rows
        /// come back, or the call fails, the panel stays hidden.
        /// </summary>
        async void LoadCityInfo(int cityid)
        {
            this.overlay.IsVisible = true;
            try
            {
                var client = new HttpClient();
                // The query goes in the URL and the POST has no body.
                var response = await client.PostAsync(InitData.URL + "sql?query=select * from citymst where cityid=" + cityid, null);
                var responseString = await response.Content.ReadAsStringAsync();

                var obj = JsonConvert.DeserializeObject<List<ModelNativeMst>>(responseString);
                ObservableCollection<ModelNativeMst> nativeData = new ObservableCollection<ModelNativeMst>(obj);
                if (nativeData.Count > 0)
                {
                    ModelNativeMst d = nativeData.FirstOrDefault();

                    this.txtCityInfo.Text = d.cityinfo;
           
                    // BtnCloseCityInfo_Clicked hides this panel again.
                    this.View_CityInfo.IsVisible = true;
                }
            }
            catch (Exception)
            {
            }
            this.overlay.IsVisible = false;
        }

    }
}
