/*
 * Android launcher activity that starts the Xamarin.Forms app and stores app, device and screen
 * details in shared static fields (InitData, Community.App). OnCreate runs in a fixed order: it
 * sets the tab and toolbar layouts, calls base.OnCreate, records version and screen data, and asks
 * for missing runtime permissions. It then initializes Forms and the scanner, Essentials and Maps
 * libraries, loads the app, and sets up Firebase push notifications. Last, it copies any
 * "APPCOMMAND" extra from the launching intent into InitData.FCMCommand. Permission results are
 * passed to Xamarin.Essentials.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Plugin.FirebasePushNotification;
using EvraLia;
using Xamarin.Forms.Platform.Android;

namespace EvraLia.Droid
{
    [Activity(Label = "@string/app_name", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
    Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable },
    DataScheme = "evralia",
    DataHost = "profile")]

    public class MainActivity : FormsAppCompatActivity
    {
        // Channel id used when CreateNotificationChannel builds its channel.
        internal static readonly string CHANNEL_ID = "evralia";
        internal static readonly int NOTIFICATION_ID = 100;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // These layouts must be set before base.OnCreate, which uses them for the tab bar and
            // toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            EvraLia.Droid.Services.ToolbarItemBadgeService.Init(this);
            
            base.OnCreate(savedInstanceState);

            PackageManager manager = Android.App.Application.Context.PackageManager;
            Android.Content.PM.PackageInfo info;
            // From API 33 GetPackageInfo takes a PackageInfoFlags object, so the metadata flag is
            // wrapped with Of. Older versions take the enum value directly.
            if(((int)Android.OS.Build.VERSION.SdkInt >= 33))
                info = manager.GetPackageInfo(this.PackageName, PackageManager.PackageInfoFlags.Of((long)PackageInfoFlags.MetaData));
            else
                info = manager.GetPackageInfo(this.PackageName, PackageInfoFlags.MetaData);

            InitData.AppVersion = info.VersionName;
            InitData.AppName = this.Resources.GetString(Resource.String.app_name);
            InitData.DeviceName = Build.Manufacturer;
            // Combines the OS release with the app version. For example, release "13" and version
            // "1.2" give "13 (1.2)".
            InitData.DeviceVersion = Build.VERSION.Release + " (" + InitData.AppVersion + ")";
            InitData.AppsIdentityName = this.PackageName;            
            // Dividing pixels by density gives device-independent units. For example, 2400 px at
            // density 3.0 gives 800.
            Community.App.ScreenHeight = (int)(Resources.DisplayMetrics.HeightPixels / Resources.DisplayMetrics.Density);
            Community.App.ScreenWidth = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);

            // The request is only started here. The user's answer comes later through
            // OnRequestPermissionsResult.
            GetPermission();
            Xamarin.Forms.Forms.Init(this, savedInstanceState);

            ZXing.Mobile.MobileBarcodeScanner.Initialize(Application);
            ZXing.Net.Mobile.Forms.Android.Platform.Init();
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);

            Xamarin.FormsMaps.Init(this, savedInstanceState);
            
            // Forms and each plugin must be initialized before the application is loaded.
            LoadApplication(new Community.App());
            // Lets the push plugin handle notification data carried by the launch intent.
            FirebasePushNotificationManager.ProcessIntent(this, Intent, true);
            
            // From API 26 notifications need a channel, so the plugin's default channel settings
            // are set before Initialize runs.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = "Notifications";
                FirebasePushNotificationManager.DefaultNotificationChannelName = "General";
                FirebasePushNotificationManager.DefaultNotificationChannelImportance = NotificationImportance.High;

            }
            FirebasePushNotificationManager.Initialize(this, false, true, true);


            if (Intent.Extras != null)
            {
                foreach (var key in Intent.Extras.KeySet())
                {
                    // Compares in upper case, so "appCommand" and "APPCOMMAND" both match. If
                    // several keys match, the last one read wins.
                    if (key.ToUpper() == "APPCOMMAND")
                    {
                        InitData.FCMCommand = Intent.Extras.GetString(key);
                    }
                }
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Passing the result to Essentials lets its own pending permission requests complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        private void GetPermission()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 31)
            {
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
#pragma warning disable XA0001 // Find issues with Android PendingIntent flags
                PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.Mutable);
#pragma warning restore XA0001 // Find issues with Android PendingIntent flags
            }
            if ((int)Android.OS.Build.VERSION.SdkInt >= 23)
            {
                const string camera = Android.Manifest.Permission.Camera;
                const string writeExternal = Android.Manifest.Permission.WriteExternalStorage;
                const string readPhone = Android.Manifest.Permission.ReadPhoneState;
                const string readPhoneNo = Android.Manifest.Permission.ReadPhoneNumbers;
                const string readMedia = Android.Manifest.Permission.ReadMediaImages;
                const string accessMediaLocation = Android.Manifest.Permission.AccessMediaLocation;


                var toRequest = new System.Collections.Generic.List<string>();
                // If any one of these six permissions is missing, all six are added to a single
                // request.
                if (this.CheckSelfPermission(camera) != Permission.Granted || this.CheckSelfPermission(writeExternal) != Permission.Granted || this.CheckSelfPermission(readPhone) != Permission.Granted || this.CheckSelfPermission(readPhoneNo) != Permission.Granted || this.CheckSelfPermission(readMedia) != Permission.Granted || this.CheckSelfPermission(accessMediaLocation) != Permission.Granted)
                {
                    toRequest.AddRange(new[] { camera, writeExternal, readPhone, readPhoneNo, readMedia, accessMediaLocation });
                }

                // Location is added to the same single request with request code 1.
                if (this.CheckSelfPermission(Android.Manifest.Permission.AccessFineLocation) != Permission.Granted)
                {
                    // Fine location is added on its own, so it is requested even when the other
                    // six are already granted.
                    toRequest.Add(Android.Manifest.Permission.AccessFineLocation);
                }

                // Skips the system dialog when everything is already granted.
                if (toRequest.Count > 0)
                {
                    RequestPermissions(toRequest.ToArray(), 1);
                }
            }

        }
        void CreateNotificationChannel()
        {
            if ((int)Android.OS.Build.VERSION.SdkInt < 26)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            // High importance lets messages on this channel show as heads-up notifications.
            var channel = new NotificationChannel(CHANNEL_ID, "My Notifications", NotificationImportance.High)
            {
                // Channel description visible in device settings
                Description = "Firebase cloud messages apper in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
    }
}
