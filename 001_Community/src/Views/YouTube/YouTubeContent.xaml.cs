/*
 * Shows the videos of one playlist: on construction it posts the playlist id to the host, parses
 * the JSON reply into YouTubeItem records and binds them to the list, with a busy overlay while
 * the request runs. As cells appear they get alternating row colours through the shared isRowEven
 * flag. Tapping a video's info pushes a web view of its URL, and the image button shares its
 * description with that URL.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.YouTube
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class YouTubeContent : ContentPage
    {
        /// <summary>
        /// Flips each time an uncoloured cell is painted, so colours alternate in the order cells
        /// appear rather than by item index.
        /// </summary>
        bool isRowEven;
        string mListID, mTitle;

        public YouTubeContent(string listid, string title)
        {
            InitializeComponent();
            mListID = listid;
            mTitle = title;
            Appearing += YouTubeContent_Appearing;
            Title = title;
            LoadData();
        }

        private void YouTubeContent_Appearing(object sender, EventArgs e)
        {
        }

        List<YouTubeItem> YouTubeItems;

        /// <summary>
        /// Started from the constructor without being awaited, so the page can show before the data
        /// arrives; the overlay is hidden after the try/catch whether or not the request and
        /// parsing succeeded.
        /// </summary>
        async void LoadData()
        {
            overlay.IsVisible = true;
            // Reset so the first cell painted after a load gets the odd-row colour.
            isRowEven = false;
            try
            {
                FormUrlEncodedContent formDatacontent = new FormUrlEncodedContent(new[]
                       {
                            new KeyValuePair<string, string>("playlistid", mListID),
                        });
                var res = await InitData.GetDataFromHostUrl(InitData.URL + "YouTube/GetVideoIdsFromPlayListIDAsync", "POST", formDatacontent);
                string result = await res.Content.ReadAsStringAsync();

                YouTubeItems = JsonConvert.DeserializeObject<List<YouTubeItem>>(result);
                ListDetail.ItemsSource = YouTubeItems;

                // With 12 items this reads "12 " followed by the localized NoOfRecords text.
                RowCounts.Text = $"{YouTubeItems.Count()} {AppResources.Resources.NoOfRecords}";
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

        void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only cells still on the default background are painted, so a recycled cell that
            // already has a colour keeps it and does not flip the toggle.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                else
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                isRowEven = !isRowEven;
            }
        }
        private void STK_VideoInfoTapped_Tapped(object sender, EventArgs e)
        {
            var stkUserInfo = (sender as StackLayout);
            var LST = stkUserInfo.BindingContext as YouTubeItem;

            // videoId is inserted into the YouTubeVideoURL format string.
            this.Navigation.PushAsync(new OpenWebView(string.Format(InitData.YouTubeVideoURL, LST.videoId)));
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            var imgbtn = (sender as ImageButton);
            var item = imgbtn.BindingContext as YouTubeItem;

            // The shared text is the description, a newline, then the same video URL that tapping
            // opens.
            await Share.RequestAsync(new ShareTextRequest()
            {
                Text = item.Description + "\n" + string.Format(InitData.YouTubeVideoURL, item.videoId)
            });
        }

        /// <summary>
        /// Holds the fields read from the JSON reply; Newtonsoft matches property names without
        /// regard to case by default.
        /// </summary>
        private class YouTubeItem
        {
            public string videoId { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public string ChannelTitle { get; set; }

            public string DefaultThumbnailUrl { get; set; }
            public string MediumThumbnailUrl { get; set; }
            public string HighThumnailUrl { get; set; }
            public string StandardThumnailUrl { get; set; }
            public string MaxResThumbnailUrl { get; set; }

            public DateTime PublishedAt { get; set; }

            public int? ViewCount { get; set; }
            public int? LikeCount { get; set; }
            public int? DisLikeCount { get; set; }
            public int? FavoriteCount { get; set; }
            public int? CommentCount { get; set; }
            public string ThumbnailURL { get; set; }
            /// <summary>
            /// Builds a new ImageSource from ThumbnailURL through the implicit Uri conversion each
            /// time the binding reads it.
            /// </summary>
            public ImageSource pImg => new Uri(ThumbnailURL);
        }
    }
}
