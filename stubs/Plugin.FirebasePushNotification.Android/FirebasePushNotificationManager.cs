// Stands in for Plugin.FirebasePushNotification's FirebasePushNotificationManager on Android: the
// default notification channel, registration at start (the token of CrossFirebasePushNotification),
// and the extras of the intent that started the activity, handed on as an opened notification.
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationManager
    {
        public static string DefaultNotificationChannelId { get; set; } = "FirebasePushNotificationChannel";
        public static string DefaultNotificationChannelName { get; set; } = "General";
        public static NotificationImportance DefaultNotificationChannelImportance { get; set; } = NotificationImportance.Default;

        public static void Initialize(Context context, bool resetToken, bool createDefaultNotificationChannel = true, bool autoRegistration = true)
        {
            if (createDefaultNotificationChannel)
                ((NotificationManager)context.GetSystemService(Context.NotificationService))
                    .CreateNotificationChannel(new NotificationChannel(DefaultNotificationChannelId, DefaultNotificationChannelName, DefaultNotificationChannelImportance));
            if (autoRegistration) CrossFirebasePushNotification.Current.RegisterForPushNotifications();
        }

        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true)
        {
            var extras = intent?.Extras;
            if (extras == null || extras.IsEmpty) return;
            CrossFirebasePushNotification.Current.OpenNotification(extras.KeySet().ToDictionary(k => k, k => (object)extras.GetString(k)));
        }
    }
}
