/*
 * Tracks the device position and reports each new fix through the LocationChanged event.
 * SetCurrentLocation asks Xamarin.Essentials for a fix; assigning it to location runs
 * OnLocationChanged, which reverse-geocodes the point into country code, locality and sub-locality
 * and measures the movement in metres from the previous fix. The previous fix is kept in
 * _oldLocation between calls and is cleared when InitData reports GPS unavailable, so the next fix
 * starts a fresh measurement. Both methods are async void, so callers get results only through the
 * event, not by awaiting.
 */
using System;
using System.Linq;
using Xamarin.Essentials;

namespace Community.Models
{
    public class ModelLocation
    {
        //********************************************

        public string Countrycode { get; set; }
        public string SubLocality { get; set; }
        public string Locality { get; set; }

        /// <summary>
        /// Backing field, changed only through the location setter so that every change runs the
        /// update logic.
        /// </summary>
        Location _Location;
        public Location location
        {
            get
            {
                return _Location;
            }
            set
            {
                // Assigning the value already held does nothing; any other value, including null,
                // runs OnLocationChanged.
                if (value != _Location)
                {
                    _Location = value;
                    OnLocationChanged();

                }
            }
        }
        //*****************************
        //*****************************
        Location _oldLocation;
        /// <summary>
        /// Last measured movement in metres, or -1 after a first fix.
        /// </summary>
        double distancemtr;
        public event EventHandler<ProcessEventArgs> LocationChanged;

        async void OnLocationChanged()
        {
            try
            {
                if (_Location != null)
                {
                    Placemark placemark = null;
                    try
                    {
                        // Geocoding errors are swallowed, leaving placemark null so the three
                        // address fields below become null.
                        placemark = (await Geocoding.GetPlacemarksAsync(location.Latitude, location.Longitude))?.FirstOrDefault();
                    }
                    catch (Exception)
                    {
                    }

                    Countrycode = placemark?.CountryCode;
                    Locality = placemark?.Locality;
                    SubLocality = placemark?.SubLocality;

                    if (_oldLocation != location)
                    {
                        if (_oldLocation != null)
                        {
                            var lastlocation = new Location(_oldLocation.Latitude, _oldLocation.Longitude);
                            var currentlocation = new Location(location.Latitude, location.Longitude);
                            // Distance comes back in kilometres and is scaled to metres: 0.25 km
                            // gives 250.
                            var distance = Location.CalculateDistance(lastlocation, currentlocation, DistanceUnits.Kilometers);
                            distancemtr = distance * 1000;
                        }
                        else
                        {
                            if(location != null)
                            {
                                // -1 marks a first fix with no earlier point to measure from.
                                distancemtr = -1;
                            }
                        }

                        // Becomes the reference point for the next movement measurement.
                        _oldLocation = location;
                    }
                    var processArgs = new ProcessEventArgs();
                    processArgs.movment_mtr = distancemtr;
                    processArgs.GPSAvailable = true;

                    // LocationChanged is raised only when a handler is attached.
                    LocationChanged?.Invoke(true, processArgs);
                }
                else
                {
                    // A null location is reported as GPS unavailable with zero movement.
                    var processArgs = new ProcessEventArgs();
                    processArgs.movment_mtr = 0;
                    processArgs.GPSAvailable = false;

                    LocationChanged?.Invoke(true, processArgs);
                }
            }
            catch
            {

            }
        }
        //*****************************
        //*****************************
        public async void SetCurrentLocation()
        {
            try
            {
                if (!InitData.isGPSAvailable)
                {
                    var processArgs = new ProcessEventArgs();
                    processArgs.movment_mtr = 0;
                    processArgs.GPSAvailable = false;
                    _oldLocation = null; //So it can reset variable, so it can start fresh next time

                    LocationChanged(true, processArgs);
                    return;
                }

                // High accuracy with a 10-second timeout; the returned fix goes through the
                // location setter and so through OnLocationChanged.
                var request = new GeolocationRequest(GeolocationAccuracy.High, TimeSpan.FromSeconds(10));
                location = await Geolocation.GetLocationAsync(request);

            }
            catch (Exception)
            {
                // Any exception while getting the fix is reported as GPS unavailable with zero
                // movement.
                var processArgs = new ProcessEventArgs();
                processArgs.movment_mtr = 0;
                processArgs.GPSAvailable = false;

                LocationChanged?.Invoke(true, processArgs);
            }
        }
        //*****************************
        //*****************************
        public class ProcessEventArgs : EventArgs
        {
            /// <summary>
            /// Metres moved since the previous fix; -1 on a first fix and 0 when GPS is
            /// unavailable.
            /// </summary>
            public double movment_mtr { get; set; }
            public bool GPSAvailable { get; set; }
        }
    }
}
