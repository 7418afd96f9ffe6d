/*
 * Runs a story-board page that lists the stories returned for one story id and lets the user add,
 * edit and delete a story in an editor overlay, attach photos and share a story through WhatsApp.
 * The constructor builds the templates and optional controls, then starts LoadData and
 * LoadPickerData without waiting for either. The editor shares state between handlers: mID is 0
 * for a new story or the id of the story being edited, and Media holds the images that SaveStory
 * uploads after the story itself is posted. Changing the area picker text reloads the group
 * picker, and every successful save or delete reloads the list.
 */
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class StoryBoard : ContentPage
    {
        /// <summary>
        /// Toggled each time a cell gets a row color, so colors follow the order cells appear in,
        /// not their row index.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Story id sent by SaveStory and BtnDelete_Clicked; FloatingActionButton_Clicked sets it
        /// to 0 and Button_Clicked sets it to the chosen story's id.
        /// </summary>
        int mID;
        /// <summary>
        /// Story id passed to the constructor and sent with every getstory request.
        /// </summary>
        int mStoryID;
        ObservableCollection<storyinfo> ListViewData;
        /// <summary>
        /// Kept after LoadPickerData so it can preselect the user's areas by position.
        /// </summary>
        ObservableCollection<ClsCommunityArea> ListCommunityArea;
        ObservableCollection<ClsCommunityGroup> ListCommunityGroup;
        public StoryBoard(int storyid)
        {
            InitializeComponent();
            ListDetail.ItemTemplate = new DataTemplate(LoadStoryTemplate);
            ImageViewer.ItemTemplate = CreateImageAddEditTemplate();
            mStoryID = storyid;
            // Adds the help icon only when a help base URL is set; MnuHelp_Clicked appends this
            // page's name to it.
            if (InitData.HelpURL != "")
            {
                var hlptoolbar = new ToolbarItem();
                hlptoolbar.IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png");
                hlptoolbar.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(hlptoolbar);
            }

            // Closes the full-size image overlay that ImageViewerTapped_Tapped opens.
            var close_tap = new Xamarin.Forms.TapGestureRecognizer();
            close_tap.Tapped += (s, e) =>
            {
                View_Image.IsVisible = false;
            };
            overlay_close_img.GestureRecognizers.Add(close_tap);

            // The gallery picker button is made visible only here, on Android.
            if (Device.RuntimePlatform == Device.Android)
            {
                icongallery.IsVisible = true;
            }

            // Sets the title again each time the page appears.
            Appearing += _Appring;
            // Both loaders are async void, so they run concurrently and the constructor returns
            // before either finishes.
            LoadData();
            LoadPickerData();

        }
        void _Appring(object sender, EventArgs e)
        {
            this.Title = "Story Board";
        }
        private async  void LoadData()
        {
            try
            {
                ListDetail.ItemsSource = null;
                var getclient = new HttpClient();

                // With login id 12 and story id 5 this posts to URL +
                // "storyboard/getstory?personid=12&storyid=5" with an empty body.
                var s = await getclient.PostAsync(InitData.URL + "storyboard/getstory?personid=" + InitData.LoginID.ToString() + "&storyid=" + mStoryID.ToString(), null);
                var results = await s.Content.ReadAsStringAsync();
                List<storyinfo> ListNews = JsonConvert.DeserializeObject<List<storyinfo>>(results);
                if (ListNews != null && ListNews.Count > 0)
                {
                    ListViewData = new ObservableCollection<storyinfo>(ListNews);
                    ListDetail.ItemsSource = ListViewData;
                    // The add button follows the isadd flag of the first returned story only.
                    FloatingActionButton.IsVisible = ListNews[0].isadd;
                }
                else
                {
                    // With no stories, user types 0 and 2 and above get the add button; type 1
                    // leaves it as it was.
                    if (InitData.UserType == 0 || InitData.UserType > 1)
                    {
                        FloatingActionButton.IsVisible = true;
                    }
                }

            }
            catch (Exception x)
            {
            }
            // Runs even after a failed request, because the catch swallows the exception, so
            // pull-to-refresh always stops.
            ListDetail.IsRefreshing = false;
        }
        void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // Starts a new story: mID 0 marks it as new in the form SaveStory posts, and the area
            // starts at the user's own area.
            txtStoryDescription.Text = "";
            mID = 0;
            PicCommunityArea.Text = InitData.CommunityArea;
            // A fresh collection keeps images from a story edited earlier out of the new one.
            Media = new ObservableCollection<mediadata>();
            ImageViewer.ItemsSource = Media;
            BtnDelete.IsVisible = false;
            AddEdit_Data.IsVisible = true;

        }
        /// <summary>
        /// Images in the editor; mediaid 0 marks an unsaved image and medialocation "Local" marks a
        /// file picked on the device.
        /// </summary>
        ObservableCollection<mediadata> Media = new ObservableCollection<mediadata>();
        private async void SaveStory()
        {
            // Holds the raw response body of AddEditStory, which is passed on as the story id for
            // the media calls.
            string StoryID = "";
            overlay.IsVisible = true;
            try
            {

                // Like and media counts are always posted as "0"; media is attached afterwards by
                // separate requests.
                var formcontent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("storyid", mID.ToString() ),
                    new KeyValuePair<string, string>("storyby", InitData.LoginID.ToString() ),
                    new KeyValuePair<string, string>("storydescription", txtStoryDescription.Text ),
                    new KeyValuePair<string, string>("countlike", "0" ),
                    new KeyValuePair<string, string>("noofmedia", "0" ),
                    new KeyValuePair<string, string>("communityarea", PicCommunityArea.Text ),
                    new KeyValuePair<string, string>("communityareagroup", PicCommunityGroup.Text )
                });

                var getclient = new HttpClient();

                var s = await getclient.PostAsync(InitData.URL + "storyboard/AddEditStory", formcontent);
                // A non-success status throws here, so the catch alerts, hides the overlay and
                // returns before any media is sent or the list reloads.
                s.EnsureSuccessStatusCode();
                StoryID = await s.Content.ReadAsStringAsync();
            }
            catch (Exception x)
            {
                await DisplayAlert("Error", x.Message, "Ok");
                overlay.IsVisible = false;
                return;
            }


            if (Media != null)
            {
                for (int i = 0; i < Media.Count; i++)
                {
                    if (Media[i].medialocation == "Local")
                    {
                        // Only device files are uploaded; entries copied from the server in
                        // Button_Clicked keep their stored location and are skipped. UploadImage
                        // is not awaited, so each upload finishes and alerts on its own.
                        UploadImage(Media[i].path, StoryID);
                    }
                }
            }
            // A YouTube link is stored as media only when no images are attached; the check is
            // case-insensitive, so "Watch YOUTU.BE/x" matches.
            if (Media.Count == 0)
            {
                //Check Link
                if (txtStoryDescription.Text.ToLower().Contains("youtu.be") || txtStoryDescription.Text.ToLower().Contains("youtube.com"))
                {
                    try
                    {

                        // The whole description text, not just the link, is posted as the media
                        // name.
                        var formcontent = new FormUrlEncodedContent(new[]
                        {
                        new KeyValuePair<string, string>("storyid", StoryID.ToString() ),
                        new KeyValuePair<string, string>("medianame", txtStoryDescription.Text ),
                    });

                        var getclient = new HttpClient();
                        var s = await getclient.PostAsync(InitData.URL + "storyboard/AddYouTubeMedia", formcontent);
                        var results = await s.Content.ReadAsStringAsync();

                    }
                    catch (Exception x) { }
                }
            }

            // Reloads the list and closes the editor whether or not the YouTube request succeeded.
            LoadData();
            AddEdit_Data.IsVisible = false;
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Reads the whole file into memory and posts it as multipart form data with the file under
        /// "File", the login id under "prefix" and the story id, then shows the server's reply in
        /// an alert. Any failure, including a missing file, is swallowed without an alert.
        /// </summary>
        private async void UploadImage(string filePath, string storyid)
        {
            try
            {
                var uri = new Uri(string.Format(InitData.URL + "storyboard/AddMedia", string.Empty));

                var client = new HttpClient();
                MultipartFormDataContent form = new MultipartFormDataContent();
                using (var fStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    var stream = new MemoryStream();
                    fStream.CopyTo(stream);
                    stream.Position = 0;

                    form.Add(new ByteArrayContent(stream.ToArray()), "File", Path.GetFileName(filePath));
                }
                form.Add(new StringContent(InitData.mLoginID.ToString()), "prefix");

                form.Add(new StringContent(storyid), "storyid");
                var request = await client.PostAsync(uri, form);
                var result = await request.Content.ReadAsStringAsync();
                await DisplayAlert("Image Upload MSG", result, "Close");
            }
            catch (Exception x) { }
        }
        void BtnSave_Clicked(object sender, EventArgs e)
        {
            SaveStory();
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            LoadData();
        }
        /// <summary>
        /// Clearing the selection keeps a tapped row from staying highlighted and lets it be tapped
        /// again.
        /// </summary>
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ListDetail.SelectedItem = null;
        }
        /// <summary>
        /// Colors only cells whose background is still the default, so a cell that appears again
        /// keeps its color and does not flip the toggle.
        /// </summary>
        void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;

            if (viewCell.View != null)
            {
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    isRowEven = !isRowEven;
                }
            }
        }

        /// <summary>
        /// Opens the editor on an existing story: mID makes the next save an edit and shows the
        /// delete button. The viewer shows the story's own media list, while Media gets copies
        /// holding only mediaid, medialocation and medianame.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            var s = (sender as Button).BindingContext as storyinfo;
            mID = s.storyid;
            txtStoryDescription.Text = s.storydescription;
            PicCommunityArea.Text = s.communityarea;
            PicCommunityGroup.Text = s.communityareagroup;
            BtnDelete.IsVisible = true;
            ImageViewer.ItemsSource = s.media;
            Media = new ObservableCollection<mediadata>();
            if (s.media != null)
            {
                for (int i = 0; i < s.media.Count; i++)
                {
                    mediadata m = new mediadata { mediaid = s.media[i].mediaid, medialocation = s.media[i].medialocation, medianame = s.media[i].medianame };
                    Media.Add(m);
                }
            }
            AddEdit_Data.IsVisible = true;
        }

        /// <summary>
        /// Success is taken to be any response containing "SUCCESS" in any case; anything else is
        /// shown as the error text. A thrown exception is swallowed, and the overlay is hidden in
        /// every case.
        /// </summary>
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                var getclient = new HttpClient();
                var s = await getclient.PostAsync(InitData.URL + "storyboard/Deletestory?storyid=" + mID.ToString(), null);
                var results = await s.Content.ReadAsStringAsync();

                if (results.ToUpper().Contains("SUCCESS"))
                {
                    LoadData();
                    AddEdit_Data.IsVisible = false;
                }
                else
                {
                    await DisplayAlert("Error", results, "Ok");
                }
            }
            catch (Exception x) { }
            overlay.IsVisible = false;
        }

        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the help page at HelpURL followed by "storyboard?language=" and the app
            // language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "storyboard" + "?language=" + InitData.AppLanguage));
        }
        /// <summary>
        /// Fetches the community areas for the login id, fills the area picker with their names and
        /// preselects the ones the user belongs to.
        /// </summary>
        async void LoadPickerData()
        {
            overlay.IsVisible = true;
            int i = 0;
            try
            {
                var getclient = new HttpClient();
                // The query value is the procedure name, a space and the login id, sent unencoded
                // in the URL.
                var results = await getclient.GetAsync(InitData.URL + "sql/GetJsonResult?query=GetCommunityArea " + InitData.LoginID.ToString());
                var result = await results.Content.ReadAsStringAsync();

                List<ClsCommunityArea> ListNews = JsonConvert.DeserializeObject<List<ClsCommunityArea>>(result);
                ListCommunityArea = new ObservableCollection<ClsCommunityArea>(ListNews);
                List<int> SelectedIndices1 = new List<int>();
                List<string> panel1Items = new List<string>();
                foreach (var c in ListCommunityArea)
                {
                    panel1Items.Add(c.communityarea);
                    SelectedIndices1.Add(i++);
                }
                PicCommunityArea.ItemsSource = panel1Items;
            }
            catch (Exception x) { }

            // Resets the index because the first loop already advanced it.
            i = 0;
            List<int> SelectedIndices = new List<int>();
            // Stays null if the fetch failed, in which case nothing is preselected.
            if (ListCommunityArea != null)
            {
                foreach (var emp in ListCommunityArea)
                {
                    // InitData.CommunityArea is a string, so this is a substring match: for
                    // "North,South" and areas North, East, South the selected indices are 0 and 2.
                    if (InitData.CommunityArea.Contains(emp.communityarea))
                    {
                        SelectedIndices.Add(i);
                    }
                    i++;
                }
            }

            PicCommunityArea.SelectedIndices = SelectedIndices;
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Reloads the groups for the area text now in the picker and the user's group, then
        /// selects every group: three groups give indices 0, 1 and 2. Failures are swallowed,
        /// leaving the previous groups in place.
        /// </summary>
        private async void PicCommunityArea_TextChanged(object sender, TextChangedEventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                var getclient = new HttpClient();
                var results = await getclient.PostAsync(InitData.URL + "Matrimonial/GetCommunityAreaGroup?communityarea=" + PicCommunityArea.Text + "&communitygroup=" + InitData.CommunityGroup.ToString(), null);
                var result = await results.Content.ReadAsStringAsync();

                List<ClsCommunityGroup> ListNews = JsonConvert.DeserializeObject<List<ClsCommunityGroup>>(result);
                ListCommunityGroup = new ObservableCollection<ClsCommunityGroup>(ListNews);
                int i = 0;
                List<int> SelectedIndices1 = new List<int>();
                List<string> panel1Items = new List<string>();
                foreach (var c in ListCommunityGroup)
                {
                    panel1Items.Add(c.communitygrouptitle);
                    SelectedIndices1.Add(i);
                    i++;
                }
                PicCommunityGroup.ItemsSource = panel1Items;
                PicCommunityGroup.SelectedIndices = SelectedIndices1;
            }
            catch (Exception x) { }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Shows the tapped image in the full-size overlay; the tap added in the constructor hides
        /// it again.
        /// </summary>
        void ImageViewerTapped_Tapped(object sender, EventArgs e)
        {
            Image selecteditem = (Image)sender;
            fullimage.Source = selecteditem.Source;
            View_Image.IsVisible = true;
        }

        /// <summary>
        /// Builds a WhatsApp link whose text is the description, a blank line and an app link; for
        /// story 42 the link ends in "://story/" plus InitData.Encrypt("042").
        /// </summary>
        void ImageButton_Clicked(object sender, EventArgs e)
        {
            var s = (sender as ImageButton).BindingContext as storyinfo;
            var message = "whatsapp://send?text=" + s.storydescription + Environment.NewLine + Environment.NewLine + InitData.DataScheme + "://story/" + InitData.Encrypt("0" + s.storyid.ToString());

            try
            {
                Launcher.OpenAsync(new Uri(message));
            }
            catch (Exception ex)
            {
                // Shows the exception's message under a "not installed" alert.
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!" + "\n" + ex.Message, "ok");

            }
        }

        /// <summary>
        /// A tap parameter of 0 removes every unsaved image (mediaid 0) after confirmation; any
        /// other parameter does nothing.
        /// </summary>
        private async void ImageAddEditTapped_Tapped(object sender, EventArgs e)
        {


            if (Convert.ToInt32(((TappedEventArgs)e).Parameter.ToString()) == 0)
            {
                if (await DisplayAlert("Confirmation", "Are you sure delete all unsaved images (Y/N) ?", "Yes", "No"))
                {
                    for (int i = 0; i < Media.Count; i++)
                    {
                        if (Media[i].mediaid == 0)
                        {
                            Media[i].isdeleted = true;
                            Media.RemoveAt(i);
                            // Steps back because RemoveAt shifts the next item into index i; with
                            // mediaids 0, 0, 5 both zeros are removed and 5 stays.
                            i--;
                        }
                    }
                    ImageViewer.ItemsSource = Media;
                }
            }


        }

        /// <summary>
        /// Adds the picked photo as an unsaved "Local" entry, so SaveStory uploads it and the
        /// delete-unsaved tap can remove it. Cancelling the picker returns with no change.
        /// </summary>
        private async void icongallery_Clicked(object sender, EventArgs e)
        {
            try
            {

                var photo = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = "Pleae pick a Photo" });
                if (photo == null)
                    return;

                string file = photo.FullPath;
                if (file == null)
                    return;

                var newFile = await photo.OpenReadAsync();
                if (file == null)
                    return;


                mediadata m = new mediadata { mediaid = 0, medialocation = "Local", medianame = file, isdeleted = false };
                Media.Add(m);

                ImageViewer.ItemsSource = Media;

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "OK");

            }
        }

        /// <summary>
        /// Acts only on stories flagged as links: YouTube descriptions open through the system
        /// launcher and any other link opens in the in-app web view. This test matches "youtube"
        /// anywhere, while SaveStory's test needs "youtube.com".
        /// </summary>
        private void btnDescription_Clicked(object sender, EventArgs e)
        {
            var s = (sender as Button).BindingContext as storyinfo;
            if (s.isLink)
            {
                //Check Link
                if (s.storydescription.ToLower().Contains("youtu.be") || s.storydescription.ToLower().Contains("youtube"))
                {
                    Launcher.OpenAsync(new System.Uri(s.storydescription));
                }
                else
                {
                    Navigation.PushAsync(new OpenWebView(s.storydescription));
                }
            }
        }
    }
}
