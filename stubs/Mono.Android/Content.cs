// Stands in for Android.Content, Android.Content.PM and Android.Content.Res (Mono.Android): Context,
// Intent, the package manager (read from the app's AndroidManifest.xml) and the resources (read from
// its Resources/values/strings.xml, found by the ids of its Resource class).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context
    {
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string TelephonySubscriptionService = "telephony_subscription_service";

        /// <summary>
        /// Grants live in this static set for the life of the process and are shared by every
        /// context, whereas Android stores them per package so that they outlast a restart.
        /// </summary>
        static readonly HashSet<string> granted = new HashSet<string>();

        public PackageManager PackageManager { get; } = new PackageManager();
        public string PackageName => PackageManager.Manifest.Attribute("package")?.Value;
        public Resources Resources { get; } = new Resources();

        public object GetSystemService(string name)
        {
            switch (name)
            {
                case NotificationService: return new Android.App.NotificationManager();
                case TelephonySubscriptionService: return new Android.Telephony.SubscriptionManager();
                case LocationService: return new Android.Locations.LocationManager();
                default: return null;
            }
        }

        /// <summary>Activities outside the app (settings pages) are what the phone opens: they are listed in Phone.Opened.</summary>
        public virtual void StartActivity(Intent intent) => Android.Phone.Opened.Add(intent);

        public Permission CheckSelfPermission(string permission)
        {
            lock (granted) return granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>The user answers the system's permission dialog with Allow.</summary>
        internal static Permission[] Grant(string[] permissions)
        {
            lock (granted) foreach (var p in permissions) granted.Add(p);
            return permissions.Select(p => Permission.Granted).ToArray();
        }
    }

    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000 }

    public class Intent
    {
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(Context packageContext, Type type) { Component = type; }

        public string Action { get; set; }
        public string DataString { get; set; }
        public Type Component { get; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; private set; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value)
        {
            (Extras = Extras ?? new Bundle()).PutString(name, value);
            return this;
        }

        /// <summary>
        /// Gives the data string, else the action, else the component's type name, unlike Android's
        /// Intent.toString, which lists the intent's fields inside braces.
        /// </summary>
        public override string ToString() => DataString ?? Action ?? Component?.FullName;
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenSize = 0x400 }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum PackageInfoFlags { MetaData = 0x80 }

    public class PackageInfo
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
    }

    public class PackageManager
    {
        internal XElement Manifest => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;

        public sealed class PackageInfoFlags
        {
            public long Value { get; private set; }
            public static PackageInfoFlags Of(long value) => new PackageInfoFlags { Value = value };
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, (PM.PackageInfoFlags)flags.Value);

        public PackageInfo GetPackageInfo(string packageName, PM.PackageInfoFlags flags)
        {
            var manifest = Manifest;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            // Only the app's own package, as its manifest names it, can be found here, whereas
            // Android also finds every other installed package.
            if (manifest.Attribute("package")?.Value != packageName) throw new NameNotFoundException(packageName);
            // The flags are ignored, so no metadata or other flag-dependent field is filled in as
            // Android would.
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = manifest.Attribute(android + "versionName")?.Value,
                LongVersionCode = long.Parse(manifest.Attribute(android + "versionCode")?.Value ?? "0"),
            };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>The ids of the app's Resource class of that kind (String, Id, Layout...).</summary>
        static IEnumerable<FieldInfo> Ids(string type) => AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException) { return new Type[0]; } })
            .Where(t => string.Equals(t.Name, type, StringComparison.OrdinalIgnoreCase) && t.DeclaringType?.Name == "Resource")
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .Where(f => f.IsLiteral && f.FieldType == typeof(int));

        public string GetResourceEntryName(int id) => Ids("Layout").Concat(Ids("Id")).Concat(Ids("String"))
            .FirstOrDefault(f => (int)f.GetRawConstantValue() == id)?.Name ?? throw new NotFoundException("Resource ID #0x" + id.ToString("x"));

        /// <summary>
        /// defPackage is ignored here, whereas Android uses it to choose the package; an unknown
        /// name gives 0, as on Android.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage) =>
            (int?)Ids(defType).FirstOrDefault(f => f.Name == name)?.GetRawConstantValue() ?? 0;

        /// <summary>The string whose name the app's Resource.String class gives this id, from Resources/values/strings.xml.</summary>
        public string GetString(int id)
        {
            var name = Ids("String").FirstOrDefault(f => (int)f.GetRawConstantValue() == id)?.Name
                ?? throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
            // Only the default values folder is read, so the locale never picks a translated
            // values folder as Android would. Backslash escapes in the text also come back as
            // written rather than unescaped as Android's resource compiler does.
            var strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml")).Root;
            return strings.Elements("string").FirstOrDefault(e => (string)e.Attribute("name") == name)?.Value
                ?? throw new NotFoundException("String resource " + name);
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Util
{
    /// <summary>A phone of 1080 x 2400 pixels at density 2.75 (about 393 x 873 dp).</summary>
    public class DisplayMetrics
    {
        /// <summary>
        /// These are fixed numbers here rather than the real screen's metrics.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 2400;
        public float Density { get; set; } = 2.75f;
    }
}
