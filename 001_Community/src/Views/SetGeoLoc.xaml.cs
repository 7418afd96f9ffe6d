/*
 * Shows a popup where the user picks a point on a map, and returns that point with its
 * reverse-geocoded address when the popup closes. The constructor takes starting coordinates from
 * the caller, or from the shared GPS location when the latitude is zero. Map taps, the
 * current-location button and address search each overwrite mLatitude and mLongitude, then call
 * ShowPinInMap. ShowPinInMap copies those coordinates into modelGeoLocation, fills its address
 * fields from the first placemark, redraws one pin and recenters the map. Closing hands
 * modelGeoLocation to Dismiss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.CommunityToolkit.UI.Views;

using Xamarin.Essentials;
using Xamarin.Forms.Maps;

using Community.Models;
using Community.Services;


namespace Community.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SetGeoLoc : Xamarin.CommunityToolkit.UI.Views.Popup
    {        
        /// <summary>
        /// These hold the coordinates of the current pin. A latitude of exactly 0 tells the
        /// constructor that no location was given.
        /// </summary>
        double mLatitude = 0;
        double mLongitude = 0;        

        readonly Geocoder _geocoder = new Geocoder();
        /// <summary>
        /// This is the object returned through Dismiss, and ShowPinInMap updates it in place on
        /// every redraw.
        /// </summary>
        ModelGeoLocation modelGeoLocation = new ModelGeoLocation();

        public SetGeoLoc(string Title, double Latitude, double Longitude)
        {
            InitializeComponent();
                                   
            mLatitude = Latitude;
            mLongitude = Longitude;
            TitleLocation.Text = Title;

            // Only the latitude is tested, so an input of (0, 45) also falls back to the GPS
            // position.
            if (mLatitude == 0)
            {
                if (InitData.isGPSAvailable == true)
                {
                    mLatitude = InitData.modelLocation.location.Latitude;
                    mLongitude = InitData.modelLocation.location.Longitude;
                }
                else
                {
                    // The coordinates stay as passed here, so the pin is drawn at the caller's
                    // values.
                    DependencyService.Get<ILocSettings>().OpenSettings();
                }
            }
            // ShowPinInMap is async void and is not awaited, so the constructor returns before
            // reverse geocoding finishes.
            ShowPinInMap();

            IsLightDismissEnabled = false;
            if (Device.RuntimePlatform == "Android")
            {
                this.Size = new Size(350, 620);
            }
            else
            {
                this.Size = new Size(400, 620);
            }
        }


        void myMaps_MapClicked(object sender, MapClickedEventArgs e)
        {
            mLatitude = e.Position.Latitude;
            mLongitude = e.Position.Longitude;
            ShowPinInMap();
        }

        async void ShowPinInMap(bool zoom = true)
        {            
            // Show Address Place
            modelGeoLocation.Latitude = mLatitude;
            modelGeoLocation.Longitude = mLongitude;

            string PinTips = "";

            IEnumerable<Placemark> placemarks = null;
            // A geocoding failure is swallowed and leaves placemarks null. The null-conditional
            // FirstOrDefault then yields null, and the address label is set to an empty string.
            try
            {
                placemarks = await Geocoding.GetPlacemarksAsync(mLatitude, mLongitude);
            }
            catch (Exception)
            {
            }
            var placemark = placemarks?.FirstOrDefault();            
            if (placemark != null)
            {
                modelGeoLocation.FeatureName = placemark?.FeatureName;
                modelGeoLocation.Locality = placemark?.Locality;
                modelGeoLocation.AdminArea = placemark?.AdminArea;
                modelGeoLocation.CountryCode = placemark?.CountryCode;
                modelGeoLocation.CountryName = placemark?.CountryName;
                modelGeoLocation.PostalCode = placemark?.PostalCode;

                // This builds, for example, "Feature, Locality, AdminArea, Country - Postal". A
                // null part adds nothing to the concatenation.
                PinTips = placemark?.FeatureName + ", " + placemark?.Locality + ", " + placemark?.AdminArea + ", " + placemark?.CountryName + " - " + placemark?.PostalCode;                
            }
            GeoAddr.Text = PinTips;


            /******************** SHOW MAP ***********************/
            var position = new Position(mLatitude, mLongitude);

            // Replacing ItemsSource with a one-item list keeps exactly one pin on the map.
            var mymaps = new List<myCurrPlace>
            {
                new myCurrPlace
                {
                    currposition = position,
                    CurrInfo = $"{PinTips}"
                },
            };

            myMaps.ItemsSource = mymaps;


            // A 100 m radius is used, and each caller in this class keeps the default zoom of
            // true.
            var mapSpan = MapSpan.FromCenterAndRadius(position, Distance.FromMeters(100));
            if (zoom == true) myMaps.MoveToRegion(mapSpan);
        }

        private void BTN_CurrLocation_Clicked(object sender, EventArgs e)
        {            
            if (InitData.isGPSAvailable == false)
            {
                DependencyService.Get<ILocSettings>().OpenSettings();
            }

            if (InitData.isGPSAvailable == true)
            {
                mLatitude = InitData.modelLocation.location.Latitude;
                mLongitude = InitData.modelLocation.location.Longitude;

                // This first zooms to 50 m. The ShowPinInMap call below then moves the map again
                // to its 100 m span.
                var mapSpan = MapSpan.FromCenterAndRadius(new Position(InitData.modelLocation.location.Latitude,
                                                                       InitData.modelLocation.location.Longitude),
                                                                       Distance.FromMeters(50));
                myMaps.MoveToRegion(mapSpan);
            }
            // This also runs when GPS is unavailable, which redraws the pin at the existing
            // coordinates.
            ShowPinInMap();
        }

        private void BTNCloseMap_Clicked(object sender, EventArgs e)
        {
            // The popup result is the last state written by ShowPinInMap.
            Dismiss(modelGeoLocation);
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

        async void SearchInMap_SearchButtonPressed(object sender, EventArgs e)
        {
            var location = SearchInMap.Text;
            // An empty search only redraws the current point.
            if (String.IsNullOrEmpty(location))
            {
                ShowPinInMap();
                return;
            }
            IEnumerable<Position> locations = Enumerable.Empty<Position>();
            try
            {
                locations = await _geocoder.GetPositionsForAddressAsync(location);
            }
            catch (Exception)
            {
            }

            // If the geocoder throws or finds nothing, the coordinates stay as they were. Only the
            // first match is used, and the search text is read again after the await.
            if (locations.Count() > 0 && !String.IsNullOrEmpty(SearchInMap.Text))
            {
                mLatitude = locations.First().Latitude;
                mLongitude = locations.First().Longitude;
            }

            ShowPinInMap();
        }




        /// <summary>
        /// Each instance is one item of myMaps.ItemsSource and carries the pin position and its
        /// address text.
        /// </summary>
        class myCurrPlace
        {
            public Position currposition { set; get; }            
            public string CurrInfo { set; get; }            
        }




    }
}
