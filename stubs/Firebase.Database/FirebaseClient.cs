// Stands in for FirebaseDatabase.net (FirebaseClient, Child, OnceAsync, PostAsync): there is no
// Firebase server here, so the database is held in this process, as JSON a path, and is gone when
// the process ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Database.Query;
using Newtonsoft.Json;

namespace Firebase.Database
{
    public class FirebaseObject<T>
    {
        public FirebaseObject(string key, T obj)
        {
            Key = key;
            Object = obj;
        }

        public string Key { get; }

        public T Object { get; }
    }

    public class FirebaseClient
    {
        // Path -> (key, JSON) in the order posted.
        internal static readonly Dictionary<string, List<KeyValuePair<string, string>>> Data = new Dictionary<string, List<KeyValuePair<string, string>>>();

        readonly string baseUrl;

        public FirebaseClient(string baseUrl) => this.baseUrl = baseUrl.TrimEnd('/');

        public ChildQuery Child(string resourceName) => new ChildQuery(baseUrl + "/" + resourceName.Trim('/'));
    }
}

namespace Firebase.Database.Query
{
    public class ChildQuery
    {
        internal readonly string Path;

        internal ChildQuery(string path) => Path = path;

        /// <summary>
        /// The timeout is ignored, and the call never fails. The library applies the timeout to its
        /// request to the server.
        /// </summary>
        public Task<IReadOnlyCollection<FirebaseObject<T>>> OnceAsync<T>(TimeSpan? timeout = null)
        {
            lock (FirebaseClient.Data)
            {
                FirebaseClient.Data.TryGetValue(Path, out var items);
                IReadOnlyCollection<FirebaseObject<T>> objects = (items ?? new List<KeyValuePair<string, string>>())
                    .Select(i => new FirebaseObject<T>(i.Key, JsonConvert.DeserializeObject<T>(i.Value))).ToList();
                return Task.FromResult(objects);
            }
        }
    }

    public static class QueryExtensions
    {
        /// <summary>
        /// generateKeyOffline is ignored, and the key is always made locally. In the library, false
        /// lets the server create the key.
        /// </summary>
        public static Task<FirebaseObject<T>> PostAsync<T>(this ChildQuery query, T obj, bool generateKeyOffline = true)
        {
            var key = DateTime.UtcNow.Ticks.ToString("x16") + Guid.NewGuid().ToString("N").Substring(0, 4);
            lock (FirebaseClient.Data)
            {
                if (!FirebaseClient.Data.TryGetValue(query.Path, out var items)) FirebaseClient.Data[query.Path] = items = new List<KeyValuePair<string, string>>();
                items.Add(new KeyValuePair<string, string>(key, JsonConvert.SerializeObject(obj)));
            }
            return Task.FromResult(new FirebaseObject<T>(key, obj));
        }
    }
}
