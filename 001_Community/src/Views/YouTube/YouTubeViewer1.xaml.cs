/*
 * Shows the current community's YouTube playlists as tabs on a tabbed page. The constructor starts
 * an asynchronous load that calls the host's GetPlayList endpoint, deserializes the JSON into
 * playlist items and adds one YouTubeContent tab per playlist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Community.Services;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;


namespace Community.Views.YouTube
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YouTubeViewer1 : TabbedPage
    {
       
        List<TabViewItem> tabViewItems;
        public YouTubeViewer1(string pagetitle)
        {
            InitializeComponent();
            Title = pagetitle;
            // LoadData is async void, so the constructor returns before any tab exists; tabs
            // appear only after the request completes.
            LoadData();
        }


        private async void LoadData()
        {
            // A failed request, read or deserialization is caught here, leaving the page without
            // tabs.
            try
            {
                var ResponseMessage = await InitData.GetDataFromHostUrl(InitData.URL + "YouTube/GetPlayList?communityid=" + InitData.CommunityID.ToString(), "Get", null);
                var ResponseResult = await ResponseMessage.Content.ReadAsStringAsync();
                tabViewItems = JsonConvert.DeserializeObject<List<TabViewItem>>(ResponseResult);

                // Ascending order puts the oldest playlist in the first tab.
                foreach (var o in tabViewItems.OrderBy(o => o.publishedat).ToList())
                {
                    Children.Add(new YouTubeContent(o.playlistid, o.title));
                }

            }
            catch (Exception)
            {

            }
        }

        private class TabViewItem
        {
            public string playlistid { get; set; }
            public string title { get; set; }
            public string description { get; set; }
            public DateTime publishedat { get; set; } 
        }
    }
}
