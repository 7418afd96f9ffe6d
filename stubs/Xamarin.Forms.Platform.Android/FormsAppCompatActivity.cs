// Stands in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a
// Forms application. It makes the app current, sends its Start/Sleep/Resume with the activity's
// lifecycle as on Android, hands the back button to the pages, and inflates the toolbar layout.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        public static int TabLayoutResource { get; set; }
        public static int ToolbarResource { get; set; }

        Xamarin.Forms.Application application;
        bool started, stopped;

        public Platform Platform { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (!Forms.IsInitialized) throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
            Platform = new Platform(application);
            if (ToolbarResource != 0) SetContentView(InflateToolbar());
        }

        /// <summary>The toolbar layout (Resources/layout) as Forms inflates it: a toolbar with the layout's id whose menu holds the toolbar items on screen.</summary>
        AndroidX.AppCompat.Widget.Toolbar InflateToolbar()
        {
            var layout = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", Resources.GetResourceEntryName(ToolbarResource) + ".xml")).Root;
            var id = ((string)layout.Attribute(XNamespace.Get("http://schemas.android.com/apk/res/android") + "id"))?.Split('/').Last();
            return new AndroidX.AppCompat.Widget.Toolbar { Id = Resources.GetIdentifier(id, "id", PackageName), Menu = Platform };
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (!started) { started = true; application?.SendStart(); }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            if (stopped) { stopped = false; application?.SendResume(); }
        }

        protected override void OnStop()
        {
            base.OnStop();
            stopped = true;
            application?.SendSleep();
        }

        public override void OnBackPressed()
        {
            if (Platform?.SendBackButtonPressed() ?? false) return;
            base.OnBackPressed();
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((byte)(self.R * 255), (byte)(self.G * 255), (byte)(self.B * 255), (byte)(self.A * 255));
    }
}
