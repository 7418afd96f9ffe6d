/*
 * Shows a member's profile QR code and loads the member name and scan instructions from the server
 * each time the page appears. When QRFor is 1 it also shows the QR card and lets the toolbar
 * button share a screenshot of the page as a PNG file. The constructor sets the barcode and
 * toolbar, Appearing starts LoadData, and the share handler changes the visible bars around the
 * capture.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class MyQR : ContentPage
    {
        double mPersonID;
        /// <summary>
        /// QRFor value 1 shows the card view and enables sharing; for other values the toolbar
        /// button is still added but its handler does nothing.
        /// </summary>
        int mQRFor;
        ModelQRData QRDatas = new ModelQRData();
        public MyQR(double personID, int QRFor)
        {
            InitializeComponent();
            this.mPersonID = personID;
            this.mQRFor = QRFor;
            // The barcode holds the scheme, the "profile" path and the encrypted text of "0"
            // followed by the person ID, so ID 42 encrypts "042".
            MyQRCode1.BarcodeValue = InitData.DataScheme + "://profile/" + InitData.Encrypt("0" + personID.ToString());
            var width = App.ScreenWidth;
            ToolbarItem item = new ToolbarItem();
            item.IconImageSource = "icon_toolbar_forward.png";
            item.Clicked += BTNShare_Clicked;
            ToolbarItems.Add(item);
            // Data loads on Appearing rather than in the constructor, so it is fetched again
            // whenever the page is shown.
            Appearing += _Appring;

            if(QRFor == 1)
            {
                QRCard_View.IsVisible = true;
            }
        }
        private void _Appring(object sender, System.EventArgs e)
        {
            LoadData();
        }
        private async void LoadData()
        {
            try
            {
                // The overlay is hidden only at the end of the try block; the catch path leaves it
                // as it is.
                overlay.IsVisible = true;

                // The person ID and language go in the query string, and the POST is sent with a
                // null body.
                HttpResponseMessage _httpResponse = await InitData.GetDataFromHostUrl(InitData.URL + string.Format("FamilyDetails/GetPersonQRInfo?personid={0}&lang={1}", this.mPersonID, InitData.AppLanguage), (new HttpMethod("Post")).Method, null);

                // The response is read as a JSON array, and only its first element is used.
                ObservableCollection<ModelQRData> _OrganizationList = new ObservableCollection<ModelQRData>
                    (JsonConvert.DeserializeObject<List<ModelQRData>>(await _httpResponse.Content.ReadAsStringAsync()));

                // An empty array gives null here, so the next line throws and the catch shows the
                // message in an alert.
                ModelQRData QRData = _OrganizationList.FirstOrDefault();

                lblMemberName1.Text = Community.AppResources.Resources.Name + ": " + QRData.membername;
                // The "{0}" placeholder is replaced literally instead of through string.Format.
                lblShareInfo1.Text = Community.AppResources.Resources.QRScanInstruction.Replace("{0}", InitData.AppName);
                overlay.IsVisible = false;
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Error", ex.Message, "Close");
            }
        }

        private async void BTNShare_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (mQRFor == 1)
                {
                    // The navigation bar is hidden and BTNBar is shown before the capture, so the
                    // image includes BTNBar but not the bar; both are restored afterwards.
                    NavigationPage.SetHasNavigationBar(this, false);
                    BTNBar.IsVisible = true;
                    var screenshot = await Plugin.Screenshot.CrossScreenshot.Current.CaptureAsync();
                    BTNBar.IsVisible = false;
                    NavigationPage.SetHasNavigationBar(this, true);
                    var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    // The file name depends only on the person ID, so sharing again overwrites the
                    // same file.
                    var filePath = Path.Combine(documentsPath, "QRCode_" + mPersonID.ToString() + ".png");
                    await File.WriteAllBytesAsync(filePath, screenshot);
                    await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                    {
                        File = new ShareFile(filePath)
                    });
                }
            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }
        }

        /// <summary>
        /// Property names follow the keys in the GetPersonQRInfo JSON so Json.NET can bind them.
        /// </summary>
        class ModelQRData
        {
            public int personid { get; set; }          

            public string profileid { get; set; }
            public string membername { get; set; }
            public int gender { get; set; }
            public string communityname { get; set; }
            public string communityid { get; set; }
            public string nativename { get; set; }
            public DateTime dob { get; set; }
            public string membertype { get; set; }

            public string photoimage { get; set; }
            /// <summary>
            /// A photo present in the data is decoded from base64 when the image stream is opened.
            /// Without a photo, gender 0 picks the male icon and any other value picks the female
            /// icon.
            /// </summary>
            public ImageSource photoImg
            {
                get
                {
                    if (photoimage != null)
                    {
                        return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(photoimage)));
                    }
                    else
                    {
                        if (gender == 0)
                        {
                            return ImageSource.FromResource("Community.Images.icon_male.png");
                        }
                        else
                        {
                            return ImageSource.FromResource("Community.Images.icon_female.png");
                        }
                    }
                }
            }
            public string headerimage { get; set; }
            public ImageSource HeaderImage
            {
                get {
                    // The Uri converts implicitly to an ImageSource that loads from the idcard
                    // folder on the server.
                    return new Uri(InitData.URL +"idcard/"+ headerimage);
                }
            }
            public string footerimage { get; set; }
            public ImageSource FooterImage
            {
                get
                {
                    return new Uri(InitData.URL + "idcard/"+footerimage);
                }
            }

            public string inverstextcolor { get; set; }
            public string textcolor { get; set; }
            public string titletextcolor { get; set; }
            public int communityfontsize { get; set; }
            public int memberfontsize { get; set; }
            public int nativefontsize { get; set; }
            public int idfontsize { get; set; }
            public int qrcodesize { get; set; }
            public string qrcode { get; set; }
            public ImageSource img_qrcode
            {
                get
                {
                    // The base64 is decoded only when the stream is opened, so a null or malformed
                    // qrcode fails at image load and not when this property is read.
                    return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(qrcode)));
                }
            }

        }
    }
}
