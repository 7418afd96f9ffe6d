// Stands in for Android.Views, Android.Graphics.Drawables (Mono.Android) and the AndroidX AppCompat
// and Core bindings: views, menus, the AppCompat activity and toolbar, and NotificationCompat.
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable { }
}

namespace Android.Views
{
    public class View
    {
        public int Id { get; set; }
    }

    public interface IMenuItem
    {
        Drawable Icon { get; }
        IMenuItem SetIcon(Drawable icon);
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity { }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : View
    {
        public IMenu Menu { get; set; }
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public class Builder
        {
            readonly Notification notification = new Notification();
            public Builder(Context context, string channelId) { notification.ChannelId = channelId; }
            /// <summary>
            /// This setter and those for auto-cancel, priority, vibration, defaults and visibility
            /// keep nothing here; AndroidX stores them.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetContentTitle(string title) { notification.Title = title; return this; }
            public Builder SetContentText(string text) { notification.Text = text; return this; }
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetChannelId(string channelId) { notification.ChannelId = channelId; return this; }
            public Builder SetPriority(int priority) => this;
            public Builder SetVibrate(long[] pattern) => this;
            public Builder SetDefaults(int defaults) => this;
            public Builder SetVisibility(int visibility) => this;
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            /// <summary>
            /// Returns the same object on each call, unlike AndroidX, which builds a new
            /// Notification each time.
            /// </summary>
            public Notification Build() => notification;
        }
    }
}
