/*
 * Runs an admin page that lists a community's advertisements from a web API and lets the user add,
 * edit or delete one in an overlay form. LoadData posts to the getall endpoint and binds the
 * result to the list. Selecting a row fills the form, and LoadImage fetches the record's image in
 * a separate request; the floating button clears the form for a new record. The fields mID and
 * imgPath carry the record being edited and any newly picked photo into AddUpdateData and
 * DeleteRecord. Both post to the API and then call LoadData to refresh the list.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit;
using Community.AppResources;
using Community.Controls;
using Community.Models;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Linq;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Collections.ObjectModel;
using System.Globalization;
#nullable enable
namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Advertisment : ContentPage
    {
        public Advertisment()
        {
            InitializeComponent();
            // The help toolbar button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem TBHelp = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                TBHelp.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(TBHelp);
            }
            this.Appearing += Appring;

            // LoadData is async void, so the constructor returns at its first await and the list
            // fills in later.
            LoadData();
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the advertisement image opens the Image_Selection panel, whose buttons pick
            // a photo from the camera or the gallery.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Image_Selection.IsVisible = true;
            };
            advtimage.GestureRecognizers.Add(tapGestureRecognizer);
        }
        private void Appring(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Id of the record in the form: 0 for a new record, otherwise the selected row's advtid
        /// truncated to int; it is sent as setadvtid and used by DeleteRecord.
        /// </summary>
        private int mID;
        private ObservableCollection<ModelAdvertisment> ListViewData;
        /// <summary>
        /// Alternation flag shared by successive Cell_Appearing calls; LoadData resets it so
        /// striping restarts on each reload.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Path of a newly picked photo; empty means no new image, and AddUpdateData then leaves
        /// advtimage unset.
        /// </summary>
        string imgPath = "";
        /// <summary>
        /// Row shape for getall; AddUpdateData reuses it to post, filling the set-prefixed fields
        /// and the formatted expiry string.
        /// </summary>
        public class ModelAdvertisment
        {
            public decimal advtid { get; set; }
            public int setadvtid { get; set; }
            public decimal communityid { get; set; }
            public int setcommunityid { get; set; }
            public string description { get; set; }
            public DateTime expdate { get; set; }
            public String setexpdate { get; set; }
            public string? advtimage { get; set; }
            public string? tiny_advtimage { get; set; }
            /// <summary>
            /// Uses the current culture, so the month abbreviation follows the device language.
            /// </summary>
            public string _expdate
            {
                get { return expdate.ToString("dd-MMM-yyyy"); }
            }
            /// <summary>
            /// Kept out of JSON so the decoded image is never serialized when the model is posted;
            /// each stream request decodes tiny_advtimage from base64 again.
            /// </summary>
            [JsonIgnore]
            public ImageSource pImg
            {
                get
                {
                    return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(tiny_advtimage!)));
                }
            }
            public bool ondashboard { get; set; }
            public bool onfamilydetails { get; set; }
            public bool onmatrimonial { get; set; }
            public int seconds { get; set; }
        }
        /// <summary>
        /// Shape of the GETAdvtImage response, which carries the full-size image for one
        /// advertisement.
        /// </summary>
        public class ModelAdvertismentImage
        {
            public decimal advtid { get; set; }
            public string advtimage { get; set; }
            public decimal seconds { get; set; }
            public ImageSource pImg
            {
                get
                {
                    return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(advtimage!)));
                }
            }
        }
        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        /// <summary>
        /// Only cells still at Color.Default are painted, so a cell that appears again keeps its
        /// first colour. Because isRowEven starts false, the first cell gets ListviewEvenRow, the
        /// second ListviewOddRow, and so on. The resource values are turned into strings and read
        /// as hex colours.
        /// </summary>
        void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell typedSender = (ViewCell)sender;

            if (typedSender.View != null)
                if (typedSender.View.BackgroundColor == Color.Default)
                {
                    typedSender.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
        }
        /// <summary>
        /// mID 0 marks an insert; the form starts with today's expiry, the placeholder image, a
        /// 10-second duration and only the dashboard option checked, and Delete is hidden since
        /// nothing exists yet.
        /// </summary>
        void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mID = 0;
            expdate.Date = DateTime.Today.Date;
            advtimage.Source = ImageSource.FromResource("Community.Images.EmptyAdvt.png");
            imgPath = "";
            seconds.Text = "10";
            ondashboard.IsChecked = true;
            onfamilydetails.IsChecked = false;
            onmatrimonial.IsChecked = false;

            BtnDelete.IsVisible = false;
            AddEdit_Data.IsVisible = true;
        }
        void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }
        void BtnSave_Clicked(object sender, EventArgs e)
        {
            AddUpdateData();
        }
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                // Clears any photo picked for a previously opened record so it is not uploaded
                // with this one.
                imgPath = "";
                ModelAdvertisment item = (ModelAdvertisment)e.SelectedItem;
                mID = (int)item.advtid;
                description.Text = item.description;
                expdate.Date = Convert.ToDateTime(item.expdate);
                ondashboard.IsChecked = item.ondashboard;
                onfamilydetails.IsChecked = item.onfamilydetails;
                onmatrimonial.IsChecked = item.onmatrimonial;
                seconds.Text = item.seconds.ToString();
                // The form image comes from a separate request, not from the list row's image
                // fields.
                LoadImage((int)item.advtid);

                BtnDelete.IsVisible = true;
                AddEdit_Data.IsVisible = true;
            }
            // Clearing the selection lets the same row be tapped again; the null-selection event
            // this raises is ignored by the check above.
            ListDetail.SelectedItem = null;
        }
        async void LoadImage(int advtid)
        {
            // fetching photo
            overlay.IsVisible = true;
            try
            {
                HttpClient clientAdvt = new();
                // Posts with the id in the query string and no body; the reply is read as a JSON
                // array and only its first element is used.
                var responseAdvt = await clientAdvt.PostAsync(InitData.URL + "advertisment/GETAdvtImage?advtid=" + advtid.ToString(), null);
                String contentAdvt = await responseAdvt.Content.ReadAsStringAsync();
                ObservableCollection<ModelAdvertismentImage> ListViewDataAdvt = new(JsonConvert.DeserializeObject<List<ModelAdvertismentImage>>(contentAdvt));
                if (ListViewDataAdvt.Count > 0)
                {
                    ModelAdvertismentImage itemAdvt = ListViewDataAdvt.FirstOrDefault();
                    // A record without an image shows the placeholder; an empty reply leaves the
                    // current image unchanged.
                    if (itemAdvt.advtimage == null)
                    {
                        advtimage.Source = ImageSource.FromResource("Community.Images.EmptyAdvt.png");
                    }
                    else
                    {
                        advtimage.Source = itemAdvt.pImg;
                    }
                }
            }
            catch (Exception E) { }
            overlay.IsVisible = false;
        }
        protected async void LoadData()
        {
            isRowEven = false;
            // fetching data
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new();
                var Response = await client.PostAsync(InitData.URL + "advertisment/getall?communityid=" + InitData.CommunityID, null);
                String content = await Response.Content.ReadAsStringAsync();
                List<ModelAdvertisment> T = JsonConvert.DeserializeObject<List<ModelAdvertisment>>(content);
                ListViewData = new(T);
                // An empty result unbinds the list rather than binding an empty collection; the
                // row counter still shows 0.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // Shows the record count followed by a fixed label.
                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (Exception E) { }
            overlay.IsVisible = false;
        }
        protected async void AddUpdateData()
        {
            try
            {
                this.overlay.IsVisible = true;
                string imagebase64 = "";
                // The picked photo is read fully into memory and sent base64-encoded inside the
                // JSON body.
                if (this.imgPath != "")
                {
                    FileStream fs = new(this.imgPath, FileMode.Open, FileAccess.Read);
                    byte[] bytes = new Byte[fs.Length];
                    fs.Read(bytes, 0, Convert.ToInt32(fs.Length));
                    fs.Close();
                    imagebase64 = Convert.ToBase64String(bytes);
                }

                Uri uri = new Uri(string.Format(InitData.URL + "advertisment", string.Empty));
                // setadvtid carries mID, so 0 posts a new record and any other value names the one
                // being edited.
                ModelAdvertisment s = new()
                {
                    setadvtid = mID,
                    setcommunityid = InitData.CommunityID,
                    communityid = InitData.CommunityID,
                    description = description.Text,
                };
                // Fixing en-US keeps the month abbreviation in English whatever the device
                // culture, so the posted expiry is day, English month abbreviation and four-digit
                // year.
                CultureInfo customCulture = new CultureInfo("en-US");
                s.setexpdate = expdate.Date.ToString("dd-MMM-yyyy", customCulture);
                s.ondashboard = ondashboard.IsChecked;
                s.onfamilydetails = onfamilydetails.IsChecked;
                s.onmatrimonial = onmatrimonial.IsChecked;
                // Non-numeric text makes int.Parse throw, which lands in the catch below and shows
                // an Error alert.
                s.seconds = int.Parse(seconds.Text);
                // With no new photo advtimage stays null in the posted JSON.
                if (imagebase64 != "")
                {
                    s.advtimage = imagebase64;
                }
                HttpClient client = new();
                var contentBody = new StringContent(JsonConvert.SerializeObject(s,
                                    Newtonsoft.Json.Formatting.None,
                                    new JsonSerializerSettings()
                                    {
                                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                                    }), System.Text.Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, contentBody);
                String Message = await response.Content.ReadAsStringAsync();
                // The overlay is hidden before LoadData, which shows it again for the reload.
                this.overlay.IsVisible = false;
                LoadData();
                // The server's reply text, if any, is shown to the user as the outcome.
                if (Message != "") await DisplayAlert("Message", Message, "Ok");
            }
            catch (Exception e)
            {
                this.overlay.IsVisible = false;
                await DisplayAlert("Error", e.Message, "Close");
            }
            // Runs after both the success and error paths, so the form closes either way.
            this.AddEdit_Data.IsVisible = false;
        }
        protected async void DeleteRecord()
        {
            try
            {
                this.overlay.IsVisible = true;
                HttpClient client = new HttpClient();
                // Delete is visible only after a row is selected, so mID here is that row's id.
                var response = await client.PostAsync(InitData.URL + "advertisment/delete?advtid=" + mID.ToString(), null);
                String Message = await response.Content.ReadAsStringAsync();
                LoadData();
                this.overlay.IsVisible = false;
                // The form is hidden only on success; after an exception it stays open.
                await DisplayAlert("", Message, "Ok");
                this.AddEdit_Data.IsVisible = false;
            }
            catch (Exception E)
            {
                // Any exception only clears the busy state and the overlay; no message is shown.
                this.IsBusy = false;
                this.overlay.IsVisible = false;
            }
        }
        async void btnFromCamera_Clicked(object sender, EventArgs e)
        {
            this.Image_Selection.IsVisible = false;
            try
            {
                var photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions()
                {
                    Title = "Click Photos"
                });
                // The photo is null when the user cancels, and the method returns leaving the
                // previous image and imgPath unchanged.
                string? imgPath = photo?.FullPath;
                if (imgPath == null) return;
                this.imgPath = imgPath;
                // The stream is opened once and handed to the image source as its preview; at save
                // time AddUpdateData reads the file again from imgPath.
                var stream = await photo!.OpenReadAsync();
                var image = stream;
                advtimage.Source = ImageSource.FromStream(() => image);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Camera Not Available" + ex.Message, "OK");
            }
        }
        async void btnFromGallary_Clicked(object sender, EventArgs e)
        {
            this.Image_Selection.IsVisible = false;
            try
            {
                var photo = await MediaPicker.PickPhotoAsync(new MediaPickerOptions()
                {
                    Title = "Pleae pick a Photo"
                });
                // Same flow as the camera button: a cancelled pick returns without touching
                // imgPath.
                string? imgPath = photo?.FullPath;
                if (imgPath == null) return;
                this.imgPath = imgPath;
                var stream = await photo!.OpenReadAsync();
                var image = stream;
                advtimage.Source = ImageSource.FromStream(() => image);
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Media Not Available" + ex.Message, "OK");
            }
        }
        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the help page in a web view, passing the app language as a query parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/nativefamily?language=" + InitData.AppLanguage));
        }
    }
}
