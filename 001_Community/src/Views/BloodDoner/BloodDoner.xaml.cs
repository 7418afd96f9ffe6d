/*
 * Shows blood donors of one blood group near the device's position, both as a list and as map
 * pins. The constructor stores the group in the shared InitData. Each time the page appears, it
 * sets the title and, until a position has been found, gets the location. It then centres the map
 * on that position, draws a circle and calls LoadData. LoadData queries the server and binds the
 * result to the list and the map. Row colours alternate as cells appear, tapping a row opens a
 * details page, and three buttons switch the map type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Community.AppResources;
using Community.Services;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Community.Views.BloodDoner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BloodDoner : TabbedPage
    {
        readonly Geocoder _geocoder = new Geocoder();
        /// <summary>
        /// Alternation flag flipped by ViewCell_Appearing and reset by LoadData, so every reload
        /// starts its colouring the same way.
        /// </summary>
        bool isRowEven = false;
        private System.Collections.ObjectModel.ObservableCollection<ClsPrivar> ListViewData;
        /// <summary>
        /// Zero means no position yet; _Appearing checks this to retry the lookup on each
        /// appearance until one succeeds.
        /// </summary>
        private double curLatitude = 0;
        private double curLongitude = 0;

        public BloodDoner(string bloodgroup)
        {
            InitializeComponent();
            // The group is kept in InitData rather than a field, and _Appearing and LoadData read
            // it from there.
            InitData.mBloodGroup = bloodgroup;

            Appearing += _Appearing;
        }

        private void _Appearing(object sender, EventArgs e)
        {
            Title = "Blood Group " + InitData.mBloodGroup;

            // Once a position is stored, returning to this page, such as back from PersonDetails,
            // does not query again.
            if (curLatitude == 0)
            {
                LoadCurrentLocation();
            }
        }

        async void LoadCurrentLocation()
        {
            if (!InitData.isGPSAvailable)
            {
                // Settings are opened but execution continues, so the location request below still
                // runs.
                DependencyService.Get<ILocSettings>().OpenSettings();
            }

            try
            {
                var location = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium));
                // A null location leaves the coordinates at zero, so the next appearance tries
                // again.
                if (location != null)
                {
                    curLatitude = location.Latitude;
                    curLongitude = location.Longitude;

                    // The view spans a 3000 m radius around the fix, while the circle below marks
                    // 500 m.
                    var mapSpan = MapSpan.FromCenterAndRadius(new Xamarin.Forms.Maps.Position(location.Latitude, location.Longitude), Distance.FromMeters(3000));
                    myMaps.MoveToRegion(mapSpan);

                    var circle = new Circle
                    {
                        Center = new Position(location.Latitude, location.Longitude),
                        Radius = new Distance(500),
                        StrokeColor = Color.FromHex("#88FF0000"),
                        StrokeWidth = 1,
                        FillColor = Color.FromHex("#88FFC0CB")
                    };

                    myMaps.MapElements.Add(circle);

                    // Called only after the coordinates are set, so the query carries the real
                    // position.
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error : " + ex.Message);
            }
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at Default get a colour, so a reused cell keeps its colour and
                // the flag toggles only when a colour is assigned.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven
                        ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
                        : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }

        async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;

            try
            {
                // The group is escaped because a value like "A+" would otherwise have its '+' read
                // as a space. The coordinates use the invariant culture so the decimal separator
                // is a dot in any device locale.
                var response = await InitData.GetDataFromHostUrl(InitData.URL + string.Format("misc/GetBloodDonerList?CityName=NA&BloodGroup={0}&personid={1}&latitude={2}&longitude={3}", Uri.EscapeDataString(InitData.mBloodGroup), InitData.LoginID, curLatitude.ToString(System.Globalization.CultureInfo.InvariantCulture), curLongitude.ToString(System.Globalization.CultureInfo.InvariantCulture)), "Post", null);
                var strPerona = await response.Content.ReadAsStringAsync();

                if (strPerona != "")
                {
                    var res = JsonConvert.DeserializeObject<List<ClsPrivar>>(strPerona);
                    // One collection feeds both the list rows and the map pins.
                    ListViewData = new System.Collections.ObjectModel.ObservableCollection<ClsPrivar>(res);
                    ListDetail.ItemsSource = ListViewData;
                    myMaps.ItemsSource = ListViewData;

                    RowCounts.Text = $"{ListViewData.Count()} રેકોર્ડ";
                }
                else
                {
                    ListDetail.ItemsSource = null;
                    RowCounts.Text = string.Format("0 {0}", AppResources.Resources.NoOfRecords);
                }
            }
            catch (Exception)
            {
            }

            // Reached after success or a swallowed failure, so the overlay is always hidden.
            overlay.IsVisible = false;
        }

        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var p = (ClsPrivar)e.SelectedItem;

                // Cleared before navigating; _Appearing sets it again when this page returns.
                Title = "";
                Navigation.PushAsync(new PersonDetails((int)p.personid, "BLOOD", true, 0));
            }

            // Clearing the selection lets the same row be tapped again; this raises ItemSelected
            // with null, which the check above ignores.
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
    }
}
