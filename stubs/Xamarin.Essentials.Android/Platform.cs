// Stands in for Xamarin.Essentials.Platform of Essentials for Android: Init keeps the current
// activity; the permission results it forwards have no request waiting for them here, as the
// Essentials stand-in's permissions answer at once.
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle) => CurrentActivity = activity;

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
    }
}
