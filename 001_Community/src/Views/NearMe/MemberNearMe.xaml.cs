/*
 * Shows members near the device's position on a map and in a list grouped by community. When the
 * page first appears it reads a location fix, centres the map on it and posts that position, with
 * the distance and minutes fields, to the host. The JSON records it gets back feed the map pins
 * directly and the list through per-community groups. The search image reruns the same query with
 * the current field values, and picking a list row opens that person's details page.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Community.Views.NearMe
{
    public partial class MemberNearMe : ContentPage
    {
        private readonly Geocoder _geocoder = new Geocoder();
        /// <summary>
        /// Zero means no fix has been taken yet; _Appearing uses this to fetch the location only
        /// until one succeeds.
        /// </summary>
        double curLatitude, curLongitude;
        /// <summary>
        /// Flat records from the last response; bound as-is to the map and counted for the record
        /// total.
        /// </summary>
        ObservableCollection<ClsPrivar> ListViewData;
        /// <summary>
        /// Same records grouped by community; one instance kept for the page's life and cleared
        /// before each reload.
        /// </summary>
        ObservableCollection<NearMeRecordGroup> mListViewData = new ObservableCollection<NearMeRecordGroup>();
        public MemberNearMe()
        {
            InitializeComponent();
            LBLDisclamer.Text = AppResources.Resources.MemberNearMedisclamer;
            // Distance is sent as these two fields joined with a dot, so these defaults send
            // "1.00".
            txtDistance.Text = "1";
            txtMtr.Text = "00";
            txtMinutes.Text = "15";
            Appearing += _Appearing;
        }

        private void _Appearing(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.MemberNearMe;
            // After a fix, returning from the details page only resets the title; it neither
            // re-reads the location nor reloads the data.
            if (curLatitude == 0)
            {
                LoadCurrentLocation();
            }
        }


        private async void LoadCurrentLocation()
        {
            try
            {
                GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Best);
                Location location = await Geolocation.GetLocationAsync(request);

                if (location != null)
                {

                    curLatitude = location.Latitude;
                    curLongitude = location.Longitude;
                    var myPosition = new Xamarin.Forms.Maps.Position(curLatitude, curLongitude);
                    // Initial view spans a 2 km radius around the fix, whatever search distance is
                    // entered.
                    myMaps.MoveToRegion(MapSpan.FromCenterAndRadius(myPosition, Xamarin.Forms.Maps.Distance.FromKilometers(2)));
                    LoadData();
                }
            }
            catch (Exception) { }
        }

        async void LoadData()
        {
            // The overlay stays up during the request and is hidden at the end even if an
            // exception was caught.
            overlay.IsVisible = true;
            try
            {
                var data = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString()),
                    new KeyValuePair<string, string>("latitude", curLatitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("longitude", curLongitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("distance", txtDistance.Text + "." + txtMtr.Text),
                    new KeyValuePair<string, string>("min", txtMinutes.Text),
                });
                HttpResponseMessage hostResponse = await InitData.GetDataFromHostUrl(InitData.URL + "misc/GetMemberNearMe", "post", data);
                var results = await hostResponse.Content.ReadAsStringAsync();
                // An empty body clears both views and shows a count of 0.
                if (results != "" && results != null)
                {
                    mListViewData.Clear();
                    var TransData = JsonConvert.DeserializeObject<List<ClsPrivar>>(results);
                    ListViewData = new ObservableCollection<ClsPrivar>(TransData);
                    foreach (var details in ListViewData)
                    {
                        // Groups follow the order their community first appears: records for
                        // communities 5, 7, 5 give group 5 with two entries, then group 7 with
                        // one.
                        if (!mListViewData.Any(x => x.CommunityID == details.communityid))
                        {
                            mListViewData.Add(new NearMeRecordGroup(details.communityid, details.communityname));
                        }
                        // Single cannot find duplicates here, because a group is only added when
                        // no group with that ID exists.
                        mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                    myMaps.ItemsSource = ListViewData;
                    RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";
                }
                else
                {
                    ListDetail.ItemsSource = null;
                    myMaps.ItemsSource = null;
                    RowCounts.Text = $"{0} {AppResources.Resources.NoOfRecords}";
                }
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                _ = e.SelectedItem;
                ClsPrivar details = (ClsPrivar)e.SelectedItem;
                // The title is blanked before navigating; _Appearing sets it again on return.
                this.Title = "";
                Navigation.PushAsync(new PersonDetails((int)details.personid, "MAP", true, 0));
            }
            // Clearing the selection lets the same row be tapped again.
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

        private void ImageSearch_Clicked(object sender, EventArgs e)
        {
            // Reuses the stored coordinates, so a search after moving does not take a new fix.
            LoadData();
        }
    }
}
