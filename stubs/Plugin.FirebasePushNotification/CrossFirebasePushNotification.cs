// Stands in for Plugin.FirebasePushNotification's shared API (CrossFirebasePushNotification.Current):
// there is no Firebase here, so registering gives the device a token of its own (made once and kept
// with the app's data in COMMUNITY_DATA, as Firebase keeps it) and the topics it subscribes to are
// kept, for the backend stand-in, the screen or a test to read.
using System;
using System.Collections.Generic;
using System.IO;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token) => Token = token;

        public string Token { get; }
    }

    public delegate void FirebasePushNotificationTokenEventHandler(object source, FirebasePushNotificationTokenEventArgs e);

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data) => Data = data;

        public IDictionary<string, object> Data { get; }
    }

    public delegate void FirebasePushNotificationResponseEventHandler(object source, FirebasePushNotificationResponseEventArgs e);

    public interface IFirebasePushNotification
    {
        string Token { get; }

        string[] SubscribedTopics { get; }

        event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

        // Raised when the user opens a notification; the launcher opens one with OpenNotification.
        event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

        void OpenNotification(IDictionary<string, object> data);

        void RegisterForPushNotifications();

        void Subscribe(string topic);
    }

    public static class CrossFirebasePushNotification
    {
        public static IFirebasePushNotification Current { get; } = new PushNotifications();

        class PushNotifications : IFirebasePushNotification
        {
            readonly List<string> topics = new List<string>();

            public string Token { get; private set; }

            public string[] SubscribedTopics { get { lock (topics) return topics.ToArray(); } }

            public event FirebasePushNotificationTokenEventHandler OnTokenRefresh;

            public event FirebasePushNotificationResponseEventHandler OnNotificationOpened;

            public void OpenNotification(IDictionary<string, object> data) =>
                OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(data));

            public void RegisterForPushNotifications()
            {
                var file = Path.Combine(Environment.GetEnvironmentVariable("COMMUNITY_DATA") ?? Path.GetTempPath(), "firebase-token");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                Token = File.ReadAllText(file);
                OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(Token));
            }

            public void Subscribe(string topic)
            {
                lock (topics) if (!topics.Contains(topic)) topics.Add(topic);
            }
        }
    }
}
