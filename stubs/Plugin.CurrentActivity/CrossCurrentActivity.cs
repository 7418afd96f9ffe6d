// Stands in for Plugin.CurrentActivity: the activity on screen, as the app (or a plugin) sets it
// through Init; null until then, as with the plugin.
using Android.App;
using Android.OS;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            public Activity Activity { get; set; }
            public void Init(Activity activity, Bundle bundle) => Activity = activity;
        }
    }
}
