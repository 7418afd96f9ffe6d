/*
 * Runs the community app's main dashboard page. The constructor builds the toolbar items and tap
 * handlers. It also subscribes to the shared location and advertisement events on the global
 * InitData state. On every Appearing event the page reloads the dashboard grid when flagged and
 * refreshes the community title data, then either opens a pending push notification or runs the
 * startup checks (version comparison, home-location prompt, advertisement fetch). Location changes
 * post movement history to the server, and QR scan results are routed by type to profile
 * navigation, meeting attendance or an event invitation panel. Every server call goes through
 * InitData.GetDataFromHostUrl, and most calls swallow exceptions, leaving the page as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Collections.ObjectModel;


using Community.Models;
using Community.Services;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoard : ContentPage
    {
        /// <summary>
        /// Set once LoadTitles has decided about the donation toolbar button, so later Appearing
        /// events do not add that button a second time.
        /// </summary>
        private bool LoadToolBar = false;

        //variable For Events System
        private int mPresentID;
        /// <summary>
        /// Event id taken from an Invitation or EventPresent QR code; the Invitation branch also
        /// sends it to the server to fetch the invitation.
        /// </summary>
        private int mEventID;
        /// <summary>
        /// Person count from the fetched invitation, shown after a slash in the noofpersons label.
        /// </summary>
        private int mTotalPerson;
        private double mTotalAmount;
        /// <summary>
        /// Per-person amount from the fetched invitation; a value above zero reveals the payment
        /// stack.
        /// </summary>
        private double mAmountPerPax;


        //latitude calculation
        private Location oldLocation;
        /// <summary>
        /// Items bound to the dashboard collection view; LoadDashboard replaces this instance
        /// rather than filling it, then assigns it to ItemsSource again.
        /// </summary>
        ObservableCollection<ModelDashboard> CollectionDashboard = new ObservableCollection<ModelDashboard>();

        public DashBoard()
        {
            InitializeComponent();

            // The help button is added only when a help URL is configured; an empty HelpURL adds
            // no button.
            if (InitData.HelpURL != "")
            {
                ToolbarItem mnu_help = new ToolbarItem { IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png") };
                mnu_help.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(mnu_help);
            }

            // One recognizer instance serves both the logged-in details stack and the family
            // image, so tapping either opens the same family page. PushAsync is not awaited, so
            // the overlay is hidden again as soon as the push has started.
            var Family_tap = new TapGestureRecognizer();
            Family_tap.Tapped += (s, e) =>
            {
                overlay.IsVisible = true;
                this.Title = "";
                Navigation.PushAsync(new FamilyDetails(InitData.CommunityID, InitData.FamilyID, InitData.UserName));
                overlay.IsVisible = false;
            };
            STK_LoggedDetails.GestureRecognizers.Add(Family_tap);
            ImgMyFamily.GestureRecognizers.Add(Family_tap);

            ToolbarItem btn_notification = new ToolbarItem { IconImageSource = ImageSource.FromResource("Community.Images.icon_notification_bw.png") };
            btn_notification.Clicked += BTN_Notification_Clicked;
            this.ToolbarItems.Add(btn_notification);

            // Header text is built from the user name, the localized Native label and the native
            // place, followed by the mobile number with a plus sign and country code.
            LoggedName.Text = InitData.UserName + " ( " + AppResources.Resources.Native + " : " + InitData.NativeName + " )";
            LoggedMobile.Text = AppResources.Resources.MobileNo + " +" + InitData.CountryCode + InitData.MobileNo;
            MyCommunity.Text = InitData.MyCommunityName;


            //Check currentlocation
            InitData.modelLocation.LocationChanged += ModelLocation_LocationChanged;

            // Tapping the live-location icon opens the device map at the latest fix, labelled with
            // the user name; before any fix exists the tap does nothing.
            var btnShowCurrLocaion = new TapGestureRecognizer();
            btnShowCurrLocaion.Tapped += async (s, e) => {

                if (InitData.modelLocation.location != null)
                {
                    var mode = NavigationMode.Default;
                    mode = NavigationMode.Default;

                    // Map.OpenAsync comes from Xamarin.Essentials and hands the coordinates to the
                    // platform map app.
                    await Map.OpenAsync(InitData.modelLocation.location.Latitude, InitData.modelLocation.location.Longitude, new MapLaunchOptions
                    {
                        NavigationMode = mode,
                        Name = InitData.UserName
                    });

                }

            };
            ImgLiveLocation.GestureRecognizers.Add(btnShowCurrLocaion);


            // Advertisement pop events raised on the shared model are turned into pushed pages by
            // ModelAdvertisment_PopAdvt.
            InitData.modelAdvertisment.PopAdvt += ModelAdvertisment_PopAdvt;

            // All reload and startup work is in _Appring, so it runs on each appearance of the
            // page, not only once after construction.
            this.Appearing += _Appring;
            this.Disappearing -= _Appring;
            InitData.AddsOnThisPage = true;
        }


        /// <summary>
        /// Runs on every Appearing. The dashboard reloads only while InitData.ReloadDashboard is
        /// set, and the titles refresh every time. Then either a pending push command is handled
        /// or, with none, the location label and the gated startup checks run. LoadDashboard and
        /// LoadTitles are async void, so they are started here but not awaited, and their results
        /// arrive later.
        /// </summary>
        private async void _Appring(object sender, EventArgs e)
        {

            if (InitData.ReloadDashboard)
            {
                LoadDashboard();
            }

            LoadTitles();


            // A non-empty FCMCommand takes precedence over the startup checks. It is copied and
            // cleared before the notification is shown, so the next Appearing does not show it
            // again.
            if (InitData.FCMCommand != null && InitData.FCMCommand != "")
            {
                //open the notification
                var fcmcommand = InitData.FCMCommand;
                InitData.FCMCommand = "";
                NotificationService FCMService = new NotificationService(this, fcmcommand);
                FCMService.ShowNotification();
            }
            else
            {
                ShowCurrentPosition();


                // Within this page, isLoad is cleared only in the forced-update branch below.
                if (InitData.isLoad == true)
                {
                    // AppVersion is parsed with the invariant culture, so the device's decimal
                    // separator does not change the parse; a throw here ends this handler before
                    // the rest of the startup checks run.
                    Decimal vapps = Decimal.Parse(InitData.AppVersion, System.Globalization.CultureInfo.InvariantCulture);
                    // UpdateRequired is the version gap times 100, cast to int. For example, app
                    // 1.05 against store 1.08 gives 0.03 * 100 = 3. When the app is current or
                    // newer, the value is left as it was.
                    if (vapps < InitData.StoreVersion)
                    {
                        InitData.UpdateRequired = (int)((InitData.StoreVersion - vapps) * 100);
                    }

                    if (InitData.UpdateRequired > 0)
                    {
                        // A gap of at least verdiff replaces the whole main page with the
                        // forced-update page; the confirmation prompt below follows whether or not
                        // that happened.
                        if (InitData.UpdateRequired >= InitData.verdiff)
                        {
                            Application.Current.MainPage = new UpdateAppsRequired(InitData.StoreVersion);
                            InitData.isLoad = false;
                        }
                        if (await this.DisplayAlert("Confirmation", string.Format("New Version {0} is available on Store\nDo you update it", InitData.StoreVersion), "Yes", "No"))
                        {
                            // RuntimePlatform is compared as a plain string. The iOS branch opens
                            // the store page and the app keeps running, while the Android branch
                            // ends the process right after launching the store page.
                            if (Device.RuntimePlatform == "iOS") //for iOS
                            {
                                await Launcher.OpenAsync(new Uri("https://itunes.apple.com/us/app/apple-store/id" + InitData.iosappstoreid + "?mt=8")); //Open Url
                            }

                            if (Device.RuntimePlatform == "Android") //for Android
                            {
                                await Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=" + InitData.AppsIdentityName));
                                System.Environment.Exit(0);
                            }
                        }

                    }

                    // LoadStartApp runs whether or not an update was offered, unless the Android
                    // branch has already ended the process.
                    LoadStartApp();

                    if (InitData.isGPSAvailable)
                    {
                        // A home location is requested when none is stored (latitude zero or
                        // below), or when the stored coordinates now geocode to a postal code
                        // different from perpin. If geocoding returns no placemark, the stored
                        // home is kept and no prompt follows.
                        bool askforhome = false;
                        if (InitData.resi_latitude <= 0)
                        {
                            askforhome = true;
                        }
                        else
                        {
                            // Reverse geocoding comes from Xamarin.Essentials; placemarks may be
                            // null, which the null-conditional FirstOrDefault turns into a null
                            // placemark.
                            IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(InitData.resi_latitude, InitData.resi_longitude);
                            Placemark placemark = placemarks?.FirstOrDefault();
                            if (placemark != null)
                            {
                                if (InitData.perpin != placemark.PostalCode)
                                {
                                    askforhome = true;
                                }
                            }
                        }
                        // Snapshot of the live fix, used both for the null check and for the later
                        // upload, so a LocationChanged event during the prompt does not change
                        // what is sent.
                        Location homeLocation = InitData.modelLocation.location;
                        if (askforhome && homeLocation != null)
                        {
                            if (await this.DisplayAlert(AppResources.Resources.Confirmation, "\n" + AppResources.Resources.AskatHome, AppResources.Resources.Yes, AppResources.Resources.No))
                            {
                                overlay.IsVisible = true;
                                // Address parts default to empty strings, so the form still posts
                                // when reverse geocoding finds nothing; in that case perpin keeps
                                // its previous value.
                                string GeoFeatureName = "";
                                string GeoLocality = "";
                                string GeoAdminArea = "";
                                string GeoCountryName = "";
                                string GeoCountryCode = "";

                                // This uses the live location taken before the prompt; without a
                                // fix the prompt is not shown.
                                IEnumerable<Placemark> placemarks = await Geocoding.GetPlacemarksAsync(homeLocation.Latitude, homeLocation.Longitude);
                                Placemark placemark = placemarks?.FirstOrDefault();
                                if (placemark != null)
                                {
                                    InitData.perpin = placemark.PostalCode;
                                    GeoFeatureName = placemark.FeatureName;
                                    GeoLocality = placemark.Locality;
                                    GeoAdminArea = placemark.AdminArea;
                                    GeoCountryName = placemark.CountryName;
                                    GeoCountryCode = placemark.CountryCode;
                                }
                                try
                                {
                                    // The coordinates use the invariant culture's ToString, so the
                                    // decimal separator sent to the server does not depend on the
                                    // phone's settings.
                                    var content = new FormUrlEncodedContent(new[]
                                    {
                            new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString()),
                            new KeyValuePair<string, string>("latitude", homeLocation.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new KeyValuePair<string, string>("longitude", homeLocation.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                            new KeyValuePair<string, string>("perpin", InitData.perpin),
                            new KeyValuePair<string, string>("featurename", GeoFeatureName),
                            new KeyValuePair<string, string>("locality", GeoLocality),
                            new KeyValuePair<string, string>("adminarea", GeoAdminArea),
                            new KeyValuePair<string, string>("countryname", GeoCountryName),
                            new KeyValuePair<string, string>("countrycode", GeoCountryCode),
                        });
                                    // The reply text is read but not inspected, and any failure is
                                    // swallowed, so this path always ends with the overlay hidden.
                                    HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "misc/sethomelocation", "Post", content);
                                    var responeJsonText = await response.Content.ReadAsStringAsync();
                                }
                                catch (Exception)
                                {
                                }
                                overlay.IsVisible = false;

                            }
                        }
                    }

                    Loading.GetAdvtImage();


                }
            }
        }

        /// <summary>
        /// Handles the shared advertisement event by queueing a push of the advertisement page. The
        /// try only covers the scheduling call, so an error thrown inside the queued PushAsync is
        /// not caught here.
        /// </summary>
        private void ModelAdvertisment_PopAdvt(object sender, ModelAdvertisment.ProcessEventArgs e)
        {
            try
            {
                //Need to run on different thread 
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PushAsync(new AdvertismentViewV2(e.AdvtImage, e.second));
                });
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reacts to each location update. It first refreshes the place label. When both a previous
        /// and a current fix exist, it converts their distance to meters, for example 0.012 km *
        /// 1000 = 12 m. A move of 10 m or more is written into e.movment_mtr, and a movment_mtr of
        /// -1 from the sender also forces an upload. After an upload attempt, the current fix
        /// becomes the new reference point, so later distances are measured from the last uploaded
        /// position.
        /// </summary>
        private async void ModelLocation_LocationChanged(object sender, ModelLocation.ProcessEventArgs e)
        {
            ShowCurrentPosition();


            if (oldLocation != null && InitData.modelLocation.location != null)
            {
                //do some logic for movement and distance betewn two location
                var location1 = new Location(oldLocation.Latitude, oldLocation.Longitude);
                var location2 = new Location(InitData.modelLocation.location.Latitude, InitData.modelLocation.location.Longitude);


                // Kilometers
                var distance = Location.CalculateDistance(location1, location2, DistanceUnits.Kilometers) * 1000;
                // Distances under 10 m leave movment_mtr as the sender set it.
                if (distance >= 10)
                {
                    //move more then 10 meters
                    e.movment_mtr = distance;
                }

            }
            if (e.movment_mtr >= 10 || e.movment_mtr == -1)
            {
                try
                {
                    var content = new FormUrlEncodedContent(new[]
                    {
                     new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                     new KeyValuePair<string, string>("latitude", InitData.modelLocation.location.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                     new KeyValuePair<string, string>("longitude", InitData.modelLocation.location.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),

                    });

                    HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "misc/addlocationhistory", "Put", content);
                    var responeJsonText = await response.Content.ReadAsStringAsync();
                    // Only the exact reply LocationPresentSuccess shows the thank-you alert; any
                    // other reply passes silently.
                    if (responeJsonText == "LocationPresentSuccess")
                    {
                        await this.DisplayAlert(AppResources.Resources.InformationTitle, "\n" + AppResources.Resources.LocationPresent + "\n" + AppResources.Resources.ThankYou, AppResources.Resources.BTNClose);
                    }
                }
                catch (Exception)
                {

                }

                // Updated after the attempt even when the request threw, because the catch above
                // swallows the error.
                oldLocation = InitData.modelLocation.location;
            }
            // When the event reports GPS unavailable, the off icon replaces the wait indicator and
            // the place label is blanked.
            if (e.GPSAvailable == false)
            {
                ImgLiveLocation.IsVisible = true;
                CurrLocationWait.IsVisible = false;
                ImgLiveLocation.Source = ImageSource.FromResource("Community.Images.icon_livelocation_off.png");
                CurrentPlace.Text = "";
            }
        }
        /// <summary>
        /// Sets the location header from shared state. With GPS on and a locality known, it shows
        /// the on icon and the text SubLocality, Locality. With GPS on but no locality yet, it
        /// shows the wait indicator instead of the icon. With GPS off it changes nothing, which
        /// leaves the off state to ModelLocation_LocationChanged.
        /// </summary>
        private void ShowCurrentPosition()
        {
            try
            {
                if (InitData.isGPSAvailable == true && InitData.modelLocation.Locality != null)
                {
                    ImgLiveLocation.IsVisible = true;
                    CurrLocationWait.IsVisible = false;
                    ImgLiveLocation.Source = ImageSource.FromResource("Community.Images.icon_livelocation_on.png");
                    CurrentPlace.Text = AppResources.Resources.CurrentPlace + ": " + InitData.modelLocation.SubLocality + ", " + InitData.modelLocation.Locality;
                }
                else
                {
                    if (InitData.isGPSAvailable == true) 
                    {
                        ImgLiveLocation.IsVisible = false;
                        CurrLocationWait.IsVisible = true;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Fetches the community record for mCommunityID and uses its first entry to set the page
        /// title, the welcome text, and the InitData store, merchant, transaction, donation,
        /// language and video settings. A null youtubelink is stored as an empty string. The
        /// welcome stack is hidden when the fetched name and alias match MyCommunityName. A network
        /// or JSON failure leaves all previous values untouched.
        /// </summary>
        private async void LoadTitles()
        {
            try
            {
                
                HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "community/" + InitData.mCommunityID.ToString(), "GET");
                var responeJsonText = await response.Content.ReadAsStringAsync();

                // An empty JSON array gives Count 0 and skips every update. A null deserialization
                // result makes the ObservableCollection constructor throw, and the catch absorbs
                // that.
                ObservableCollection<ModelCommunity> modelcommunity = new ObservableCollection<ModelCommunity>(JsonConvert.DeserializeObject<List<ModelCommunity>>(responeJsonText));

                if (modelcommunity.Count > 0)
                {
                    ModelCommunity modelcommunitydata = modelcommunity.FirstOrDefault();

                    this.Title = InitData.AppName;
                    WelComeTitle.Text = modelcommunitydata.communityname + ", " + modelcommunitydata.communityalias;
                    InitData.storeurl = modelcommunitydata.storeurl;
                    InitData.merchantid = modelcommunitydata.merchantid;
                    InitData.merchantkey = modelcommunitydata.merchantkey;
                    InitData.transactionstatusurl = modelcommunitydata.transactionstatusurl;
                    InitData.transactionwebsite = modelcommunitydata.transactionwebsite;
                    InitData.getdonation = modelcommunitydata.getdonation;
                    InitData.Communitylang = modelcommunitydata.defaultlang;
                    InitData.YouTubeLink = modelcommunitydata.youtubelink == null ? "" : modelcommunitydata.youtubelink;

                    if (InitData.MyCommunityName == modelcommunitydata.communityname + ", " + modelcommunitydata.communityalias)
                    {
                        STK_WelComeTitle.IsVisible = false;
                    }
                    else
                    {
                        STK_WelComeTitle.IsVisible = true;
                    }

                    if (LoadToolBar == false)
                    {
                        //Toolbar
                        if (InitData.CommunityID == InitData.mCommunityID || InitData.UserType == 0 )
                        {
                            // The donation button needs two conditions: the user either belongs to
                            // the viewed community or has UserType 0, and the community has
                            // getdonation set.
                            if (InitData.getdonation)
                            {
                                ToolbarItem btn_donation = new ToolbarItem();
                                btn_donation.IconImageSource = ImageSource.FromResource("Community.Images.icon_toolbar_donation.png");
                                btn_donation.Text = "Donation";
                                btn_donation.Clicked += ToolBarDonation_Clicked;

                                this.ToolbarItems.Add(btn_donation);

                            }
                        }

                        // Set even when no button was added, so the toolbar decision is made only
                        // on the first successful load.
                        LoadToolBar = true;
                    }

                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Posts personid and communityid in the query string and binds the first returned
        /// community's dashboard list to the collection view. ReloadDashboard is cleared only after
        /// a successful bind, so a failed or empty response leaves it set and the next Appearing
        /// tries again.
        /// </summary>
        private async void LoadDashboard()
        {
            try
            {

                HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "community/getdashboard?personid=" + InitData.LoginID.ToString() + "&communityid="+ InitData.mCommunityID.ToString(),"POST");
                var responeJsonText = await response.Content.ReadAsStringAsync();

                ObservableCollection<ModelCommunity> modelcommunity = new ObservableCollection<ModelCommunity>(JsonConvert.DeserializeObject<List<ModelCommunity>>(responeJsonText));

                if (modelcommunity.Count > 0)
                {
                    ModelCommunity modelcommunitydata = modelcommunity.FirstOrDefault();
                    // bind to dashboard
                    CollectionDashboard = new ObservableCollection<ModelDashboard>(modelcommunitydata.dashboard);

                    CollectionView_Dashboard.ItemsSource = CollectionDashboard;


                    InitData.ReloadDashboard = false;

                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Fetches a share message template for the user and fills the {appname}, {storeurl},
        /// {sendername} and {sendermobile} placeholders from InitData. It then opens the system
        /// share sheet. storeurl holds whatever LoadTitles last stored. The overlay is hidden
        /// before the sheet opens and again at the end, which also covers the empty and failure
        /// paths.
        /// </summary>
        private async void ShareApps()
        {
            overlay.IsVisible = true;
            //GetShareApps

            try
            {
                HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "community/GetShareApps?personid=" + InitData.LoginID.ToString(), "POST");
                var responeJsonText = await response.Content.ReadAsStringAsync();

                ObservableCollection<ShareAppMsg> mshareapp = new ObservableCollection<ShareAppMsg>(JsonConvert.DeserializeObject<List<ShareAppMsg>>(responeJsonText));

                if (mshareapp.Count > 0)
                {
                    var sharemsg = mshareapp.FirstOrDefault().msg;

                    sharemsg = sharemsg.Replace("{appname}", InitData.sharelinktitle);
                    sharemsg = sharemsg.Replace("{storeurl}", InitData.storeurl);
                    sharemsg = sharemsg.Replace("{sendername}", InitData.UserName);
                    sharemsg = sharemsg.Replace("{sendermobile}", "+" + InitData.CountryCode + InitData.MobileNo);

                    overlay.IsVisible = false;

                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Text = sharemsg
                    });

                }
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Opens the scanner for this page and combines a new callback into ResultFromQR with +,
        /// which keeps any handlers already attached. A scan with an empty type is ignored, and an
        /// exception raised while starting the dispatch is shown in an alert.
        /// </summary>
        private void QRScan_Clicked()
        {
            QRScanner qr = new QRScanner(this, InitData.AppAsemblyName, true);
            qr.ResultFromQR = qr.ResultFromQR + ((qrtype, qrcode) =>
            {
                try
                {
                    if (qrtype != "")
                    {
                        SetQRCommands(qrtype, qrcode);
                    }
                }
                catch (Exception ex)
                {
                    this.DisplayAlert("Error", ex.Message, AppResources.Resources.BTNClose);
                }
            });

        }

        /// <summary>
        /// Routes a scan by its type. PROFILEID and MEETINGID are matched without regard to case
        /// through ToUpper, while Invitation and EventPresent must match exactly. A non-numeric
        /// code for the numeric types throws in int.Parse, the outer catch swallows it, and nothing
        /// happens.
        /// </summary>
        private async void SetQRCommands(string qrtype, string qrcode)
        {

            try
            {
                string webresult = "";
                if (qrtype.ToUpper() == "PROFILEID")
                {
                    int neighbourid = int.Parse(qrcode.ToString());

                    this.Title = "";

                    await Navigation.PushAsync(new PersonDetails(neighbourid, "QRCODE", true, 0));
                }
                // Posts attendance with bypassrule False and shows the server's reply text as it
                // is; an empty reply or a failed call shows nothing.
                if (qrtype.ToUpper() == "MEETINGID")
                {
                    string meetingid = qrcode.ToString();

                    overlay.IsVisible = true;
                    try
                    {
                        var content = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                            new KeyValuePair<string, string>("meetingid", meetingid),
                            new KeyValuePair<string, string>("bypassrule", "False")
                        });
                        HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "meeting/addpresent", "POST", content);
                        webresult = await response.Content.ReadAsStringAsync();
                    }
                    catch (Exception)
                    {
                    }
                    overlay.IsVisible = false;

                    if (webresult != "")
                    {
                        await this.DisplayAlert("Information", webresult, "Ok");
                    }
                }

                // Loads the invitation for the event and stores its present id, person count and
                // per-person amount. It fills the panel labels and then shows centerview.
                if (qrtype == "Invitation")
                {
                    mEventID = int.Parse(qrcode.ToString());

                    overlay.IsVisible = true;
                    try
                    {
                        var content = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                            new KeyValuePair<string, string>("eventid", mEventID.ToString())
                         
                        });
                        HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "events/GetEventInvitation", "POST", content);
                        var responeJsonText = await response.Content.ReadAsStringAsync();

                        ObservableCollection<ModelGetEvent> modelUser = new ObservableCollection<ModelGetEvent>(JsonConvert.DeserializeObject<List<ModelGetEvent>>(responeJsonText));

                        ModelGetEvent usermodel = modelUser.FirstOrDefault();

                        // If the reply list is empty, usermodel is null and this line throws, so
                        // the catch leaves centerview hidden.
                        mPresentID = (int)usermodel.presentid;
                        mTotalPerson = usermodel.persons;
                        mAmountPerPax = usermodel.amountperpax;

                        lblAmountPerPerson.Text = string.Format("{0:#####.#0}", usermodel.amountperpax);
                        EventNotes.Text = usermodel.notes;
                        noofpersons.Text = " / " + mTotalPerson.ToString();

                        // The pay stack appears only for a positive per-person amount; an amount
                        // of zero hides it.
                        if (usermodel.amountperpax > 0)
                        {
                            STK_Pay.IsVisible = true;
                        }
                        else
                        {
                            STK_Pay.IsVisible = false;
                        }

                        centerview.IsVisible = true;
                    }
                    catch (Exception)
                    {
                    }
                    overlay.IsVisible = false;
                }

                // EventPresent only records the event id in mEventID; no request or screen change
                // follows in this method.
                if (qrtype == "EventPresent")
                {
                    mEventID = int.Parse(qrcode.ToString());

                }

            }
            catch (Exception)
            {
            }
        }




        /// <summary>
        /// Replaces the whole app main page with the update page, the same target as the
        /// forced-update branch in _Appring.
        /// </summary>
        private void ToolBarUpdate_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new UpdateAppsRequired(InitData.StoreVersion);
        }
        /// <summary>
        /// Pushes the donation page onto the current navigation stack; the push is started but not
        /// awaited.
        /// </summary>
        private void ToolBarDonation_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Donation());
        }

        private void ToolBarMessage_Clicked(object sender, EventArgs e)
        {
        }


        /// <summary>
        /// Hides the invitation panel shown by the Invitation QR branch; the stored event fields
        /// keep their values.
        /// </summary>
        private void EventClose_Clicked(object sender, EventArgs e)
        {
            centerview.IsVisible = false;
        }
    }
}
