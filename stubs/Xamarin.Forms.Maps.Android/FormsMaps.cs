// Stands in for Xamarin.FormsMaps of Xamarin.Forms.Maps.Android: Init notes that maps were set up
// on this activity (the map renderer and its Google Maps view do not exist here).
using Android.App;
using Android.OS;

namespace Xamarin
{
    public static class FormsMaps
    {
        public static bool IsInitialized { get; private set; }
        public static Activity Context { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Context = activity;
            IsInitialized = true;
        }
    }
}
