// Stands in for the community's web API: one handler per path the app calls (paths matched
// case-insensitively), parameters from the query, the form or a JSON body, replies in the shape
// each caller parses: a JSON array of rows, a bare string, a file it uploaded, or an empty body for "none".
using System.Net;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Microsoft.Data.Sqlite;

namespace Community.Server
{
    using Row = Dictionary<string, object>;

    /// <summary>An HTML page for the app's web view.</summary>
    sealed record Html(string Text);

    /// <summary>One request: its parameters (query, form, JSON body) and the database.</summary>
    sealed class Call : IDisposable
    {
        public readonly Dictionary<string, object> Args = new(StringComparer.OrdinalIgnoreCase);
        public readonly HttpContext Http;
        public readonly SqliteConnection Db;

        public Call(HttpContext http, string connectionString)
        {
            Http = http;
            Db = new SqliteConnection(connectionString);
            Db.Open();
            Db.CreateFunction("distance", (double lat1, double lon1, double lat2, double lon2) => Distance(lat1, lon1, lat2, lon2));
        }

        /// <summary>Metres between two points (haversine).</summary>
        static double Distance(double lat1, double lon1, double lat2, double lon2)
        {
            double r = Math.PI / 180, a = Math.Pow(Math.Sin((lat2 - lat1) * r / 2), 2)
                + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin((lon2 - lon1) * r / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }

        public string this[string name] => Args.TryGetValue(name, out var v) ? v?.ToString() : null;

        public async Task ReadArgs()
        {
            var req = Http.Request;
            foreach (var q in req.Query) Args[q.Key] = q.Value.ToString();
            if (req.HasFormContentType)
                foreach (var f in await req.ReadFormAsync()) Args[f.Key] = f.Value.ToString();
            else if (req.ContentType?.Contains("json") == true)
            {
                using var doc = await JsonDocument.ParseAsync(req.Body);
                if (doc.RootElement.ValueKind == JsonValueKind.Object)
                    foreach (var p in doc.RootElement.EnumerateObject())
                        Args[p.Name] = p.Value.ValueKind switch
                        {
                            JsonValueKind.Null => null,
                            JsonValueKind.String => p.Value.GetString(),
                            JsonValueKind.True => "True",
                            JsonValueKind.False => "False",
                            _ => p.Value.GetRawText()
                        };
                else Args["body"] = doc.RootElement.GetRawText();
            }
        }

        /// <summary>Runs SQL whose @names are bound from extra, then from the request.</summary>
        public List<Row> Rows(string sql, params (string name, object value)[] extra)
        {
            using var cmd = Command(sql, extra);
            using var r = cmd.ExecuteReader();
            return Read(r);
        }

        /// <summary>Runs a statement the app sent, as it is.</summary>
        public List<Row> Raw(string sql)
        {
            using var cmd = Db.CreateCommand();
            cmd.CommandText = sql;
            using var r = cmd.ExecuteReader();
            return Read(r);
        }

        public int Exec(string sql, params (string name, object value)[] extra)
        {
            using var cmd = Command(sql, extra);
            return cmd.ExecuteNonQuery();
        }

        /// <summary>First column of the first row as text, "" when there is none.</summary>
        public string Text(string sql, params (string name, object value)[] extra)
        {
            using var cmd = Command(sql, extra);
            return cmd.ExecuteScalar()?.ToString() ?? "";
        }

        SqliteCommand Command(string sql, (string name, object value)[] extra)
        {
            var cmd = Db.CreateCommand();
            cmd.CommandText = sql;
            foreach (var name in Regex.Matches(sql, @"@(\w+)").Select(m => m.Groups[1].Value).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                object v = extra.FirstOrDefault(e => string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase)).value
                    ?? (Args.TryGetValue(name, out var a) ? a : null);
                if (v is string s && (s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("false", StringComparison.OrdinalIgnoreCase)))
                    v = s.Length == 4 ? 1 : 0;
                // A number sent as text binds as a number, so that it compares with computed values.
                else if (v is string n && Regex.IsMatch(n, @"^-?(0|[1-9][0-9]{0,14})(\.[0-9]+)?$"))
                    v = n.Contains('.') ? double.Parse(n, System.Globalization.CultureInfo.InvariantCulture) : (object)long.Parse(n);
                cmd.Parameters.AddWithValue("@" + name, v ?? DBNull.Value);
            }
            return cmd;
        }

        static List<Row> Read(SqliteDataReader r)
        {
            var rows = new List<Row>();
            while (r.Read())
            {
                var row = new Row();
                for (int i = 0; i < r.FieldCount; i++) row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                rows.Add(row);
            }
            return rows;
        }

        public void Dispose() => Db.Dispose();
    }

    sealed partial class Api
    {
        readonly string connectionString;
        static readonly JsonSerializerOptions Json = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public Api(string connectionString) => this.connectionString = connectionString;

