/*
 * Runs a dashboard page that, each time it appears, reads the logged-in member from
 * SessionManager, fills the greeting and contact labels, registers push notifications and loads a
 * profile picture. It then starts or stops background location from the member's flags, and asks
 * the server for a live-location status that sets an icon and a toast. Quick-menu taps go through
 * bindthings, which matches the tapped label against localized resource strings and pushes the
 * matching page. A person-count entry computes a total amount, and the submit button fetches event
 * notes and event details, then calls DashBoardPageModel actions chosen by "Y" flags. State is
 * shared through statics such as SessionManager.Get_LoginData.Data[0] and GlobalConstants flags
 * like Get_Is_MapON and Force_Live_Location, and most handlers index Data[0] without a guard,
 * relying on their catch blocks.
 */
using Community.AppResources;
using Community.Models;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Plugin.Screenshot;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashBoard : ContentPage
    {
        /// <summary>
        /// JSON of the member's categories, written by the search case in bindthings just before it
        /// is handed to EventAdvancedSearch.
        /// </summary>
        string SearchDataByCategory = string.Empty;
        public DashBoard()
        {
            InitializeComponent();
            // Clears the shared static token before subscribing, so Token_App only holds a value
            // delivered by a later refresh event.
            FirebasePushNotificationManager.Token_App = "";
            CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
        }

        /// <summary>
        /// Stores the refreshed push token in the static Token_App, where other code reading
        /// FirebasePushNotificationManager can pick it up.
        /// </summary>
        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            // The clear is overwritten at once, so the net effect is that Token_App equals
            // e.Token, including null if the event carries none.
            FirebasePushNotificationManager.Token_App = "";
            FirebasePushNotificationManager.Token_App = e.Token;
            Console.WriteLine("Token Ref");
        }

        /// <summary>
        /// Returns without waiting for the dashboard work: the block is queued through Task.Run and
        /// then marshalled back to the main thread, because it writes to UI controls.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                #region DashBoard
                // Exceptions thrown inside the queued block surface after OnAppearing has
                // returned, so only the inner catch sees them; the outer catch only covers
                // base.OnAppearing and the scheduling.
                Task.Run(async () =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        try
                        {
                        // Yields for 300 ms on the main thread without blocking it, before any
                        // session data is read.
                        await Task.Delay(300);
                        // With no login data nothing below runs, and the logged-in stack keeps
                        // whatever visibility the XAML gives it.
                        if (SessionManager.Get_LoginData != null)
                        {
                            // Registration uses the first notification-settings entry; an empty
                            // settings list throws on index 0, and the inner catch then skips
                            // every later step of this block.
                            if (GlobalUserDataSettings.GetNotificationSettings != null)
                            { await FirebasePushNotificationManager.OnRegister(SessionManager.Get_LoginData.Data[0].MemberID, "custom_tag_goes_here", GlobalUserDataSettings.GetNotificationSettings[0].EventNotificationON, GlobalUserDataSettings.GetNotificationSettings[0].NotificationON); }
                            STK_LoggedDetails.IsVisible = true;
                            LoggedName.Text = SessionManager.Get_LoginData.Data[0].MemberName;
                            LoggedMobile.Text = SessionManager.Get_LoginData.Data[0].CountryCode + " " + SessionManager.Get_LoginData.Data[0].MobileNumber;
                            MyCommunity.Text = SessionManager.Get_LoginData.Data[0].CommunityName;
                            // Picks the greeting from the ShowInfo code: "W", "H" and "Hi" map to
                            // their own texts, and any other value, including null, falls to the
                            // default text.
                            switch (SessionManager.Get_LoginData.Data[0].ShowInfo)
                            {
                                case "W":
                                    WelComeTitle.Text = AppResources.Resources.WelcomeText;
                                    break;
                                case "H":
                                    WelComeTitle.Text = AppResources.Resources.HelloText;
                                    break;
                                case "Hi":
                                    WelComeTitle.Text = AppResources.Resources.HiText;
                                    break;
                                default:
                                    WelComeTitle.Text = AppResources.Resources.YourText;
                                    break;
                            }
                            // The native assembly lookup runs only while no assembly id is stored,
                            // using the stored GlobalConstants coordinates rather than a fresh
                            // fix.
                            if (string.IsNullOrEmpty(SessionManager.Get_AssemblyID))
                            { await DependencyService.Get<INativeInterface>().GetAssemblyID(SessionManager.Get_LoginData.Data[0].MemberID, SessionManager.Get_LoginData.Data[0].MemberTypeID, GlobalConstants.Get_Latitude, GlobalConstants.Get_Longitude); }
                                        // Both this call and the next one write
                                        // ImgMyFamily.Source, so the picture left on screen is the
                                        // one set by GetProfileImage below, unless that call
                                        // fails.
                                        await BindMyFamilyImage().ConfigureAwait(true);
                            await GetProfileImage(SessionManager.Get_LoginData.Data[0].TeluguImage, SessionManager.Get_LoginData.Data[0].ImageURL);
                            // Where the cross-platform foreground service is unsupported, the
                            // native service is started instead and the map flags below are not
                            // checked.
                            if (!CrossAppForegroundService.IsSupported) { await DependencyService.Get<INativeInterface>().NativeCallAppForgroundService(); }
                            else
                            {
                                // ToUpper makes the flag check case-insensitive; a null flag
                                // throws here and the inner catch ends the block.
                                if (SessionManager.Get_LoginData.Data[0].ChckMapLocationOnOff.ToUpper() == "Y")
                                {
                                    // When the map is already on, the greeting is replaced by the
                                    // stored user name; otherwise background tracking is
                                    // restarted, and only when GPSNotification is "Y".
                                    if (GlobalConstants.Get_Is_MapON)
                                    {
                                        STK_WelComeTitle.IsVisible = true;
                                        WelComeTitle.Text = GlobalConstants.Get_UserName;
                                    }
                                    else
                                    {
                                        if (SessionManager.Get_LoginData.Data[0].GPSNotification.ToUpper()=="Y")
                                        {
                                            CrossAppForegroundService.IntervalStart();
                                            // Stop is issued before start so tracking begins from
                                            // a stopped state; neither native call is awaited, so
                                            // their order of completion is not enforced.
                                            _ = DependencyService.Get<INativeInterface>().StopMapBGLocation();
                                            _ = DependencyService.Get<INativeInterface>().StartMapBGLocation();
                                        }
                                        
                                    }
                                }
                                else { _ = DependencyService.Get<INativeInterface>().StopMapBGLocation(); }
                            }
                            // Passes the first MapLiveLocationDBModel entry, so login data without
                            // such an entry throws here and is logged by the inner catch.
                            await MapLiveLocationStatus(SessionManager.Get_LoginData.Data[0].MemberID, SessionManager.Get_LoginData.Data[0].MapLiveLocationDBModel[0].APIKeyName, SessionManager.Get_LoginData.Data[0].MapLiveLocationDBModel[0].UM_ShareLocation, SessionManager.Get_LoginData.Data[0].NotificationToken).ConfigureAwait(true);
                        }
                        }
                        catch (Exception ex) { Console.WriteLine($"{ex.Message} - {ex.StackTrace}"); }
                    });
                });             
                #endregion
            }
            catch (Exception ex) { Console.WriteLine($"{ex.Message} - {ex.StackTrace}"); }
        }
        #region DashBoardLoader
        /// <summary>
        /// Uses the locally stored member picture only when the SQLite store holds exactly one row
        /// and its MemberID matches the logged-in member. Every other case (null list, zero or
        /// several rows, another member, or any exception) falls back to GetProfileImage with the
        /// session's image fields; for example, two stored rows lead straight to the fallback.
        /// </summary>
        public async Task BindMyFamilyImage()
        {
            List<Community.Data.LoginMemberInfo> data = null;
            try
            {
                var db = new Community.Data.SqlLiteMemberDataDB();
                data = await db.GetMemberAsync();
                if (data != null)
                {
                    if (data.Count == 1)
                    {
                        if (data[0].MemberID == SessionManager.Get_LoginData.Data[0].MemberID)
                        {
                            // Bundled placeholder used when the stored row has no image name.
                            string ImageURL = "person_male_online.png"; //male
                            string Image = data[0].ImageURL;
                            // A non-empty stored image name is resolved by the native GetBitImage,
                            // together with the session's TeluguImage flag.
                            if (!string.IsNullOrEmpty(Image))
                            { ImgMyFamily.Source = await DependencyService.Get<INativeInterface>().GetBitImage(SessionManager.Get_LoginData.Data[0].TeluguImage, Image); }
                            else
                            {
                                Stream streamSource; ImageSource imageSource;
                                // The placeholder stream is fetched once here, and the FromStream
                                // factory below returns this same stream object whenever it is
                                // called.
                                streamSource = await ImageService.GetImageValue(ImageURL);
                                imageSource = ImageSource.FromStream(() => streamSource);
                                ImgMyFamily.Source = imageSource;
                            }
                        }
                        else { await GetProfileImage(SessionManager.Get_LoginData.Data[0].TeluguImage, SessionManager.Get_LoginData.Data[0].ImageURL); }
                    }
                    else { await GetProfileImage(SessionManager.Get_LoginData.Data[0].TeluguImage, SessionManager.Get_LoginData.Data[0].ImageURL); }
                }
                else { await GetProfileImage(SessionManager.Get_LoginData.Data[0].TeluguImage, SessionManager.Get_LoginData.Data[0].ImageURL); }
            }
            catch (Exception){ await GetProfileImage(SessionManager.Get_LoginData.Data[0].TeluguImage, SessionManager.Get_LoginData.Data[0].ImageURL); }
        }

        /// <summary>
        /// Builds a remote image URI by appending the image name to one of two base paths, chosen
        /// by IsTelgu compared case-insensitively with "Y". For example, IsTelgu "y" and Image
        /// "a.jpg" give AssemblyConstants.ImageAPIPathTel + "a.jpg". A null IsTelgu throws on
        /// ToUpper, and the catch logs it and leaves the current picture unchanged.
        /// </summary>
        public async Task GetProfileImage(string IsTelgu, string Image)
        {
            String ImageURL;
            try
            {
                if (IsTelgu.ToUpper() == "Y") { ImageURL = AssemblyConstants.ImageAPIPathTel; } else { ImageURL = AssemblyConstants.ImageAPIPath; }
                // An empty or null image name shows the bundled placeholder instead of building a
                // URI.
                if (!string.IsNullOrEmpty(Image))
                { ImgMyFamily.Source = ImageSource.FromUri(new Uri(ImageURL + Image)); }
                else
                {
                    Stream streamSource; ImageSource imageSource;
                    streamSource = await ImageService.GetImageValue("person_male_online.png"); //male
                    imageSource = ImageSource.FromStream(() => streamSource);
                    ImgMyFamily.Source = imageSource;
                }
            }
            catch (Exception ex){ Console.WriteLine($"{ex.Message} - {ex.StackTrace}"); }
        }

        /// <summary>
        /// Routes a quick-menu label to a page. Each case guard trims and lowercases both the label
        /// and a localized resource string, so matching follows the app's current language
        /// resources rather than fixed text. A null Text throws on Trim, which the calling
        /// selection handler catches. The first guard that matches wins, so two resources with the
        /// same text would both route to the earlier case.
        /// </summary>
        private async Task bindthings(string Text, int Index)
        {
            switch (Text.Trim())
            {
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.BTNNew.Trim().ToLower():
                    // When offline records are waiting, the member is asked whether to sync first:
                    // yes opens OffLineDataSync, no opens the posting page; with nothing pending
                    // the posting page opens directly.
                    if (SessionManager.Gettotalofflinedata > 0)
                    { var answer = await Application.Current.MainPage.DisplayAlert(AlertMessage.SyncAlertMessage, AlertMessage.SyncAlertContent, AlertMessage.YesText, AlertMessage.NoText); if (answer) { await Navigation.PushAsync(new OffLineDataSync()); } else { await Navigation.PushAsync(new NewPostingTabPage(AssemblyConstants.ActionListed)); } }
                    else { await Navigation.PushAsync(new NewPostingTabPage(AssemblyConstants.ActionListed)); }
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.BTNMyPosts.Trim().ToLower():
                    await Navigation.PushAsync(new PostedDetailsTabPage());
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.BTNAttended.Trim().ToLower():
                    await Navigation.PushAsync(new AttendedTabPage());
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.BTNSearch.Trim().ToLower():
                    // Search only opens when an assembly id is present and the member has at least
                    // one category; otherwise the tap does nothing. An empty assembly id string
                    // still passes this null check.
                    if (SessionManager.Get_AssemblyID != null)
                    {
                        if (SessionManager.Get_LoginData.Data[0].Category.Count > 0)
                        {
                            // Stores the serialized category list in the field and passes it to
                            // the search page with the mode string "D".
                            SearchDataByCategory = JsonConvert.SerializeObject(SessionManager.Get_LoginData.Data[0].Category);
                            await Navigation.PushAsync(new EventAdvancedSearch(SearchDataByCategory, "D"));
                        }
                    }
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.BTNMylocation.Trim().ToLower():
                    await Navigation.PushAsync(new MapPage());
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.BTNMyRegFamily.Trim().ToLower():  
                    await Navigation.PushAsync(new ProfileDetails(2));
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.BTNPreview.Trim().ToLower():
                    // The theme is read before the screenshot is taken, and both the theme and the
                    // string returned by the save are handed to the next page.
                    Xamarin.Essentials.AppTheme Theme = AppInfo.RequestedTheme;
                    string response_achievements = await CrossScreenshot.Current.CaptureAndSaveAsync();
                    var image = response_achievements;
                    await Navigation.PushAsync(new QrCodeTechnician(Theme, image));                                        
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.MenuRateNReviewApp.Trim().ToLower():  
                    // Shows an alert built by joining two resource strings and the
                    // under-construction message with a space symbol.
                    UserDialogs.Instance.Alert(AppResources.Resources.LoginResources + AppResources.Resources.SpaceSymbol + AlertMessage.UnderConstruction);
                    break;
                case string Buildvalue when Text.Trim().ToLower() == AppResources.Resources.MenuRateNReview.Trim().ToLower():                
                    await Task.Delay(100);
                    var menuPage = new MenuPage();
                    // Replaces the application's main page with a master-detail page instead of
                    // pushing, so the current navigation stack is discarded.
                    Application.Current.MainPage = new MasterDetailPage { Master = menuPage, Detail = new NavigationPage(new MenuViewList()) };
                    break;
                // Labels that match no case just wait 100 ms and navigate nowhere.
                default:
                    await Task.Delay(100);
                    break;
            }
        }
        #endregion

        #region CommonEvents
        /// <summary>
        /// Handles a quick-menu selection by first checking whether the centerview overlay is
        /// showing. When it is hidden, a selected item is routed through bindthings under a loading
        /// dialog; when it is visible, only the item with Index 2 closes it and opens Home, and any
        /// other item shows the close alert. An empty CurrentSelection, or an item that is not a
        /// QuickMenuList (which makes data null), throws and the exception is sent to Crashlytics.
        /// </summary>
        private async void CollectionView_Dashboard_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var data = e.CurrentSelection[0] as QuickMenuList;
                if (centerview.IsVisible == false)
                {
                    if (data.isSelected == true)
                    {
                        // The using block disposes the loading dialog when routing ends, and
                        // HideLoading after it runs even when the item was not selected.
                        using (UserDialogs.Instance.Loading(AlertMessage.LoadingText, null, null, true, MaskType.Gradient))
                        {
                            // The 2000 ms delay runs after navigation has been awaited, keeping
                            // the loader up for two more seconds before it is disposed.
                            await bindthings(data.MenuName, data.Index); await Task.Delay(2000);
                        }
                    } UserDialogs.Instance.HideLoading();
                }
                else { if (data.Index == 2) { centerview.IsVisible = false; await Navigation.PushAsync(new Home()); } else { UserDialogs.Instance.Alert(AlertMessage.CloseAlertMessage); } }
            }
            catch (Exception ex) { FirebaseCrashlytics.Instance.CrashLog(ex); }
        }
        #endregion

        #region MapLiveLocationStatus
        /// <summary>
        /// Refreshes the live-location indicator while a spinner replaces the icon. With a location
        /// fix, it reports the member's assembly; if the map is on, it also posts the position and
        /// address and prepares a toast from the reply, and otherwise it re-checks permissions to
        /// turn background tracking on or off. Unless Force_Live_Location is set, it then asks the
        /// server for a status and sets the icon from the reply. Without a fix, the icon comes from
        /// SubScore instead. A session-expired reply returns early, which skips the line restoring
        /// the icon, so the spinner stays visible.
        /// </summary>
        private async Task MapLiveLocationStatus(int MemberID, string APIKeyName, string ShareLocation, string NotificationToken)
        {
            try
            {
                ImgLiveLocation.IsVisible = false; CurrLocationWait.IsVisible = true;
                string apikey;
                // Chooses the API key from the remote configuration's Properties string. A value
                // shorter than 9 characters is used directly. A longer value is compared by its
                // first 8 characters against the configured keyValue in upper case: a match takes
                // the geocoding key from settings, and no match uses the whole string. With no
                // config, the lifted comparison is false, the prefix is null and apikey ends up
                // null.
                var config = await AppCenter_Bootstrap.RemoteConfig_Bootstrap.GetConfigAsync(); string key_indicator = null;
                if (config?.Properties?.ToUpper().Length < 9) { apikey = config?.Properties; }
                else
                {
                    key_indicator = config?.Properties?.Substring(0, 8);
                    if (key_indicator == GlobalConstants.Get_Settings.Data.appCenterSettings.remoteConfiguration.keyValue.ToUpper())
                    { apikey = GlobalConstants.Get_Settings.Data.geoCoding.APIKeyValue; } else { apikey = config?.Properties; }
                }                
                // SubScore is "2" when ShareLocation is "N" in any case and "3" otherwise, and is
                // only used to name the icon when no fix is obtained; a null ShareLocation throws
                // here.
                string SubScore = ShareLocation.ToUpper() == "N" ? "2" : "3";
                string motiondata = string.Empty;
                string headerText = string.Empty, bodyText = string.Empty, alerttype = string.Empty;
                try
                {
                    // Requests a low-accuracy fix with a 10-second timeout; the token source is
                    // not cancelled in this method, so the timeout is what bounds the wait.
                    var request = new GeolocationRequest(GeolocationAccuracy.Low, TimeSpan.FromSeconds(10)); CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(); var location = await Geolocation.GetLocationAsync(request, cancellationTokenSource.Token);
                    if (location != null)
                    {
                        // Reports the fix to the native assembly lookup as string coordinates,
                        // together with the stored database assembly id.
                        await DependencyService.Get<INativeInterface>().GetMemberAssembly(MemberID, GlobalConstants.Get_DBAssemblyID, location.Latitude.ToString(), location.Longitude.ToString());
                        // The position is posted only while the map is on, and the shared
                        // latitude, longitude and address statics are updated first so other pages
                        // see the same values.
                        if (GlobalConstants.Get_Is_MapON)
                        {
                            GlobalConstants.Get_Latitude = location.Latitude.ToString(); GlobalConstants.Get_Longtitude = location.Longitude.ToString();
                            string Get_Address = await this.Get_My_Geocode(location, apikey);
                            GlobalConstants.Get_Address = Get_Address;
                                // Location record for the save endpoint, sent as a non-punch entry
                                // with punch id 0 and the member as creator.
                                AssemblyLocation assemblyLocation = new AssemblyLocation
                                {
                                    AssemblyID = GlobalConstants.Get_DBAssemblyID,
                                    AssemblyPunchID = 0,
                                    MemberID = MemberID,
                                    Latitude = location.Latitude.ToString(),
                                    Longitude = location.Longitude.ToString(),
                                    Address = Get_Address,
                                    Comments = string.Empty,
                                    CreatedBy = MemberID,
                                    Punch = "NO"
                                };
                                // A new HttpClient is created for this post and the record is sent
                                // as UTF-8 JSON to mAPIUrlPath + SaveAssemblyLocation.
                                HttpClient postclient = new HttpClient(); string API_URI;
                                API_URI = AssemblyConstants.mAPIUrlPath + AssemblyConstants.SaveAssemblyLocation;
                                string json = JsonConvert.SerializeObject(assemblyLocation);
                                HttpContent c = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                                var response = await postclient.PostAsync(API_URI, c);
                                // A non-success HTTP status leaves the toast texts empty, so this
                                // branch adds no toast later.
                                if (response.IsSuccessStatusCode)
                                {
                                    var contents = response.Content;
                                    string _response = await response.Content.ReadAsStringAsync();
                                    GeneralResult Get_responseData = Newtonsoft.Json.JsonConvert.DeserializeObject<GeneralResult>(_response);
                                    // Success needs both the Status literal exactly as written and
                                    // a Message equal to SuccessStatus.
                                    if (Get_responseData.Status == "Sucess" && Get_responseData.Message == AssemblyConstants.SuccessStatus)
                                    {
                                        motiondata = AssemblyConstants.onmoving;
                                        // With ShowAnimation "A", the walking animation is chosen
                                        // only when walking is true and in-vehicle is false, and
                                        // any other mix chooses moving. Without "A", no animation
                                        // is attached; both paths use the same info toast text.
                                        if (SessionManager.Get_LoginData.Data[0].ShowAnimation == "A")
                                        {
                                            if (GlobalConstants.Get_Is_Walking == true && GlobalConstants.Get_Is_InMovingVehicle == false) { motiondata = AssemblyConstants.onwalking; } else { motiondata = AssemblyConstants.onmoving; } headerText = AppResources.Resources.LocMapsButton; bodyText = AppResources.Resources.LocMapTitle; alerttype = ToastMessageTypes.Info;
                                        }
                                        else { motiondata = null; headerText = AppResources.Resources.LocMapsButton; bodyText = AppResources.Resources.LocMapTitle; alerttype = ToastMessageTypes.Info; }
                                    }
                                    else
                                    {
                                        // On a failed reply the toast is cleared and the message
                                        // is checked: an exact RestartActivity match and a
                                        // DeactivateActivity substring each broadcast through
                                        // MessagingCenter, and both can fire. A null Message
                                        // throws on Contains and is caught below.
                                        headerText = string.Empty; bodyText = string.Empty; alerttype = string.Empty;
                                        if (Get_responseData.Message == AssemblyConstants.RestartActivity) { MessagingCenter.Send(this, DependencyConstants.RestartActivity); }
                                        if (Get_responseData.Message.Contains(AssemblyConstants.DeactivateActivity)){ MessagingCenter.Send(this, DependencyConstants.DeactivateActivity); }

                                        // A session-expired reply leaves the whole method
                                        // immediately, skipping the status lookup, the toast and
                                        // the icon restore.
                                        if (Get_responseData.Message.Contains("Session Expired"))
                                        {
                                            return;
                                        }
                                    }
                                }
                          }
                        else
                        {
                            // With the map off, tracking is switched on only when the member flag
                            // is "Y" and all permissions are granted; either failure stops the
                            // interval, marks the map off and prepares an error toast.
                            if (SessionManager.Get_LoginData.Data[0].ChckMapLocationOnOff.ToUpper() == "Y")
                            {
                                BaseViewModel baseView = new BaseViewModel();
                                if (await baseView.AllPermissions())
                                {
                                    CrossAppForegroundService.IntervalStart();
                                    // As in OnAppearing, stop precedes start, and neither native
                                    // call is awaited.
                                    _ = DependencyService.Get<INativeInterface>().StopMapBGLocation();
                                    _ = DependencyService.Get<INativeInterface>().StartMapBGLocation();

                                    GlobalConstants.Get_Is_MapON = true; 
                                    headerText = AppResources.Resources.LocMapsButtonOn; bodyText = AppResources.Resources.LocMapTitleOn; alerttype = ToastMessageTypes.Info;
                                }
                                else { CrossAppForegroundService.IntervalStop(); GlobalConstants.Get_Is_MapON = false; headerText = AppResources.Resources.LocMapsButtonOff; bodyText = AppResources.Resources.LocMapTitleOff; alerttype = ToastMessageTypes.Error; }
                            }
                            else { CrossAppForegroundService.IntervalStop(); GlobalConstants.Get_Is_MapON = false; headerText = AppResources.Resources.LocMapsButtonOff; bodyText = AppResources.Resources.LocMapTitleOff; alerttype = ToastMessageTypes.Error; }
                        }
                        // The server status lookup is skipped while Force_Live_Location is true,
                        // leaving the icon as it was.
                        if (GlobalConstants.Force_Live_Location == false)
                        {
                            AssemblyID closeAssemblyID = new AssemblyID(); MyCloseAssemblyResult closeAssemblyResult;
                            closeAssemblyID.AssemblyID = GlobalConstants.Get_DBAssemblyID;
                            closeAssemblyID.MemberID = MemberID;
                            closeAssemblyID.DeviceType = AuthConstants.Assembly_DeviceType;
                                // Another new HttpClient posts the assembly, member and device
                                // type as JSON to mAPIUrlPath + GetMemberLiveLocationStatus.
                                HttpClient postclient = new HttpClient(); string API_URI; API_URI = AssemblyConstants.mAPIUrlPath + AssemblyConstants.GetMemberLiveLocationStatus; string json = JsonConvert.SerializeObject(closeAssemblyID);
                            HttpContent c = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                            var response = await postclient.PostAsync(API_URI, c);
                            if (response.IsSuccessStatusCode)
                            {
                                var contents = response.Content;
                                string _response = await response.Content.ReadAsStringAsync();
                                closeAssemblyResult = Newtonsoft.Json.JsonConvert.DeserializeObject<MyCloseAssemblyResult>(_response);
                                // The icon file name is built from the reply message, for example
                                // Message "3" gives "status_3.png".
                                if (closeAssemblyResult.Status == "Sucess") { ImgLiveLocation.Source = "status_" + closeAssemblyResult.Message + ".png"; }
                                else
                                { 
                                    // Same broadcast and session-expired handling as the save
                                    // reply; an expired session returns before the toast and the
                                    // icon restore.
                                    if (closeAssemblyResult.Message == AssemblyConstants.RestartActivity) { MessagingCenter.Send(this, DependencyConstants.RestartActivity); }
                                    if (closeAssemblyResult.Message.Contains(AssemblyConstants.DeactivateActivity)) { MessagingCenter.Send(this, DependencyConstants.DeactivateActivity); }
                                    if (closeAssemblyResult.Message.Contains("Session Expired"))
                                    {
                                        return;
                                    }
                                }
                            }
                            else { ImgLiveLocation.Source = "person_male_online.png"; }
                        }
                        // In animation mode "A", the icon chosen above is cleared afterwards, so
                        // only the toast animation indicates status.
                        if (SessionManager.Get_LoginData.Data[0].ShowAnimation == "A") { ImgLiveLocation.Source = null; }
                        // With the map on in mode "A", the motion animation is dropped and the
                        // toast appears without it.
                        if (GlobalConstants.Get_Is_MapON) { if (SessionManager.Get_LoginData.Data[0].ShowAnimation == "A") { motiondata = null; } }
                        // A toast is shown only when some branch set a header, so a failed save
                        // reply with no later header shows nothing.
                        if (!string.IsNullOrWhiteSpace(headerText)) { this.ShowToast(headerText, bodyText, alerttype, motiondata, TimeSpan.FromSeconds(2)); }
                    }
                    else
                    {
                        // Without a fix, and unless live location is forced, the icon comes from
                        // SubScore and an info toast is always shown.
                        if (GlobalConstants.Force_Live_Location == false)
                        {
                            if (SessionManager.Get_LoginData.Data[0].ShowAnimation == "A")
                            {
                                // In mode "A", SubScore "3" picks "status_3.gif", while "2" keeps
                                // the static "status_2.png".
                                if (SubScore != "2") { ImgLiveLocation.Source = "status_" + SubScore + ".gif"; } else { ImgLiveLocation.Source = "status_" + SubScore + ".png"; }
                                motiondata = null; headerText = AppResources.Resources.LocMapsButton; bodyText = AppResources.Resources.LocMapTitle; alerttype = ToastMessageTypes.Info;
                            }
                            else
                            {
                                ImgLiveLocation.Source = "status_" + SubScore + ".png";
                                headerText = AppResources.Resources.LocMapsButton; bodyText = AppResources.Resources.LocMapTitle; alerttype = ToastMessageTypes.Info;
                            }

                            if (GlobalConstants.Get_Is_MapON) { if (SessionManager.Get_LoginData.Data[0].ShowAnimation == "A") { motiondata = null; } }
                            this.ShowToast(headerText, bodyText, alerttype, motiondata, TimeSpan.FromSeconds(2));
                        }
                    }
                    }
                    catch (HttpRequestException hre) { Console.WriteLine($"MapLiveLocationStatus : {hre.Message} - {hre.StackTrace}"); 
                }
                catch (Exception ex) { Console.WriteLine($"MapLiveLocationStatus : {ex.Message} - {ex.StackTrace}"); }
                // Restores the icon and hides the spinner once the inner work finishes or its
                // catches log an error; early returns do not reach this line.
                ImgLiveLocation.IsVisible = true; CurrLocationWait.IsVisible = false;
            }
            catch (HttpRequestException hre) { Console.WriteLine($"MapLiveLocationStatus : {hre.Message} - {hre.StackTrace}"); }
            catch (Exception ex) { Console.WriteLine($"MapLiveLocationStatus : {ex.Message} - {ex.StackTrace}"); }
        }

        /// <summary>
        /// Reverse-geocodes the fix and joins the first placemark's parts with single spaces, in
        /// the order street number, street, sub-locality, locality, admin area, postal code and
        /// country. The joined text is always stored in Get_My_Place, but it is returned only when
        /// key is non-null; a null key returns null. An empty placemark result leaves placemark
        /// null, and the resulting exception reaches the caller's catch. Null parts still add their
        /// separators, so a missing street number gives a leading space.
        /// </summary>
        public async Task<string> Get_My_Geocode(Location geocode, string key)
        {
            string Get_Fulladdress = string.Empty;
            var placemarks = await Geocoding.GetPlacemarksAsync(geocode.Latitude, geocode.Longitude);
            var placemark = placemarks?.FirstOrDefault(); Get_Fulladdress = placemark.SubThoroughfare + " " + placemark.Thoroughfare + " " + placemark.SubLocality + " " + placemark.Locality + " " + placemark.AdminArea + " " + placemark.PostalCode + " " + placemark.CountryName;
            GlobalConstants.Get_My_Place = placemark.SubThoroughfare + " " + placemark.Thoroughfare + " " + placemark.SubLocality + " " + placemark.Locality + " " + placemark.AdminArea + " " + placemark.PostalCode + " " + placemark.CountryName;
            return key != null ? Get_Fulladdress : null;            
        }
        #endregion

        #region NoofpaxPayment
        /// <summary>
        /// Recomputes the total only when the entry holds more than one character and at least one
        /// comma. The comma-separated parts are summed with ToSafeInt, and the calculation is
        /// abandoned if any part is exactly "0". For example, "2,3" sums to 5 and calls
        /// CalculateAmount(5), "2,0" returns without updating, and "12" has no comma and is
        /// ignored.
        /// </summary>
        private void Noofpax_TextChanged(object sender, TextChangedEventArgs e)
        {
            var NumberofPax = e.NewTextValue;
            if (NumberofPax.Length > 1)
            {
                if (NumberofPax.Contains(","))
                {
                    var numperoflength = NumberofPax.Split(',');
                    var results = 0;
                    for (int i = 0; i < numperoflength.Length; i++) { if (numperoflength[i] != "0" || string.IsNullOrEmpty(numperoflength[i])) { results += numperoflength[i].ToSafeInt(); } else { return; } }
                    CalculateAmount(results);
                }
            }
        }

        /// <summary>
        /// Multiplies the per-person amount by the count, or uses 0 when the event has no set
        /// amount, and shows it with two decimals followed by the currency code. For example, 12.5
        /// × 5 displays "62.50" and then the code.
        /// </summary>
        public void CalculateAmount(int PersonCount)
        {
            decimal IndividualCost;
            if (SessionManager.Get_LoginData.Data[0].SetAmountForEvent) { IndividualCost = SessionManager.Get_LoginData.Data[0].AmountPerPerson; } else { IndividualCost = 0; }
            decimal amount = ((decimal)IndividualCost * PersonCount);
            string dp2 = $"{amount:0.00} {SessionManager.Get_LoginData.Data[0].CurrencyCode}";
            TotalAmount.Text = dp2;
        }
        #endregion

        #region EventSubmit
        /// <summary>
        /// Hiding centerview also changes how CollectionView_Dashboard_SelectionChanged routes the
        /// next tap.
        /// </summary>
        private void EventClose_Clicked(object sender, EventArgs e) { LeftPax.Text = "ence"; centerview.IsVisible = false; }

        /// <summary>
        /// Submits attendance for the entered person count after the member confirms. It fetches
        /// event notes keyed by the current title text, builds EventDetails from the first note and
        /// the session member, and requests event details. On isStatus "Y" it shows a success toast
        /// and runs DashBoardPageModel actions picked by the reply's flags. When the notes come
        /// back empty with an unauthorized status and an access key is stored, it refreshes the
        /// token and repeats the same sequence once.
        /// </summary>
        private async void EventSubmit_Clicked(object sender, EventArgs e)
        {
            LeftPax.Text = "encryptionclosetitle";
            // The count goes through ToSafeInt and then ToDefaultLong; zero or less shows an alert
            // that is not awaited, so the handler returns at once.
            if ((this.noofpersons.Text.ToSafeInt().ToDefaultLong()) > 0)
            {
                var answer = await UserDialogs.Instance.ConfirmAsync(AlertMessage.NewPostContent, AlertMessage.ConfirmText, AlertMessage.YesText, AlertMessage.NoText);
                if (answer)
                {
                    MyNotesPresented MyAttendenceList = new MyNotesPresented();
                    using (UserDialogs.Instance.Loading(AlertMessage.LoadingText, null, null, true, MaskType.Gradient))
                    {
                        try
                        {
                            EventNotesResponse EventNotesList = null;
                            // WelComeTitle.Text is passed as the first argument, and it holds
                            // either the greeting or the stored user name, depending on what
                            // OnAppearing set.
                            EventNotesList = await _dataServices.GetEventNotes(this.WelComeTitle.Text, realm: AppSettingsJson.RealmName, AuthConstants.ViewModelBaseUrl + AuthConstants.EventNotes);
                            if (EventNotesList != null)
                            {
                                // Only a non-empty notes list proceeds; an empty one falls through
                                // to the unauthorized retry branch.
                                if (EventNotesList.Data.Count > 0)
                                {
                                    MyAttendenceList = EventNotesList.Data[0];
                                    DashBoardPageModel dashBoardContent = new DashBoardPageModel();
                                    EventResponseModal eventResult = null;
                                    EventDetails eventDetails = new EventDetails();
                                    eventDetails.MemberID = SessionManager.Get_LoginData.Data[0].MemberID;
                                    eventDetails.UMID = SessionManager.Get_LoginData.Data[0].UMID;
                                    eventDetails.EventNotesID = MyAttendenceList.EN_ID;
                                    eventDetails.DeviceType = AuthConstants.Assembly_DeviceType;
                                    eventDetails.NoOfPax = noofpersons.Text.ToSafeInt().ToDefaultLong();

                                    eventResult = await _dataServices.GetCommunityEventDetails(this.WelComeTitle.Text, eventDetails, AuthConstants.ViewModelBaseUrl + AuthConstants.EventPlayerDetails);
                                    if (eventResult != null)
                                    {
                                        if (eventResult != null && eventResult.Data != null && eventResult.Data.Count > 0)
                                        {
                                            if (eventResult.Data[0].isStatus == "Y")
                                            {
                                                Application.Current.MainPage.ShowToast(ToastMessageTypes.Success, eventResult.Data[0].tootText, TimeSpan.FromSeconds(2));
                                                // PostPresentedForm runs only when both the mobile
                                                // and oracle flags are "Y", independently of the
                                                // calls that follow.
                                                if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y") { if (eventResult.Data[0].oraclePresentedNotesloaderUC == "Y") { await dashBoardContent.PostPresentedForm(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); } }
                                                // With all five card flags "Y", the combined call
                                                // runs; otherwise CallSpeech and CallSpreadWing are
                                                // each checked on their own. For example, mobile, WA
                                                // and WACard "Y" with RM "N" runs CallSpeech only.
                                                if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y" && eventResult.Data[0].cardPresentedWA == "Y" && eventResult.Data[0].cardPresentedWACard == "Y" && eventResult.Data[0].cardPresentedRM == "Y" && eventResult.Data[0].cardPresentedBO == "Y") { await dashBoardContent.CallSpeechAndSpreadWing(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); }
                                                else
                                                {
                                                    if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y" && eventResult.Data[0].cardPresentedWA == "Y" && eventResult.Data[0].cardPresentedWACard == "Y") { await dashBoardContent.CallSpeech(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); }
                                                    if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y" && eventResult.Data[0].cardPresentedRM == "Y" && eventResult.Data[0].cardPresentedBO == "Y") { await dashBoardContent.CallSpreadWing(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); }
                                                }
                                            }
                                            else { GlobalExceptionHandler(eventResult.Data[0].tootText); }
                                        }
                                    }
                                    else { GlobalExceptionHandler(AlertMessage.ContactUsText); }
                                    // Runs after the reply block whatever its outcome; a null
                                    // result or empty Data throws here and the catch sends it to
                                    // Crashlytics.
                                    lblMName.Text = eventResult.Data[0].MemberName.ToLower();
                                }
                                else
                                {
                                    // The retry happens only for an unauthorized status, a stored
                                    // access key and a non-empty refreshed token, and it is
                                    // attempted once.
                                    if (EventNotesList.Status == AuthConstants.UnauthorizedTxt)
                                    {
                                        if (Application.Current.Properties.ContainsKey(AuthConstants.AccessKey))
                                        {
                                            string Token = await SessionManager.GetResetAccessToken();
                                            if (!string.IsNullOrEmpty(Token))
                                            {
                                                EventNotesResponse EventNotesData = null;
                                                EventNotesData = await _dataServices.GetEventNotes(this.WelComeTitle.Text, realm: AppSettingsJson.RealmName, AuthConstants.ViewModelBaseUrl + AuthConstants.EventNotes);
                                                if (EventNotesData != null)
                                                {
                                                    if (EventNotesData.Data.Count > 0)
                                                    {
                                                        MyAttendenceList = EventNotesData.Data[0];
                                                        // Unlike the first pass, the retry shows
                                                        // SCR_Presented and sets the member name from the
                                                        // note before requesting details.
                                                        SCR_Presented.IsVisible = true; lblMName.Text = MyAttendenceList.MemberName.ToLower();
                                                        DashBoardPageModel dashBoardContent = new DashBoardPageModel();
                                                        EventResponseModal eventResult = null;
                                                        EventDetails eventDetails = new EventDetails();
                                                        eventDetails.MemberID = SessionManager.Get_LoginData.Data[0].MemberID;
                                                        eventDetails.UMID = SessionManager.Get_LoginData.Data[0].UMID;
                                                        eventDetails.EventNotesID = MyAttendenceList.EN_ID;
                                                        eventDetails.DeviceType = AuthConstants.Assembly_DeviceType;
                                                        eventDetails.NoOfPax = noofpersons.Text.ToSafeInt().ToDefaultLong();

                                                        eventResult = await _dataServices.GetCommunityEventDetails(this.WelComeTitle.Text, eventDetails, AuthConstants.ViewModelBaseUrl + AuthConstants.EventPlayerDetails);
                                                        if (eventResult != null)
                                                        {
                                                            if (eventResult != null && eventResult.Data != null && eventResult.Data.Count > 0)
                                                            {
                                                                if (eventResult.Data[0].isStatus == "Y")
                                                                {
                                                                    Application.Current.MainPage.ShowToast(ToastMessageTypes.Success, eventResult.Data[0].tootText, TimeSpan.FromSeconds(2));
                                                                    if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y") { if (eventResult.Data[0].oraclePresentedNotesloaderUC == "Y") { await dashBoardContent.PostPresentedForm(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); } }
                                                                    if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y" && eventResult.Data[0].cardPresentedWA == "Y" && eventResult.Data[0].cardPresentedWACard == "Y" && eventResult.Data[0].cardPresentedRM == "Y" && eventResult.Data[0].cardPresentedBO == "Y") { await dashBoardContent.CallSpeechAndSpreadWing(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); }
                                                                    else
                                                                    {
                                                                        if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y" && eventResult.Data[0].cardPresentedWA == "Y" && eventResult.Data[0].cardPresentedWACard == "Y") { await dashBoardContent.CallSpeech(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); }
                                                                        if (eventResult.Data[0].mobilePresentedNotesloaderUC == "Y" && eventResult.Data[0].cardPresentedRM == "Y" && eventResult.Data[0].cardPresentedBO == "Y") { await dashBoardContent.CallSpreadWing(WelComeTitle.Text, MyAttendenceList, eventResult.Data[0]); }
                                                                    }
                                                                }
                                                                else { GlobalExceptionHandler(eventResult.Data[0].tootText); }
                                                            }
                                                        }
                                                        else { GlobalExceptionHandler(AlertMessage.ContactUsText); }
                                                    }
                                                    else
                                                    {
                                                        // Error paths in the retry show the message of the
                                                        // first notes response, not the retried one.
                                                        GlobalExceptionHandler(EventNotesList.Message);
                                                    }
                                                }
                                                else { GlobalExceptionHandler(AlertMessage.ContactUsText); }
                                            }
                                            else
                                            {
                                                GlobalExceptionHandler(EventNotesList.Message);
                                            }
                                        }
                                        else
                                        {
                                            GlobalExceptionHandler(EventNotesList.Message);
                                        }
                                    }
                                    else { GlobalExceptionHandler(EventNotesList.Message); }
                                }
                            }
                            else { GlobalExceptionHandler(AlertMessage.ContactUsText); }                        
                        }
                        catch (Exception ex){ FirebaseCrashlytics.Instance.CrashLog(ex); }
                    }
                }
            }
            else { UserDialogs.Instance.AlertAsync(AlertMessage.SelectPersonCount, AlertMessage.AlertText, AlertMessage.OKText); }
        }
        #endregion

        #region BackButton
        /// <summary>
        /// Returns true on every platform, so default back navigation never happens on this page.
        /// On Android it asks for confirmation and quits the app on yes; the dialog is queued, so
        /// the method returns before the member answers.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    bool confirm = await Application.Current.MainPage.DisplayAlert(AlertMessage.AlertText, AppResources.Resources.MsgAndroidAlertBack, AppResources.Resources.YesText, AppResources.Resources.NoText);
                    if (confirm) { Application.Current.Quit(); }
                });
            } return true;
        }
        #endregion
    }
}
