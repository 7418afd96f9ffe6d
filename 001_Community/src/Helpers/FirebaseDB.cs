/*
 * Reads and writes app-id/URL records in a Firebase database table through one client created with
 * each instance. GetAllURL fetches every record in a table once. GetURL uses it to find one record
 * by app id, and AddURL posts a new record.
 */
using Community.Models;
using Firebase.Database;
using Firebase.Database.Query;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Community.Helpers
{
    public class FirebaseDB
    {
        FirebaseClient firebase = new FirebaseClient("https://appdata.example/");
        public async Task<List<ClassApiURL>> GetAllURL(string tablename)
        {
            return (await firebase
            .Child(tablename)
            .OnceAsync<ClassApiURL>()).Select(item => new ClassApiURL
            {
                appsid = item.Object.appsid,
                url = item.Object.url,
            }).ToList();
        }
        public async Task<string> AddURL(string tablename, string appsId, string URL)
        {
            try
            {
                await firebase
                .Child(tablename)
                .PostAsync(new ClassApiURL() { appsid = appsId, url = URL });
                // An empty string means success; on failure the exception message is returned
                // instead of thrown.
                return "";
            }
            catch(Exception s)
            {
                return s.Message;
            }
        }

        public async Task<ClassApiURL> GetURL(string tablename, string appsId)
        {
            var allPersons = await GetAllURL(tablename);
            await firebase
              .Child(tablename)
              .OnceAsync<ClassApiURL>();
            // Gives the first record whose appsid matches exactly, or null when none does.
            return allPersons.Where(a => a.appsid == appsId).FirstOrDefault();
        }
    }
}
