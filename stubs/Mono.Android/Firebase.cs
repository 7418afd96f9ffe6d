// Stands in for Firebase.Messaging (Xamarin.Firebase.Messaging): the messaging service base class
// and the message. A push reaches the app through Phone.ReceivePush, which does what Google Play
// services does: it hands the message to the app's service declared for MESSAGING_EVENT.
using System.Collections.Generic;
using Android.App;

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        readonly Notification notification;

        public RemoteMessage(string title, string body, IDictionary<string, string> data)
        {
            notification = title == null && body == null ? null : new Notification { Title = title, Body = body };
            Data = data ?? new Dictionary<string, string>();
        }

        public IDictionary<string, string> Data { get; }
        public Notification GetNotification() => notification;

        public class Notification
        {
            public string Title { get; set; }
            public string Body { get; set; }
        }
    }

    public class FirebaseMessagingService : Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
    }
}
