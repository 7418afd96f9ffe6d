/*
 * Shows residents near the device's position on a map and in a list grouped by community. When the
 * page appears with no stored position, it reads the location, centers the map, draws a circle,
 * and then posts the coordinates to the GetNearMe endpoint. The returned records feed both the
 * map's items and the grouped list. ListViewData keeps the full flat result, while mListViewData
 * holds the groups on screen, which the search handlers rebuild from ListViewData. Selecting a row
 * opens that person's details, and a swipe action posts zero coordinates to the home-location
 * endpoint for the swiped person.
 */
using Community.AppResources;
using Community.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Community.Views.NearMe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NearMeResident : ContentPage
    {
        /// <summary>
        /// Zero means no position has been read yet. _Appearing checks it, so once a fetch
        /// succeeds, later appearances skip the location request.
        /// </summary>
        private double curLatitude = 0;
        private double curLongitude = 0;
        /// <summary>
        /// Full flat result of the last load. It stays null until data arrives, and both search
        /// handlers return early while it is null.
        /// </summary>
        private ObservableCollection<ClsPrivar> ListViewData;
        private readonly Xamarin.Forms.Maps.Geocoder _geocoder = new Geocoder();
        /// <summary>
        /// Group collection bound to the list. It is created once and refilled in place, with one
        /// group per distinct communityid.
        /// </summary>
        private ObservableCollection<NearMeRecordGroup> mListViewData = new ObservableCollection<NearMeRecordGroup>();
        public NearMeResident()
        {
            InitializeComponent();
            Appearing += _Appearing;
        }

        private void _Appearing(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.ResidentNearMe;
            if (curLatitude==0)
            {
                LoadCurrentLocation();
            }
        }
        private async void LoadCurrentLocation()
        {
            // When GPS is reported unavailable, the settings screen opens, but execution still
            // continues to the location request below.
            if (InitData.isGPSAvailable == false)
            {
                DependencyService.Get<ILocSettings>().OpenSettings();
            }
            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                // A null location leaves curLatitude at zero, so the next appearance of the page
                // tries again.
                var location = await Geolocation.GetLocationAsync(request);

                if (location != null)
                {
                    curLatitude = location.Latitude;
                    curLongitude = location.Longitude;
                    // The visible region spans 3000 m around the user, while the circle marks 500
                    // m; the server request below sends a separate distance value of 5000.
                    var mapSpan = MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude), Distance.FromMeters(3000));
                    myMaps.MoveToRegion(mapSpan);
                    Circle circle = new Circle
                    {
                        Center = new Position(location.Latitude, location.Longitude),
                        Radius = new Distance(500),
                        StrokeColor = Color.FromHex("#88FF0000"),
                        StrokeWidth = 1,
                        FillColor = Color.FromHex("#88FFC0CB")
                    };
                    myMaps.MapElements.Add(circle);
                    // Called only after the fields are set, because LoadData reads curLatitude and
                    // curLongitude to build its request.
                    LoadData();
                }
                
            }
            catch (Exception ex)
            {
                // Any failure, such as a denied permission or a timeout, is only written to the
                // console; the map and list stay empty.
                Console.WriteLine("Error : " + ex.Message);
            }

        }
        private async void LoadData()
        {
            // The overlay covers the page during the request and is hidden after the try/catch, so
            // it also clears after an exception.
            overlay.IsVisible = true;
            try
            {
                var fc = new FormUrlEncodedContent(new[]
         {
                new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString()),
                new KeyValuePair<string, string>("latitude", curLatitude.ToString(CultureInfo.InvariantCulture)),
                new KeyValuePair<string, string>("longitude", curLongitude.ToString(CultureInfo.InvariantCulture)),
                 new KeyValuePair<string, string>("distance", "5000")
                
            });
                var ret = await InitData.GetDataFromHostUrl(InitData.URL + "misc/GetNearMe", "post", fc);
                string strJson = await ret.Content.ReadAsStringAsync();
                if (strJson != "" && strJson != null)
                {
                    var list = JsonConvert.DeserializeObject<List<ClsPrivar>>(strJson);
                    ListViewData = new ObservableCollection<ClsPrivar>(list);
                    // Records with communityid 3, 5, 3 produce two groups in first-seen order:
                    // group 3 with two records and group 5 with one.
                    foreach (ClsPrivar details in ListViewData)
                    {
                        if (mListViewData.Any(x => x.CommunityID == details.communityid) == false)
                        {
                            mListViewData.Add(new NearMeRecordGroup(details.communityid, details.communityname));
                        }
                        // Single finds exactly one group, because the check above adds a group
                        // only when none has that id.
                        mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                    // The map receives the flat records, while the list receives the grouped
                    // collection.
                    myMaps.ItemsSource = ListViewData;
                    RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";
                }
                else
                {
                    // An empty or null body clears both views and shows a count of zero.
                    ListDetail.ItemsSource = null;
                    myMaps.ItemsSource = null;
                    RowCounts.Text = $"{0} {AppResources.Resources.NoOfRecords}";
                }
            }
            catch (Exception) { }
            // Exceptions from the request or from JSON parsing are swallowed by the empty catch
            // above, leaving the previous bindings unchanged.
            overlay.IsVisible = false;
        }
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var Item = e.SelectedItem;
                // In the grouped list, the selected item is an individual record rather than a
                // group, so it is cast to ClsPrivar.
                ClsPrivar model = (ClsPrivar)e.SelectedItem;
                // The title is cleared before navigating; _Appearing sets it again when the user
                // returns to this page.
                this.Title = "";
                Navigation.PushAsync(new PersonDetails((int)model.personid, "MAP"));
            }
            // Resetting the selection lets the same row be tapped again. It raises this event a
            // second time with null, which the check above ignores.
            ListDetail.SelectedItem = null;
        }
        private void BTN_Street_Clicked(object sender, EventArgs e)
        {
            myMaps.MapType = MapType.Street;
        }

        private void BTN_Satelite_Clicked(object sender, EventArgs e)
        {
            myMaps.MapType = MapType.Satellite;
        }

        private void BTN_Hybrid_Clicked(object sender, EventArgs e)
        {
            myMaps.MapType = MapType.Hybrid;
        }

        private async void SWP_ClearLocation_Invoked(object sender, EventArgs e)
        {
            SwipeItem Item = sender as SwipeItem;
            // The swipe item's BindingContext is the record in the row that was swiped.
            var Model = Item.BindingContext as ClsPrivar;
            var Conf = await this.DisplayAlert($"{AppResources.Resources.Confirmation}", $"\n{AppResources.Resources.AreYouSure}", $"{AppResources.Resources.Yes}", $"{AppResources.Resources.No}");
            if (Conf)
            {
                overlay.IsVisible = true;
                try
                {
                    // Sends the record's personid under the loginid key, with latitude and
                    // longitude of 0 and an empty perpin.
                    var fc = new FormUrlEncodedContent(new[]
             {
                new KeyValuePair<string, string>("loginid", Model.personid.ToString()),
                new KeyValuePair<string, string>("latitude", "0"),
                new KeyValuePair<string, string>("longitude", "0"),
                 new KeyValuePair<string, string>("perpin", "")

            });
                    var ret = await InitData.GetDataFromHostUrl(InitData.URL + "misc/sethomelocation", "Post", fc);
                    string strJson = await ret.Content.ReadAsStringAsync();
                }
                catch (Exception) { }
                overlay.IsVisible = false;
            }
        }

        /// <summary>
        /// One list section: CommunityID and CommunityName describe the group, and its items are
        /// the records from that community.
        /// </summary>
        class NearMeRecordGroup : ObservableCollection<ClsPrivar>
        {
            public Decimal CommunityID { get; private set; }
            public string CommunityName { get; private set; }
            public NearMeRecordGroup(Decimal communityid, string communityname)
            {
                CommunityID = communityid;
                CommunityName = communityname;
            }

            public NearMeRecordGroup(Decimal communityid, string communityname, IEnumerable<ClsPrivar> source)
                : base(source)
            {
                CommunityID = communityid;
                CommunityName = communityname;
            }
        }

        /// <summary>
        /// Filters by a case-insensitive substring of membername or an exact case-insensitive
        /// nativename. An empty text restores the full list. A null membername throws
        /// here.
        /// </summary>
        private void SearchinListView_SearchButtonPressed(object sender, EventArgs e)
        {
            if (ListViewData == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(SearchinListView.Text))
            {
                mListViewData.Clear();
                foreach (ClsPrivar details in ListViewData)
                {
                    if (mListViewData.Any(x => x.CommunityID == details.communityid) == false)
                    {
                        mListViewData.Add(new NearMeRecordGroup(details.communityid, details.communityname));
                    }
                    mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                myMaps.ItemsSource = ListViewData;
                RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";
            }
            else
            {
                // This is a deferred query, enumerated three times below, and each enumeration
                // re-reads SearchinListView.Text. For example, "an" matches membername "Anil" and
                // also a nativename equal to "AN".
                var filteredData = ListViewData.Where(x => x.membername.ToUpper().Contains(SearchinListView.Text.ToUpper()) || x.nativename?.ToUpper() == SearchinListView.Text.ToUpper());
                mListViewData.Clear();
                foreach (ClsPrivar details in filteredData)
                {
                    if (mListViewData.Any(x => x.CommunityID == details.communityid) == false)
                    {
                        mListViewData.Add(new NearMeRecordGroup(details.communityid, details.communityname));
                    }
                    mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                // The map shows only the records that pass the filter, while ListViewData keeps
                // the full set for later searches.
                myMaps.ItemsSource = filteredData;
                RowCounts.Text = $"{filteredData.Count()} {AppResources.Resources.NoOfRecords}";
            }
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListViewData == null)
            {
                return;
            }
            // Only empty text is handled here, restoring the full grouping; non-empty text filters
            // nothing until the search button is pressed.
            if (string.IsNullOrEmpty(SearchinListView.Text))
            {
                mListViewData.Clear();
                foreach (ClsPrivar details in ListViewData)
                {
                    if (mListViewData.Any(x => x.CommunityID == details.communityid) == false)
                    {
                        mListViewData.Add(new NearMeRecordGroup(details.communityid, details.communityname));
                    }
                    mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                myMaps.ItemsSource = ListViewData;
                RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";
            }
        }
    }
}
