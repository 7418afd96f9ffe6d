// Stands in for Android.App (Mono.Android): Application, Activity and its lifecycle (Instrumentation,
// as the system calls it), the manifest attributes, pending intents and notifications.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Application : Context
    {
        static Application context;
        public static Context Context => context ?? (context = new Application());
    }

    public class Activity : Context
    {
        public Application Application => (Application)Application.Context;
        public Intent Intent { get; set; } = new Intent(Intent.ActionMain);
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }

        public virtual void OnBackPressed() => Finish();
        /// <summary>
        /// Finish only sets IsFinishing in this stub, whereas on Android it also makes the system
        /// take the activity through onPause, onStop and onDestroy.
        /// </summary>
        public void Finish() => IsFinishing = true;

        View content;

        public void SetContentView(View view) => content = view;

        /// <summary>The content view when it has this id (the stand-in's views have no children).</summary>
        public View FindViewById(int id) => content != null && content.Id == id ? content : null;

        /// <summary>The system's permission dialog, answered Allow; the result comes back through the main looper as on a phone.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            var results = Grant(permissions);
            new Handler(Looper.MainLooper).Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults) { }

        internal void PerformCreate(Bundle bundle) => OnCreate(bundle);
        internal void PerformStart() => OnStart();
        internal void PerformRestart() => OnRestart();
        internal void PerformResume() => OnResume();
        internal void PerformPause() => OnPause();
        internal void PerformStop() => OnStop();
        internal void PerformDestroy() => OnDestroy();
    }

    /// <summary>How the system drives an activity's lifecycle.</summary>
    public class Instrumentation
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.PerformCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.PerformStart();
        public void CallActivityOnRestart(Activity activity) => activity.PerformRestart();
        public void CallActivityOnResume(Activity activity) => activity.PerformResume();
        public void CallActivityOnPause(Activity activity) => activity.PerformPause();
        public void CallActivityOnStop(Activity activity) => activity.PerformStop();
        public void CallActivityOnDestroy(Activity activity) => activity.PerformDestroy();
    }

    public class Service : Context { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
    }

    [Flags]
    public enum PendingIntentFlags { Mutable = 0x2000000, OneShot = 0x40000000 }

    public class PendingIntent
    {
        public Intent Intent { get; private set; }
        /// <summary>
        /// The request code and flags are ignored and each call gives a new PendingIntent, unlike
        /// Android, where they take part in matching an existing pending intent and OneShot and
        /// Mutable change how it may be sent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent { Intent = intent };
    }

    public enum NotificationImportance { Default = 3, High = 4 }

    public enum NotificationPriority { Default = 0, High = 1 }

    [Flags]
    public enum NotificationDefaults { Sound = 1, Vibrate = 2 }

    public class Notification
    {
        public string ChannelId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public string Description { get; set; }
        public NotificationImportance Importance { get; set; }
        /// <summary>
        /// These four setters discard their arguments in this stub, whereas Android records them on
        /// the channel.
        /// </summary>
        public void EnableLights(bool lights) { }
        public void EnableVibration(bool vibration) { }
        public void SetShowBadge(bool showBadge) { }
        public void SetVibrationPattern(long[] pattern) { }
    }

    public class NotificationManager
    {
        /// <summary>
        /// Creating a channel records nothing here, unlike Android, which registers the channel
        /// with the system.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { }

        /// <summary>Puts the notification in the tray (Phone.Notifications), replacing one with the same id.</summary>
        public void Notify(int id, Notification notification)
        {
            lock (Android.Phone.Notifications) Android.Phone.Notifications[id] = notification;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class ResourceIdManager
    {
        /// <summary>The ids in the Resource classes are the final ones here: nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}
