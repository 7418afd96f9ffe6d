/*
 * Lets shared code check whether the GPS location provider is enabled and open the system location
 * settings screen when it is not.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Community.Services;
using EvraLia.Droid.Services;

[assembly: Xamarin.Forms.Dependency(typeof(LocationShare))]
namespace EvraLia.Droid.Services
{
    public class LocationShare : ILocSettings
    {
        public bool isGpsAvailable()
        {
            Boolean ret = false;
            LocationManager alert = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            // Only the GPS provider is checked, so a device with only network location enabled
            // reports false.
            if (!alert.IsProviderEnabled(LocationManager.GpsProvider))
            {
                ret = false;
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        public void OpenSettings()
        {
            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            // NewTask is needed because the activity is started from the application context
            // rather than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }
}
