/*
 * Fetches an advertisement for the signed-in user's community and shows it as a pushed page. The
 * constructor starts the request at once when InitData.LoginID is non-zero, and the three flags
 * choose which screen the advert is for. On success the first returned item is shown in
 * AdvertismentViewV2 and GetAdvt is called; any error is swallowed, so nothing further happens.
 */
using Community.Models;
using Community.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace Community.Services
{
    public class Advertise
    {
        /// <summary>
        /// Page whose navigation stack receives the advert page.
        /// </summary>
        Page AdvtOn;
        bool _isDashBoard = true;
        bool _isFamilyDetails = false;
        bool _isMatrimonial = false;

        /// <summary>
        /// Called with true once an advertisement has been shown
        /// </summary>
        public Action<bool> GetAdvt { get; set; }
        public Advertise(Page page, bool isDashBoard = true, bool isFamilyDetails = false, bool isMatrimonial = false)
        {
            AdvtOn = page;
            _isDashBoard = isDashBoard;
            _isFamilyDetails = isFamilyDetails;
            _isMatrimonial = isMatrimonial;
            // With LoginID 0 no request is made; LoadAdvt is not awaited, so the constructor can
            // return before the advert is shown.
            if (InitData.LoginID != 0) LoadAdvt();

        }
        async void LoadAdvt()
        {
            try
            {
                List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
                // The community id travels as a form field while the screen flags go in the query
                // string, where bools format as True or False.
                list.Add(new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()));
                FormUrlEncodedContent fXarrayMsg;
                HttpClient client = new HttpClient();
                fXarrayMsg = new FormUrlEncodedContent(list);
                string uri = InitData.URL + "Advertisment/GETAdvt_V3?Dashboard=" + _isDashBoard + "&FamilyDetails=" + _isFamilyDetails + "&Matrimonial=" + _isMatrimonial;
                HttpResponseMessage response = await client.PostAsync(uri, fXarrayMsg);
                string result = await response.Content.ReadAsStringAsync();

                // An empty body means no advert; otherwise the JSON is read as a list and only its
                // first item is used.
                if (result != "")
                {
                    var ItemsList = new ObservableCollection<ModelAdvertismentImage>(JsonConvert.DeserializeObject<List<ModelAdvertismentImage>>(result));
                    var d = ItemsList.FirstOrDefault();

                    if (d.advtimage != null)
                    {
                        // The advert page gets the base64 image and how many seconds to show it.
                        await AdvtOn.Navigation.PushAsync(new AdvertismentViewV2(d.advtimage, d.seconds));
                        GetAdvt(true);
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        //*******************************************************************
        public class ModelAdvertismentImage
        {
            public int advtid { get; set; }
            public string advtimage { get; set; }
            public int seconds { get; set; }
            /// <summary>
            /// Decodes advtimage from base64 each time the stream is opened.
            /// </summary>
            public ImageSource pImg => ImageSource.FromStream(() => new System.IO.MemoryStream(System.Convert.FromBase64String(advtimage)));
        }
        //*******************************************************************
    }
}
