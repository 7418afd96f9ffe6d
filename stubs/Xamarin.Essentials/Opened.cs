// Stands in for what Xamarin.Essentials hands to other apps of the phone (Launcher, Share, Sms,
// Map, AppInfo.ShowSettingsUI): nothing opens here, each request is kept in Opened for the screen
// or a test to read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials.StandIn
{
    public static class Opened
    {
        static readonly List<string> all = new List<string>();

        // What the phone was asked to open or show, oldest first: a URI (https:, tel:, smsto:, geo:,
        // share:, settings:, toast:...).
        public static IReadOnlyList<string> All { get { lock (all) return all.ToArray(); } }

        public static event Action<string> Added;

        public static Task Add(string what)
        {
            lock (all) all.Add(what);
            Added?.Invoke(what);
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.Essentials
{
    using Xamarin.Essentials.StandIn;

    public static class Launcher
    {
        public static Task OpenAsync(Uri uri) => Opened.Add(uri.AbsoluteUri);

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Text { get; set; }
    }

    public class ShareFileRequest : ShareRequestBase
    {
        public ShareFile File { get; set; }
    }

    /// <summary>
    /// The request's Title is dropped here, whereas Essentials shows it as the title of the share
    /// sheet.
    /// </summary>
    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => Opened.Add("share:" + request.Text);

        public static Task RequestAsync(ShareFileRequest request) => Opened.Add("share:" + new Uri(request.File.FullPath).AbsoluteUri);
    }

    public class SmsMessage
    {
        public SmsMessage(string body, string recipient) : this(body, new[] { recipient }) { }

        public SmsMessage(string body, IEnumerable<string> recipients)
        {
            Body = body;
            Recipients = recipients.ToList();
        }

        public string Body { get; set; }

        public List<string> Recipients { get; set; }
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message) =>
            Opened.Add("smsto:" + string.Join(";", message.Recipients) + "?body=" + Uri.EscapeDataString(message.Body ?? ""));
    }

    public enum NavigationMode { None, Default, Bicycling, Driving, Transit, Walking }

    public class MapLaunchOptions
    {
        public string Name { get; set; }

        public NavigationMode NavigationMode { get; set; }
    }

    /// <summary>
    /// NavigationMode is not recorded in the kept URI, whereas Essentials opens directions in the
    /// map app when a mode other than None is set.
    /// </summary>
    public static class Map
    {
        public static Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) =>
            Opened.Add(string.Format(CultureInfo.InvariantCulture, "geo:{0},{1}?q={2}", latitude, longitude, Uri.EscapeDataString(options.Name ?? "")));
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }
}
