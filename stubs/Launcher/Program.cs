// The launcher: the phone on which the app runs here. Settings: COMMUNITY_SERVER (the backend's URL;
// unset: the backend stand-in is started in-process on a free loopback port), COMMUNITY_DATA (the
// phone's storage and the backend's database), COMMUNITY_SIM (SIM numbers, comma-separated),
// COMMUNITY_POSITION ("lat,lon": the GPS fix), COMMUNITY_PLACE (the names the geocoder gives for
// that position: "sublocality,locality,adminarea,postalcode,countrycode").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Content;
using Community.Server;

namespace Launcher
{
    public static class Program
    {
        /// <summary>Points the app at the backend, then starts it through its MainActivity as Android does.</summary>
        public static Phone StartApp(string serverUrl, Intent intent = null)
        {
            Community.InitData.URL = serverUrl;
            Community.InitData.HelpURL = serverUrl + "help/";
            Community.InitData.EULAURL = serverUrl + "home/appeula";
            Community.InitData.ICardURL = serverUrl + "idcard/";
            Community.InitData.TranslateURL = serverUrl;
            return new Phone(() => new EvraLia.Droid.MainActivity(), intent);
        }

        static string Setting(string name) => string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? null : Environment.GetEnvironmentVariable(name);

        /// <summary>Sets the phone up from the settings; returns the data folder (COMMUNITY_DATA, else a folder under the temp folder).</summary>
        public static string Configure()
        {
            var data = Setting("COMMUNITY_DATA") ?? Path.Combine(Path.GetTempPath(), "community-phone");
            Environment.SetEnvironmentVariable("COMMUNITY_DATA", data);
            Directory.CreateDirectory(data);
            Android.Phone.StorageDir = data;
            // The app's own files folder (on Android, what Environment's MyDocuments gives the app).
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Directory.CreateDirectory(Path.Combine(data, "files")).FullName);
            Android.Phone.Sims = (Setting("COMMUNITY_SIM") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
            Android.Phone.Position = Setting("COMMUNITY_POSITION")?.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
            Xamarin.Essentials.StandIn.Gps.Reset();
            if (Android.Phone.Position != null)
                Xamarin.Essentials.StandIn.Gps.MoveTo(new Xamarin.Essentials.Location(Android.Phone.Position[0], Android.Phone.Position[1]), Setting("COMMUNITY_PLACE"));
            return data;
        }

        public static int Main()
        {
            // The app ends itself with Environment.Exit (e.g. after opening the store page).
            bool ended = false;
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (!ended) Console.WriteLine("(the app has closed)"); };
            var data = Configure();
            BackendServer server = null;
            var url = Setting("COMMUNITY_SERVER");
            if (url == null) url = (server = BackendServer.Start(data)).Url;
            if (!url.EndsWith("/")) url += "/";
            Console.WriteLine("Server: " + url + "   Data: " + data);
            try
            {
                var phone = StartApp(url);
                Console.WriteLine(phone.Settle());
                for (string line; !phone.Closed && (line = Console.ReadLine()) != null;)
                {
                    if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                    var answer = phone.Do(line);
                    if (answer != null) Console.WriteLine(answer);
                    Console.WriteLine(phone.Settle());
                }
                phone.Quit();
                return 0;
            }
            catch (Exception e)
            {
                // The app stopped by an exception (or the phone could not go on): as a crash.
                Console.WriteLine(e);
                return 1;
            }
            finally
            {
                ended = true;
                server?.Dispose();
            }
        }
    }
}