        public async Task Handle(HttpContext http)
        {
            var path = http.Request.Path.Value.Trim('/').ToLowerInvariant();
            object reply;
            try
            {
                using var c = new Call(http, connectionString);
                await c.ReadArgs();
                c.Args["baseurl"] = $"{http.Request.Scheme}://{http.Request.Host}/";
                reply = Route(c, http.Request.Method.ToLowerInvariant(), path);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(path + ": " + ex.Message);
                http.Response.StatusCode = 500;
                reply = ex.Message;
            }
            if (reply == null) { http.Response.StatusCode = 404; return; }
            if (reply is byte[] file) { http.Response.ContentType = "application/octet-stream"; await http.Response.Body.WriteAsync(file); return; }
            if (reply is Html page) { http.Response.ContentType = "text/html; charset=utf-8"; reply = page.Text; }
            else if (reply is string) http.Response.ContentType = "text/plain; charset=utf-8";
            else { http.Response.ContentType = "application/json; charset=utf-8"; reply = JsonSerializer.Serialize(WithoutNulls(reply), Json); }
            await http.Response.WriteAsync((string)reply);
        }

        /// <summary>Rows without their null columns: the app's models then keep their defaults, where a JSON
        /// null fails to read into a DateTime or a number.</summary>
        static object WithoutNulls(object reply) => reply switch
        {
            Row row => row.Where(kv => kv.Value != null).ToDictionary(kv => kv.Key, kv => WithoutNulls(kv.Value)),
            IEnumerable<Row> rows => rows.Select(WithoutNulls).ToList(),
            _ => reply
        };

        static object Route(Call c, string method, string path)
        {
            if (Handlers.TryGetValue(method + " " + path, out var h) || Handlers.TryGetValue(path, out h)) return h(c);
            var m = Regex.Match(path, @"^community/(\d+)$");
            if (m.Success) { c.Args["id"] = m.Groups[1].Value; return Handlers["community/{id}"](c); }
            m = Regex.Match(path, @"^idcard/(\d+)$");
            if (m.Success) { c.Args["id"] = m.Groups[1].Value; return IdCard(c); }
            if (path == "help" || path.StartsWith("help/") || path.StartsWith("home/")) return Page(c, path);
            m = Regex.Match(path, @"^(storydata|productdata)/(.+)$");
            if (m.Success)
                return c.Rows("select data from media where folder = @folder and medianame = @name",
                    ("folder", m.Groups[1].Value), ("name", m.Groups[2].Value)).Select(r => r["data"]).FirstOrDefault();
            return null;
        }

        /// <summary>A help or about page from the webpage table.</summary>
        static object Page(Call c, string path)
        {
            var rows = c.Rows("select title, body from webpage where path = @path", ("path", path));
            if (rows.Count == 0) return null;
            string title = WebUtility.HtmlEncode((string)rows[0]["title"]), body = WebUtility.HtmlEncode((string)rows[0]["body"]);
            return new Html($"<html><head><title>{title}</title></head><body><h1>{title}</h1><p>{body}</p></body></html>");
        }

        static string NewCode(int digits) => RandomNumberGenerator.GetInt32((int)Math.Pow(10, digits - 1), (int)Math.Pow(10, digits)).ToString();

        /// <summary>Rows, or an empty body where the caller reads "" as "none".</summary>
        static object RowsOrEmpty(List<Row> rows) => rows.Count == 0 ? "" : rows;

        /// <summary>The raw-SQL gateways: plain statements run as sent; a stored-procedure call
        /// runs this stand-in's SQL for that procedure.</summary>
        static object Sql(Call c, bool jsonResult)
        {
            var qs = c.Http.Request.QueryString.Value ?? "";
            int k = qs.IndexOf("query=", StringComparison.OrdinalIgnoreCase);
            var stmt = Uri.UnescapeDataString(qs.Substring(k + 6)).Trim();
            var forJson = Regex.Match(stmt, @"^select\s+cast\s*\(\s*\((.*)\s+for\s+json\s+path\s*\)\s*as\s+nvarchar\s*\(\s*max\s*\)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // SQL Server would answer this wrapped statement with one row holding a single text
            // cell that contains the JSON array. Here the wrapper is stripped, and the inner
            // query's rows come back as rows, which Handle then serialises into the JSON array
            // itself.
            if (forJson.Success) stmt = forJson.Groups[1].Value;
            List<Row> rows;
            if (Regex.IsMatch(stmt, @"^(select|update|delete)\s", RegexOptions.IgnoreCase)) rows = c.Raw(stmt);
            else
            {
                var call = Regex.Match(stmt, @"^(?:exec\s+)?(\w+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                var (names, sql) = Procedures[call.Groups[1].Value];
                var args = Regex.Matches(call.Groups[2].Value, @"'((?:[^']|'')*)'|([^,\s]+)")
                    .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Replace("''", "'") : m.Groups[2].Value).ToList();
                rows = c.Rows(sql, names.Select((n, i) => (n, (object)(i < args.Count ? args[i] : null))).ToArray());
            }
            return jsonResult ? RowsOrEmpty(rows) : rows;
        }
    }
}
