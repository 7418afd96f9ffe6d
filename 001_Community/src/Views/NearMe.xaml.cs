/*
 * Shows the device's position on a map and lists nearby records from the server, grouped by
 * community. When the page appears with no stored latitude, it gets a location and centres the map
 * on it. The coordinates are kept in fields and posted to the server. The reply fills both the
 * grouped list and the map's item source. Tapping a list row opens a details page, and three
 * buttons change the map type.
 */
using Community.Models;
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

namespace Community.Views
{
    public partial class NearMe : ContentPage
    {
        readonly Geocoder _geocoder = new Geocoder();
        /// <summary>
        /// Holds the list's groups for the page's lifetime; LoadData adds to these groups rather
        /// than replacing the collection.
        /// </summary>
        ObservableCollection<NearMeRecordGroup> mListViewData = new ObservableCollection<NearMeRecordGroup>();
        ObservableCollection<ClsPrivar> ListViewData;
        double curLatitude;
        double curLongitude;

        public NearMe()
        {
            InitializeComponent();
            this.Appearing += _Appearing;
        }

        private void _Appearing(object sender, EventArgs e)
        {
            Title = Community.AppResources.Resources.NearMe;
            // A latitude of exactly zero means no location has been stored yet, so later
            // appearances skip the location lookup once a fix exists.
            if (this.curLatitude == 0)
            {
                LoadCurrentLocation();
            }
        }
        private async void LoadCurrentLocation()
        {
            // Opening the settings does not wait for the user, so the location request below still
            // runs straight away.
            if (!InitData.isGPSAvailable)
                DependencyService.Get<ILocSettings>().OpenSettings();

            try
            {
                var request = new GeolocationRequest(GeolocationAccuracy.Medium);
                Location location = await Geolocation.GetLocationAsync(request);

                if (location != null)
                {
                    this.curLatitude = location.Latitude;
                    this.curLongitude = location.Longitude;

                    // The visible region spans 3000 m around the fix, while the circle drawn below
                    // marks a 500 m radius.
                    MapSpan x = Xamarin.Forms.Maps.MapSpan.FromCenterAndRadius(new Position(location.Latitude, location.Longitude), Distance.FromMeters(3000));
                    myMaps.MoveToRegion(x);

                    Circle circle = new Circle
                    {
                        Center = new Position(location.Latitude, location.Longitude),
                        Radius = new Xamarin.Forms.Maps.Distance(500),
                        StrokeColor = Xamarin.Forms.Color.FromHex("#88FF0000"),
                        StrokeWidth = 1,
                        FillColor = Xamarin.Forms.Color.FromHex("#88FFC0CB")
                    };
                    myMaps.MapElements.Add(circle);
                    // LoadData reads curLatitude and curLongitude, so it runs only after both have
                    // been assigned above.
                    this.LoadData();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error : " + ex.Message);

            }
        }

        private async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // Coordinates use the invariant culture, so 51.5 is sent as "51.5" and not "51,5"
                // under a culture with a comma decimal separator.
                FormUrlEncodedContent values = new FormUrlEncodedContent(new[]
                   {
                    new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString()),
                    new KeyValuePair<string, string>("latitude", this.curLatitude.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("longitude", this.curLongitude.ToString(CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("distance", "5000")
                });

                var response = await InitData.GetDataFromHostUrl(InitData.URL + "misc/GetNearMe", "post", values);
                string res = await response.Content.ReadAsStringAsync();
                if (res != "" && res != null)
                {
                    List<ClsPrivar> searchRes = JsonConvert.DeserializeObject<List<ClsPrivar>>(res);

                    ListViewData = new ObservableCollection<ClsPrivar>(searchRes);
                    // Groups are built in order of first appearance: records with community ids 7,
                    // 9, 7 give two groups, with 7 holding two records.
                    foreach (var details in ListViewData)
                    {
                        if (!mListViewData.Any(x => x.CommunityID == details.communityid))
                        {
                            mListViewData.Add(new NearMeRecordGroup(details.communityid, details.communityname));
                        }
                        // The Any check above ensures a group exists, and Single throws if more
                        // than one group has the same id.
                        mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
                    }

                    ListDetail.ItemsSource = mListViewData;
                    // The map gets the flat record list, while the list view gets the grouped
                    // collection.
                    myMaps.ItemsSource = ListViewData;

                    RowCounts.Text = string.Format("{0} {1}", ListViewData.Count(), Community.AppResources.Resources.NoOfRecords);

                }
                else
                {
                    // On an empty or null reply only the list is cleared; the map keeps its
                    // previous items.
                    ListDetail.ItemsSource = null;
                    RowCounts.Text = string.Format("{0} {1}", 0, Community.AppResources.Resources.NoOfRecords);
                }
            }
            catch (System.Exception)
            {
            }

            // The catch above swallows every exception, so the overlay is hidden after both
            // success and failure.
            overlay.IsVisible = false;
        }



        /// <summary>
        /// One list-view group: a collection of records plus the community id and name it was
        /// grouped by.
        /// </summary>
        class NearMeRecordGroup : ObservableCollection<ClsPrivar>
        {
            public decimal CommunityID { get; private set; }
            public string CommunityName { get; private set; }


            public NearMeRecordGroup(decimal communityid, string communityname)
            {
                this.CommunityID = communityid;
                this.CommunityName = communityname;
            }

            public NearMeRecordGroup(decimal communityid, string communityname, IEnumerable<ClsPrivar> source)
                : base(source)
            {
                this.CommunityID = communityid;
                this.CommunityName = communityname;
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsPrivar myselectedlist = (ClsPrivar)e.SelectedItem;

                // The title is cleared before navigating away, and _Appearing sets it again when
                // the page returns.
                Title = "";

                Navigation.PushAsync(new PersonDetails((int)myselectedlist.personid, "MAP", true, 0));

            }

            // Clearing the selection lets the same row be tapped again; the handler then fires
            // with null, which the check above skips.
            ListDetail.SelectedItem = null;
        }
         void BTN_Street_Clicked(System.Object sender, System.EventArgs e)
        {
            this.myMaps.MapType = MapType.Street;
        }
        void BTN_Satelite_Clicked(System.Object sender, System.EventArgs e)
        {
            this.myMaps.MapType = MapType.Satellite;
        }
        void BTN_Hybrid_Clicked(System.Object sender, System.EventArgs e)
        {
            this.myMaps.MapType = MapType.Hybrid;
        }
    }
}
