/*
 * Downloads image bytes over HTTPS with one shared HttpClient and stores bytes as base64 text in
 * app preferences.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Community.Services
{
    static class ImageService
    {
        static readonly HttpClient _client = new HttpClient();
        public static Task<byte[]> DownloadImage(string imageUrl)
        {
            if(!imageUrl.Trim().ToUpper().StartsWith("HTTPS"))
            {
                throw new Exception("iOS and Android Require Https");
            }

            return _client.GetByteArrayAsync(imageUrl);
        }

        public static void SaveToDisk(string imageFileName, byte[] imageAsBase64String)
        {
            // Stored in Preferences under the given name as a key, not written as a file.
            Preferences.Set(imageFileName, Convert.ToBase64String(imageAsBase64String));
        }

    }
}
