// Stands in for the community's web API (the server behind InitData.URL): an ASP.NET Core host on
// 127.0.0.1 over an SQLite database made from schema.sql and seed.sql. Api.cs has the handlers.
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Community.Server
{
    public sealed class BackendServer : IDisposable
    {
        readonly WebApplication app;

        /// <summary>Base URL ending in '/', as InitData.URL.</summary>
        public string Url { get; }
        public string DatabasePath { get; }

        BackendServer(WebApplication app, string url, string databasePath)
        {
            this.app = app;
            Url = url;
            DatabasePath = databasePath;
        }

        /// <summary>Starts the server on 127.0.0.1 (port 0: a free one). A data folder without a
        /// database gets a fresh one from schema.sql and seed.sql.</summary>
        public static BackendServer Start(string dataFolder, int port = 0)
        {
            Directory.CreateDirectory(dataFolder);
            var db = Path.Combine(dataFolder, "community.db");
            if (!File.Exists(db))
            {
                using var con = new SqliteConnection("Data Source=" + db);
                con.Open();
                using var cmd = con.CreateCommand();
                cmd.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"))
                    + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.sql"));
                cmd.ExecuteNonQuery();
            }
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            var api = new Api("Data Source=" + db);
            app.Run(api.Handle);
            app.Start();
            return new BackendServer(app, app.Urls.First().TrimEnd('/') + "/", db);
        }

        public void Stop() => Dispose();

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)app).Dispose();
            SqliteConnection.ClearAllPools();
        }

        /// <summary>Alone: port from --port or COMMUNITY_SERVER_PORT (else a free one), data folder
        /// from COMMUNITY_DATA (else a new temporary folder).</summary>
        public static void Main(string[] args)
        {
            int i = Array.IndexOf(args, "--port");
            int.TryParse(i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("COMMUNITY_SERVER_PORT"), out int port);
            var data = Environment.GetEnvironmentVariable("COMMUNITY_DATA");
            if (string.IsNullOrEmpty(data))
                data = Path.Combine(Path.GetTempPath(), "community-server-" + Guid.NewGuid().ToString("N"));
            using var server = Start(data, port);
            Console.WriteLine("Community server: " + server.Url);
            Console.WriteLine("Database (outbox table: OTP, SMS, push, e-mail not sent): " + server.DatabasePath);
            server.app.WaitForShutdown();
        }
    }
}
