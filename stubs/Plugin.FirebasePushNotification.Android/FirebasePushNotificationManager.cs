// Stands in for Plugin.FirebasePushNotification's FirebasePushNotificationManager on Android: the
// default notification channel, and the set-up calls the main activity makes.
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
        }

        public static void ProcessIntent(Activity activity, Intent intent, bool enableDelayedResponse = true) { }
    }
}
