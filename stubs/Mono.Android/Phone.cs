// Stands in for the phone's hardware and system UI behind the Android stand-in: the SIM slots, the
// GPS fix, the storage, and what the system shows (notifications, activities it opened). The
// launcher and the tests fill it from their settings.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android
{
    public static class Phone
    {
        /// <summary>Numbers of the SIMs in the slots, slot 0 first.</summary>
        public static List<string> Sims = new List<string>();
        /// <summary>The GPS fix (latitude, longitude); null: location is off.</summary>
        public static double[] Position;
        /// <summary>Folder of the phone's storage (app files, Pictures).</summary>
        public static string StorageDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-stand-in");
        /// <summary>Intents the app asked the system to open outside the app (settings pages).</summary>
        public static List<Intent> Opened = new List<Intent>();
        /// <summary>Notifications in the tray by id.</summary>
        public static Dictionary<int, Notification> Notifications = new Dictionary<int, Notification>();

        /// <summary>Time passes on the phone: the timers of the main thread that fall due in it go off.</summary>
        public static void Wait(TimeSpan time) => Android.OS.Looper.Skip((long)time.TotalMilliseconds);

        /// <summary>A push message arrives: Google Play services starts the app's service that is declared for
        /// com.google.firebase.MESSAGING_EVENT and calls its OnMessageReceived (on this thread, not the main one).</summary>
        public static void ReceivePush(string title, string body, IDictionary<string, string> data)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                .First(t => typeof(Firebase.Messaging.FirebaseMessagingService).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(IntentFilterAttribute), false)
                    .Cast<IntentFilterAttribute>().Any(f => f.Actions.Contains("com.google.firebase.MESSAGING_EVENT")));
            ((Firebase.Messaging.FirebaseMessagingService)Activator.CreateInstance(type)).OnMessageReceived(new Firebase.Messaging.RemoteMessage(title, body, data));
        }
    }
}
