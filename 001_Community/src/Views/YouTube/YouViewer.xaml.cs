/*
 * Loads the community's video list from the host when the page is built, shows it in a list with
 * alternating row colours, and lets the user open or share a video. The constructor stores the
 * title and starts loading, and the title is applied each time the page appears. LoadData shows an
 * overlay, deserializes the JSON into the nested item type, binds it and writes a record count.
 * Exceptions are caught and ignored, and the overlay is hidden either way. The tap and share
 * handlers take the item from the control's BindingContext and build the video link by formatting
 * the video URL pattern with its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Community.AppResources;

using Community.Models;
namespace Community.Views.YouTube
{
    public partial class YouViewer : ContentPage
    {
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
            /// The Uri converts implicitly to an ImageSource, so ThumbnailURL must hold an absolute
            /// URI whenever a binding reads this property.
            /// </summary>
            public ImageSource pImg { get { return new Uri(ThumbnailURL); } }
        }
        /// <summary>
        /// Flips each time a cell is painted, so consecutive new cells alternate between the odd
        /// and even row colours.
        /// </summary>
        bool isRowEven = false;
        string mTitle = "";
        List<YouTubeItem> YouTubeItems;


        public YouViewer(string PageTitle)
        {

            InitializeComponent();
            mTitle = PageTitle;

            this.Appearing += YouViewer_Appearing;
            LoadData();
        }
        private void YouViewer_Appearing(object sender, EventArgs e)
        {
            this.Title = mTitle;
        }
        async void LoadData()
        {
            overlay.IsVisible = true;
            // Reset so that a reload paints its first row with the odd-row colour again.
            isRowEven = false;
            try
            {
                var httpResponseMessage = await InitData.GetDataFromHostUrl(InitData.URL + "YouTube/GetVideo?communityid=" + InitData.CommunityID.ToString(), "Get");
                var result = await httpResponseMessage.Content.ReadAsStringAsync();
                YouTubeItems = JsonConvert.DeserializeObject<List<YouTubeItem>>(result);
                ListDetail.ItemsSource = YouTubeItems;
                RowCounts.Text =Convert.ToString( YouTubeItems.Count()) + " " + AppResources.Resources.NoOfRecords;
            }
            catch (Exception)
            {

            }
            overlay.IsVisible = false;
        }
        void ViewCell_Appearing(object sender, System.EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only cells still at Color.Default are painted, so a cell that appears again keeps
            // its colour and the toggle does not advance for it; three new cells get odd, even,
            // odd.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                else
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());

                isRowEven = !isRowEven;
            }
        }
        void STK_VideoInfoTapped_Tapped(object sender, EventArgs e)
        {
            var model = (sender as StackLayout).BindingContext as YouTubeItem;
            Navigation.PushAsync(new OpenWebView(string.Format(InitData.YouTubeVideoURL, model.videoId)));
        }
        async void ImageButton_Clicked(System.Object sender, System.EventArgs e)
        {
            var model = (sender as ImageButton).BindingContext as YouTubeItem;
            // The shared text is the description, a newline, then the same link that a tap opens.
            await Share.RequestAsync(new ShareTextRequest
            {
                Text = model.Description + "\n" + string.Format(InitData.YouTubeVideoURL, model.videoId)
            });
        }


    }
}
