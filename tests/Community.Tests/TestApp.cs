using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Community.Server;
using Launcher;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Community.Tests
{
    // One app on one phone against the backend stand-in with a fresh database, started through
    // MainActivity as the launcher does. loginId > 0: the phone has logged in before (its saved
    // Properties hold "LoginID"), so the app starts at the dashboard of that person;
    // properties: what else the phone saved before (e.g. a pending "SignupID").
    sealed class TestApp : IDisposable
    {
        public readonly string Data = Path.Combine(Path.GetTempPath(), "community-test-" + Guid.NewGuid().ToString("N"));
        public readonly BackendServer Server;
        public Phone Phone { get; private set; }

        // sql: run on the fresh database before the phone starts (the state the phone finds).
        public TestApp(int loginId = 0, Dictionary<string, object> properties = null, string sql = null)
        {
            Environment.SetEnvironmentVariable("COMMUNITY_DATA", Data);
            Program.Configure();
            NewProcess(typeof(InitData));
            Server = BackendServer.Start(Data);
            if (sql != null) Sql(sql);
            if (loginId > 0) (properties ??= new Dictionary<string, object>())["LoginID"] = loginId;
            if (properties != null)
                using (var stream = File.Create(Path.Combine(Data, "PropertyStore.forms")))
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, properties);
            Phone = Program.StartApp(Server.Url);
        }

        // A phone starts the app in a new process: InitData's statics start again from the values
        // they had before the first app ran (a new object where that value was an object).
        static Dictionary<FieldInfo, object> initial;

        static void NewProcess(Type type)
        {
            var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            initial ??= fields.Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
            foreach (var (field, value) in initial)
                field.SetValue(null, value is string || value is ValueType || value == null ? value
                    : value is Array array ? array.Clone() : Activator.CreateInstance(value.GetType()));
        }

        // The user closes the app and opens it again (a new process, the same phone and backend).
        public void Restart()
        {
            Phone.Quit();
            NewProcess(typeof(InitData));
            Phone = Program.StartApp(Server.Url);
        }

        // A phone that logged in before, at its dashboard once all its tiles have loaded.
        public static TestApp Dashboard(int loginId = 1, string sql = null)
        {
            var app = new TestApp(loginId, sql: sql);
            app.Page<Community.Views.DashBoard>();
            Assert.True(app.Phone.WaitFor(() => app.Phone.Screen().Contains("  21. ")), app.Phone.Screen());
            app.Phone.Settle();
            return app;
        }

        // A picture file on the phone's owner's computer (a 2x2 PNG), for the launcher's photo command.
        public string Picture()
        {
            var path = Path.Combine(Data, "picture.png");
            File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEElEQVR4nGP438MARAwQCgAvPgYtmKN0KQAAAABJRU5ErkJggg=="));
            return path;
        }

        // The place the geocoder names around the example community's hall (COMMUNITY_PLACE).
        public const string Navrangpura = "Navrangpura,Ahmedabad,Gujarat,380009,IN";

        // The next phone started stands at position ("lat,lon"), the geocoder naming the place there, until this is disposed.
        public static IDisposable Standing(string position, string place = null)
        {
            Environment.SetEnvironmentVariable("COMMUNITY_POSITION", position);
            Environment.SetEnvironmentVariable("COMMUNITY_PLACE", place);
            return new Unset();
        }

        sealed class Unset : IDisposable
        {
            public void Dispose()
            {
                Environment.SetEnvironmentVariable("COMMUNITY_POSITION", null);
                Environment.SetEnvironmentVariable("COMMUNITY_PLACE", null);
            }
        }

        // Waits for a page of type T to be the current page and returns it.
        public T Page<T>(int seconds = 30) where T : Xamarin.Forms.Page
        {
            Assert.True(Phone.WaitFor(() => Phone.CurrentPage is T, seconds), "expected " + typeof(T).Name + ", the screen shows:\n" + Phone.Screen());
            return (T)Phone.CurrentPage;
        }

        // Types a command as on the launcher, and returns the settled screen.
        public string Do(string command)
        {
            var answer = Phone.Do(command);
            return (answer == null ? "" : answer + "\n") + Phone.Settle();
        }

        // The first column of the first row of a query on the backend's database.
        public string Sql(string query, params (string, object)[] args)
        {
            using var connection = new SqliteConnection("Data Source=" + Server.DatabasePath);
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = query;
            foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value);
            return command.ExecuteScalar()?.ToString();
        }

        public void Dispose()
        {
            Phone.Quit();
            Server.Dispose();
        }
    }
}
