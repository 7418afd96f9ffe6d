/*
 * Holds the app's session and configuration state in static fields, along with the helpers that
 * fill and use that state. OpenDashboard fetches the login record through GetDataFromHostUrl and
 * copies it into the statics. It then subscribes to push notifications, sets the UI culture and
 * replaces the main page. GetTheme works the same way, pulling theme values into application
 * resources and store-version fields. GetDataFromHostUrl is the shared HTTP gateway: on failure it
 * shows an error page and returns null, and each caller in this file checks for that null. The
 * remaining members handle translation, permission checks, endless location and advert loops, AES
 * string encryption and token verification.
 */
using Community.Models;
using Community.Services;
using Community.Views;
using Community.Views.Shopping;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Community
{


    /// <summary>
    /// Every member is static except MicrosoftTranslate, so that method alone needs an instance of
    /// the class.
    /// </summary>
    public class InitData
    {
        /// <summary>
        /// The executing assembly's simple name with a trailing dot; for example, an assembly named
        /// Community yields "Community.".
        /// </summary>
        public static string AppAsemblyName = Assembly.GetExecutingAssembly().GetName().Name + ".";
        public static string AppsIdentityName = "com.zaldazo.x22gam";        
        public static string PushNotificationGroup = "SYRALIO";
        /// <summary>
        /// Overwritten from the login record in OpenDashboard.
        /// </summary>
        public static bool notification = false;
        public static decimal AppsVersion;
        public static decimal StoreVersion;
        public static string iosappstoreid = "";
        public static bool AddsOnThisPage = false;
        public static string watemplate;
        public static string ProfileID;
        public static int FamilyID;
        public static int UserType;
        public static int Gender;
        public static string menuids;
        public static string CountryCode;
        public static string perpin;
        public static string MobileNo;
        public static string AlternateNo;
        public static string emailid;
        public static string storeurl;
        public static string sharelinktitle;
        public static bool allrelation;
        public static bool isgotra;


        //Servers
        public static string[] Servers = new string[] { "https://community00.example/", "https://community01.example/" };
        /// <summary>
        /// Index into Servers; it is read only once, when URL is initialised.
        /// </summary>
        public static int CurrentServer = 0;
        /// <summary>
        /// Computed once at type initialisation, so a later change to CurrentServer does not change
        /// URL unless URL is reassigned.
        /// </summary>
        public static string URL = Servers[CurrentServer];        
        /// <summary>
        /// Like EULAURL, this is concatenated from URL at type initialisation, so it keeps the
        /// first server even if URL is reassigned later.
        /// </summary>
        public static string HelpURL = URL + "help/";
        public static string ICardURL = "https://idcard.example/";
        public static string TranslateURL = "https://translate.googleapis.com/";


        public static string EULAURL = URL + "home/appeula";
        public static string AppsID;
        public static string UserName;
        public static int NativeID;
        public static string NativeName;
        /// <summary>
        /// When LoginID and mLoginID differ, OpenDashboard drops the device details and push token
        /// from the login request.
        /// </summary>
        public static int LoginID = 0;
        public static int mLoginID = 0;
        public static bool income_expense;
        public static bool getdonation;
        public static string mBloodGroup;
        public static string mOTP;
        /// <summary>
        /// DeviceName, DeviceVersion and FCMID are concatenated into the login URL without
        /// encoding, with a single space between name and version.
        /// </summary>
        public static string DeviceName;
        public static string DeviceVersion;
        public static string FCMID;
        /// <summary>
        /// Rewritten every 30 seconds by the GetCurrentLocation loop.
        /// </summary>
        public static bool isGPSAvailable = false;
        /// <summary>
        /// Filled from the login record's latitude and longitude in OpenDashboard.
        /// </summary>
        public static double resi_latitude = 0;
        public static double resi_longitude = 0;
        public static string AppName;
        public static string AppVersion;
        public static string AppLanguage;

        public static string YouTubeApiKey = "YOUTUBE_API_KEY";
        public static string YouTubeChannelID = "YOUTUBE_CHANNEL_ID";
        public static string YouTubePlayListID = "YOUTUBE_PLAYLIST_ID";
        public static string YouTubeLink;
        public static string YouTubeVideoURL = "https://www.youtube.com/watch?v={0}";
        
        public static int CommunityID = 0;
        /// <summary>
        /// Built in OpenDashboard as "name, alias" from the login record.
        /// </summary>
        public static string MyCommunityName = "";
        /// <summary>
        /// Set to the same value as CommunityID on each successful login load.
        /// </summary>
        public static int mCommunityID = 0;
        public static int CommunityGroup = 0;
        public static int CommunityGroupCounts = 0;
        public static string CommunityArea = "";
        public static string Communitylang;
        public static bool fullview = false;
        public static bool membershipfees = false;
        public static string merchantid = "";
        public static string merchantkey = "";
        public static string transactionurl = "";
        public static string transactionwebsite = "";
        public static string industrytype = "";
        public static string transactionstatusurl = "";
        public static string abouturl = "";
        public static string aboutappurl = "";

        public static int unreadmessages = 0;
        public static string DataScheme = "";
        /// <summary>
        /// Used as the password for key derivation in both Encrypt and Decrypt, so the two must see
        /// the same value or earlier ciphertexts will not decrypt.
        /// </summary>
        public static string EncryptionKey = "ENCRYPTION_KEY_PLACEHOLDER";
        public static string FCMCommand = "";
        public static bool IsResume = false;
        //Seller
        public static bool isseller = false;
        public static int BusinessID = 0;
        public static int count_notification = 0;
        public static int mEventID = 0;
        public static bool isLoad = true;
        /// <summary>
        /// Set to true by OpenDashboard just before it shows MainPage.
        /// </summary>
        public static bool ReloadDashboard = true;
        public static int UpdateRequired = 0;
        /// <summary>
        /// Filled from the theme record in GetTheme.
        /// </summary>
        public static int verdiff = 0;

        /// <summary>
        /// Refreshed every 30 seconds by GetCurrentLocation.
        /// </summary>
        public static ModelLocation modelLocation = new ModelLocation();

        public static ModelAdvertisment modelAdvertisment = new ModelAdvertisment();


        /// <summary>
        /// Being async void, this cannot be awaited, and every exception, network errors included,
        /// is caught and dropped, so callers never learn the outcome.
        /// </summary>
        public static async void RemoveProfileImage(int personid)
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(URL + "sql?query=Update Familydetails set photoimage=null, tiny_photoimage=null where personid=" + personid);
                string mJSONText = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns the word title-cased, translated through the public translate endpoint when it
        /// starts with an ASCII letter; the source language is the current UI culture's two-letter
        /// code.
        /// </summary>
        public static string Translate(string word, string translate_to = "gu")
        {
            string mCulture = CultureInfo.CurrentCulture.Name;
            string mLang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

            // Lower-cases and then title-cases with the current culture, so "hELLO world" becomes
            // "Hello World" before it is sent.
            word = new CultureInfo(mCulture, false).TextInfo.ToTitleCase(word.ToLower());
            // Only the first character is tested; input starting with a digit or a non-Latin
            // letter is returned title-cased without any network call.
            if (Regex.IsMatch(word, @"^[a-zA-Z]"))
            {
                string baseUrl = String.Format(TranslateURL + "translate_a/single?client=gtx&sl={0}&tl={1}&dt=t&q={2}", mLang, translate_to, word);
                // The download sits outside the try, so network errors propagate to the caller
                // instead of falling back to the word.
                string result = new WebClient { Encoding = System.Text.Encoding.UTF8 }.DownloadString(baseUrl);

                try
                {
                    // Takes the text from index 4 up to the next double quote; for a reply
                    // starting [[["Namaste", this gives Namaste. If no quote follows, or the reply
                    // is shorter than 4 characters, Substring or IndexOf throws and the word is
                    // returned instead.
                    result = result.Substring(4, result.IndexOf("\"", 4, StringComparison.Ordinal) - 4);
                    return result;
                }
                catch
                {
                    return word;
                }
            }
            else
            {
                return word;
            }
        }

        /// <summary>
        /// Posts the word and target language as form fields to the app server and returns the raw
        /// response body, with no error-page or null handling.
        /// </summary>
        public async Task<string> MicrosoftTranslate(string word, string translate_to)
        {
            var formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("translate_to", translate_to),
                new KeyValuePair<string, string>("text", word)
            });

            HttpClient httpClient = new HttpClient();
            var httpResponse = await httpClient.PostAsync(URL + "microsoftapi/translate", formContent);
            var result = await httpResponse.Content.ReadAsStringAsync();
            // The result is also stored in the static temp_string, so concurrent calls overwrite
            // each other's stored value.
            return temp_string = result;
        }
        /// <summary>
        /// Written only by MicrosoftTranslate.
        /// </summary>
        private static string temp_string;

        // Open Dashboard After Check Number Verification
        public static async void OpenDashboard(int loginid)
        {
            // Loads the login record for loginid, copies it into the static fields, then shows
            // either the language launcher or MainPage. A null response means GetDataFromHostUrl
            // has already shown an error page, so nothing more happens here.
            try
            {
                // Device name, version and FCM token are appended unencoded, so spaces or symbols
                // in them go into the query string as-is.
                string url = URL + "login/login_v2?id=" + loginid + "&DeviceInfo=" + InitData.DeviceName + " " + InitData.DeviceVersion + "&devicetoken=" + InitData.FCMID;

                // Only the id is sent in this case, so the device details and push token are not
                // reported for it.
                if (InitData.LoginID != InitData.mLoginID)
                {
                    //It's Sub User of Logged in Account
                    url = URL + "login/login_v2?id=" + loginid;
                }
                HttpResponseMessage response = await GetDataFromHostUrl(url, "Get");

                if (response != null)
                {
                    var mJSONText = await response.Content.ReadAsStringAsync();
                    // An empty body is treated as a blocked account and leads to the BlockedUser
                    // page.
                    if (mJSONText != "")
                    {
                        // An empty JSON array makes current null, and the next assignment throws;
                        // the outer catch swallows that, leaving every static unchanged and the
                        // page as it was.
                        var mlogin = new ObservableCollection<ClsLoginModel>(JsonConvert.DeserializeObject<List<ClsLoginModel>>(mJSONText));
                        var current = mlogin.FirstOrDefault();
                        InitData.CountryCode = current.countrycode;
                        InitData.MobileNo = current.mobileno;
                        InitData.UserType = current.usertype;
                        InitData.menuids = current.menuids;
                        InitData.Gender = current.gender;
                        InitData.UserName = current.membername;
                        InitData.NativeID = current.nativeid;
                        InitData.NativeName = current.nativename;
                        InitData.FamilyID = current.familyid;
                        InitData.ProfileID = current.profileid;
                        InitData.CommunityID = current.communityid;
                        InitData.mCommunityID = current.communityid;
                        InitData.MyCommunityName = current.communityname + ", " + current.communityalias;
                        InitData.CommunityGroup = current.communitygroup;
                        InitData.CommunityArea = current.communityarea;
                        InitData.AppsID = current.appsid;
                        InitData.fullview = current.fullview;
                        // This is overwritten before the Subscribe call below, so the subscription
                        // uses the server's group, not the initial default.
                        InitData.PushNotificationGroup = current.notificationgroup;
                        InitData.storeurl = current.storeurl;
                        InitData.sharelinktitle = current.sharelinktitle;
                        InitData.AppLanguage = current.defaultlang;
                        InitData.getdonation = current.getdonation;
                        InitData.membershipfees = current.membershipfees;
                        InitData.merchantid = current.merchantid;
                        InitData.merchantkey = current.merchantkey;
                        InitData.transactionurl = current.transactionurl;                       
                        InitData.transactionstatusurl = current.transactionstatusurl;                        
                        InitData.transactionwebsite = current.transactionwebsite;
                        InitData.industrytype = current.industrytype;
                        InitData.abouturl = current.abouturl;
                        InitData.aboutappurl = current.aboutappurl;
                        InitData.income_expense = current.income_expense;
                        InitData.allrelation =current.allrelation;
                        InitData.YouTubeLink = current.youtubelink;
                        InitData.notification = current.notification;
                        InitData.Communitylang = current.communitylanguage;
                        InitData.isseller = current.isselling;
                        InitData.isgotra = current.isgotra;
                        InitData.resi_latitude = current.latitude;
                        InitData.resi_longitude = current.longitude;
                        InitData.perpin = current.perpin;                       

                        try
                        {
                            // A failed subscription is ignored so that login can still continue.
                            CrossFirebasePushNotification.Current.Subscribe(InitData.PushNotificationGroup);
                        }
                        catch (Exception ex)
                        {
                        }

                        // An unknown language code throws CultureNotFoundException into the outer
                        // catch; by then the statics are already updated but the page and cart
                        // stay unchanged.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(current.defaultlang);
                        AppResources.Resources.Culture = Thread.CurrentThread.CurrentUICulture;

                        // Clear Cart
                        ShoppingCart.GlobalCart = new List<Models.Cart>();
                        // Clear Cart

                        if (InitData.AppsIdentityName.ToUpper() == "COM.ZALDAZO.DALMELIN" && InitData.LoginID <= 10000 && InitData.CommunityID != 4)
                        {
                            //Launch Language page
                            App.Current.Properties.Remove("LoginID");
                            // Removing the stored LoginID and saving it before showing the
                            // language page means the next start does not reuse this login.
                            await App.Current.SavePropertiesAsync();
                            Xamarin.Forms.Application.Current.MainPage = new Views.Launchers.Language();
                        }
                        else
                        {
                            // Set before MainPage is created so that the new dashboard reloads its
                            // data.
                            InitData.ReloadDashboard = true;
                            Xamarin.Forms.Application.Current.MainPage = new MainPage();
                        }
                    }
                    else
                    {                        
                        Xamarin.Forms.Application.Current.MainPage = new BlockedUser();
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Shared HTTP helper: it returns the response when usable, or null after replacing the
        /// main page with an ErrorPage, so callers must check for null and must not change pages
        /// themselves in that case.
        /// </summary>
        public static async Task<HttpResponseMessage> GetDataFromHostUrl(string url, string asynctype,
            FormUrlEncodedContent formUrlEncodedContent = null)
        {
            try
            {

                // A new HttpClient is created on each call.
                HttpClient clientHandler = new HttpClient();
                HttpResponseMessage responseTask;
                string mJSONText;

                //Check online service
                if (asynctype.ToUpper() == "GET")
                {
                    // The body is read only to look for proxy or outage text. HttpClient buffers
                    // content by default, so callers can read it again.
                    responseTask = await clientHandler.GetAsync(url);
                    mJSONText = await responseTask.Content.ReadAsStringAsync();

                    // Matching is case-insensitive, so a gateway page containing "Bad Gateway"
                    // returns null with ErrorPage code 2. A non-success status whose body lacks
                    // these phrases is still returned as a normal response.
                    if (mJSONText.ToUpper().Contains("SERVICE UNAVAILABLE") || mJSONText.ToUpper().Contains("BAD GATEWAY"))
                    {
                        // Launch Message Page
                        Xamarin.Forms.Application.Current.MainPage = new ErrorPage(2, "Host:\n" + URL);

                        return null;
                    }
                    else
                    {
                        return responseTask;
                    }
                }
                else
                {
                    // Any asynctype other than a case-insensitive "GET" posts. GetTheme posts with
                    // null form content and passes its parameters in the query string.
                    responseTask = await clientHandler.PostAsync(url, formUrlEncodedContent);
                    mJSONText = await responseTask.Content.ReadAsStringAsync();

                    if (mJSONText.ToUpper().Contains("SERVICE UNAVAILABLE") || mJSONText.ToUpper().Contains("BAD GATEWAY"))
                    {
                        // Launch Message Page
                        Xamarin.Forms.Application.Current.MainPage = new ErrorPage(2, "Host:\n" + URL);

                        return null;
                    }
                    else
                    {
                        return responseTask;
                    }
                }
            }
            catch (Exception ex)
            {
                // Launch Message Page
                Xamarin.Forms.Application.Current.MainPage = new ErrorPage(1, "API Server:\n" + URL + "\n\n" + ex.Message);
                // Connection errors and timeouts land here: ErrorPage code 1 shows the base URL
                // and the exception message.
                return null;
            }
        }

        /// <summary>
        /// Requests the permission only when the current status is not Granted. If the request
        /// throws, the exception is dropped and the status from the check is returned.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
            where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                try
                {
                    status = await permission.RequestAsync();
                }
                catch
                {
                }
            }

            return status;
        }

        /// <summary>
        /// Only checks the status and never prompts the user.
        /// </summary>
        public static async Task<PermissionStatus> CheckPermissionAsync<T>(T permission)
            where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            return status;
        }

        /// <summary>
        /// Prompts unconditionally; unlike CheckAndRequestPermissionAsync, exceptions propagate.
        /// </summary>
        public static async Task<PermissionStatus> RequestPermissionAsync<T>(T permission)
            where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.RequestAsync();
            return status;
        }

        /// <summary>
        /// Loops forever with a 30-second pause, so the returned task never completes; callers
        /// should start it without awaiting it.
        /// </summary>
        public static async Task GetCurrentLocation()
        {
            while (true)
            {
                // The service is resolved on every pass, and a missing ILocSettings registration
                // would throw on the next line.
                ILocSettings setting = DependencyService.Get<ILocSettings>();

                if (setting.isGpsAvailable() == false)
                {
                    isGPSAvailable = false;
                }
                else
                {
                    isGPSAvailable = true;
                }

                // The location is refreshed whether or not GPS is reported as available.
                modelLocation.SetCurrentLocation();
                await Task.Delay(TimeSpan.FromSeconds(30));
            }
        }

        // Show Advertisment every minute
        public static async Task ShowAdvt()
        {
            // Loops forever with a one-minute pause, so the task never completes and should not be
            // awaited.
            while (true)
            {
                // The instance is constructed against the current MainPage on each pass and then
                // discarded.
                new Advertise(Xamarin.Forms.Application.Current.MainPage, true, false, false);
                await Task.Delay(TimeSpan.FromMinutes(1));
            }
        }

        /// <summary>
        /// Encrypts the UTF-16 bytes of clearText with AES and returns Base64. Decrypt reverses it
        /// only when it uses the same EncryptionKey and salt.
        /// </summary>
        public static string Encrypt(string clearText)
        {
            string EncryptionKey = InitData.EncryptionKey;
            byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);

            using (Aes encryptor = Aes.Create())
            {
                // The key and IV come from one PBKDF2 stream: the first 32 bytes become the key
                // and the next 16 the IV, so the same password always gives the same IV.
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, Encoding.ASCII.GetBytes("ENCRYPTION_SALT"));

                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs =
                        new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(clearBytes, 0, clearBytes.Length);
                        // Closing the CryptoStream writes the final padded block, which must
                        // happen before ms.ToArray is read.
                        cs.Close();
                    }

                    // The AES output length is a multiple of 16 bytes, so, for example, 10
                    // characters (20 bytes) become 32 bytes and 44 Base64 characters.
                    clearText = Convert.ToBase64String(ms.ToArray());
                }
            }

            return clearText;
        }

        /// <summary>
        /// Inverse of Encrypt: Base64 decode, AES decrypt with the same derived key and IV, then
        /// UTF-16 decode.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            string EncryptionKey = InitData.EncryptionKey;
            // Invalid Base64 throws FormatException, which is not caught here.
            var cipherBytes = Convert.FromBase64String(cipherText);

            using (Aes encryptor = Aes.Create())
            {
                Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(EncryptionKey, Encoding.ASCII.GetBytes("ENCRYPTION_SALT"));

                encryptor.Key = pdb.GetBytes(32);
                encryptor.IV = pdb.GetBytes(16);
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs =
                        new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }

                    // Decoded as UTF-16 to match Encrypt's Encoding.Unicode.
                    cipherText = Encoding.Unicode.GetString(ms.ToArray());
                }
            }

            return cipherText;
        }

        // Load Themes
        public static async Task GetTheme()
        {
            // Fetches the theme for the device's light or dark mode and copies it into application
            // resources and version fields. Any failure is swallowed, leaving the existing
            // resources in place.
            try
            {
                var requestedTheme = Xamarin.Forms.Application.Current.RequestedTheme;                

                // The parameters go in the query string and the request is posted with no body.
                HttpResponseMessage response = await GetDataFromHostUrl(InitData.URL +
                    "misc/GetTheme?appidentityname=" + InitData.AppsIdentityName + "&thememode=" + requestedTheme.ToString().ToUpper() + "&loginid=" + InitData.LoginID, "Post");

                if (response != null)
                {                    
                    var result = await response.Content.ReadAsStringAsync();
                    // A body of "null" makes the collection constructor throw, and the catch below
                    // ignores it.
                    themeClass = new ObservableCollection<ThemeClass>(JsonConvert.DeserializeObject<List<ThemeClass>>(result));

                    if (themeClass.Count > 0)
                    {
                        var obj = themeClass.FirstOrDefault();

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // Parsed with the invariant culture, so "1.25" becomes 1.25 even on
                            // devices that use a decimal comma; a value that cannot be parsed
                            // throws into the catch and stops the remaining resource updates.
                            InitData.StoreVersion = decimal.Parse(obj.ver_android, System.Globalization.CultureInfo.InvariantCulture);
                        }
                           
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            InitData.StoreVersion = decimal.Parse(obj.ver_ios, System.Globalization.CultureInfo.InvariantCulture);
                        }

                        InitData.iosappstoreid = obj.appleid;
                        InitData.verdiff = obj.verdiff;

                        // Color.FromHex converts the server's hex strings into Color values.
                        Xamarin.Forms.Application.Current.Resources["NavigationPrimary"] =
                            Color.FromHex(obj.navigationprimary);
                        Xamarin.Forms.Application.Current.Resources["NavbarTextColor"] =
                            Color.FromHex(obj.navbartextcolor);
                        // Dashboard and list-row entries are stored as raw values, not converted
                        // to Color.
                        Xamarin.Forms.Application.Current.Resources["Dashboard01"] = obj.dashboard01;
                        Xamarin.Forms.Application.Current.Resources["Dashboard02"] = obj.dashboard02;
                        Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"] = obj.listviewevenrow;
                        Xamarin.Forms.Application.Current.Resources["ListviewOddRow"] = obj.listviewoddrow;
                        Xamarin.Forms.Application.Current.Resources["EditTextColor"] = Color.FromHex(obj.edittextcolor);
                        Xamarin.Forms.Application.Current.Resources["EditBackground"] =
                            Color.FromHex(obj.editbackground);
                        Xamarin.Forms.Application.Current.Resources["DarkTextColor"] = Color.FromHex(obj.darktextcolor);
                        Xamarin.Forms.Application.Current.Resources["LightTextColor"] = Color.FromHex(obj.lighttextcolor);
                        Xamarin.Forms.Application.Current.Resources["LightGrayColor"] = Color.FromHex(obj.lightgraycolor);
                        Xamarin.Forms.Application.Current.Resources["InverseTextColor"] =
                            Color.FromHex(obj.inversetextcolor);
                        Xamarin.Forms.Application.Current.Resources["ButtonColor"] = Color.FromHex(obj.buttoncolor);
                        Xamarin.Forms.Application.Current.Resources["GroupHeaderColor"] =
                            Color.FromHex(obj.groupheadercolor);
                        Xamarin.Forms.Application.Current.Resources["MenuBackGround"] =
                            Color.FromHex(obj.menubackground);
                        Xamarin.Forms.Application.Current.Resources["MenuTextColor"] = Color.FromHex(obj.menutextcolor);
                        Xamarin.Forms.Application.Current.Resources["SearchBackground"] =
                            Color.FromHex(obj.searchbackground);
                        Xamarin.Forms.Application.Current.Resources["DashboardTextColor"] =
                            Color.FromHex(obj.dashboardtextcolor);

                        // Font sizes are stored exactly as deserialised.
                        Xamarin.Forms.Application.Current.Resources["SmallFontSize"] = obj.smallfontsize;
                        Xamarin.Forms.Application.Current.Resources["MediumFontSize"] = obj.mediumfontsize;
                        Xamarin.Forms.Application.Current.Resources["LargeFontSize"] = obj.largefontsize;
                        Xamarin.Forms.Application.Current.Resources["ExtraLargeFontSize"] = obj.extralargefontsize;

                        // In dark mode the background image resources are cleared; other modes get
                        // the bundled images.
                        if (requestedTheme.ToString().ToUpper() == "DARK")
                        {
                            Xamarin.Forms.Application.Current.Resources["Background_Phone"] = "";
                            Xamarin.Forms.Application.Current.Resources["Background_Ipad"] = "";
                        }
                        else
                        {
                            Xamarin.Forms.Application.Current.Resources["Background_Phone"] = "background.png";
                            Xamarin.Forms.Application.Current.Resources["Background_Ipad"] = "background_ipad.png";
                        }
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
        public static async Task<string> GetSMSCenter()
        {
            // Returns the server body, or an empty string when the request fails or
            // GetDataFromHostUrl returns null.
            string retValue = "";
            try
            {
                // The device platform and OS version are sent as form fields.
                var formContent = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("device", Xamarin.Essentials.DeviceInfo.Platform.ToString()),
                        new KeyValuePair<string, string>("version", DeviceInfo.VersionString)
                    });

                HttpResponseMessage response =
                    await GetDataFromHostUrl(InitData.URL + "Token/GetSMSCenter", "Post", formContent);

                if (response != null)
                {
                    retValue = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {

            }
            return retValue;
        }
        public static async Task<string> SendMessage(string messageText, string recipient)
        {
            string retValue = "";
            try
            {
                // Only iOS opens the SMS composer; other platforms return an empty string without
                // doing anything.
                if (Device.RuntimePlatform == "iOS")
                {
                    var message = new SmsMessage(messageText, new[] {recipient});
                    await Sms.ComposeAsync(message);
                }
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // The returned string is empty on success and holds the exception message on
                // failure.
                retValue = fbsEx.Message ?? "";
            }
            catch (Exception ex)
            {
                retValue = ex.Message ?? "";
            }

            return retValue;
        }
        /// <summary>
        /// Posts the token and mobile number, and returns true only when the body is exactly
        /// "true".
        /// </summary>
        public static async Task<bool> VerifyToken(string reqmobileno, string TokenKEY)
        {
            bool isverified = false;

            var formContent = new FormUrlEncodedContent(new[]
            {
                        new KeyValuePair<string, string>("tokenkey", TokenKEY),
                        new KeyValuePair<string, string>("reqmobileno", reqmobileno)
                    });

            HttpResponseMessage response =
                await GetDataFromHostUrl(URL + "Token/VerifyTokenV3", "Post", formContent);

            // A null response, which means an error page is already shown, counts as unverified.
            var responseValue = response == null ? "" : await response.Content.ReadAsStringAsync();

            // The comparison is case-sensitive, so a body of "True" or "true\n" yields false.
            if (responseValue == "true")
            {
                isverified = true;
            }
            else
            {
                isverified = false;
            }

            return isverified;

        }
        public static string RandomString(int length)
        {
            // Each character is drawn uniformly from a 39-symbol set with
            // RandomNumberGenerator.GetInt32. A length of 0 gives an empty string, and a negative
            // length makes Enumerable.Repeat throw.
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789#$^", length).Select(s => s[RandomNumberGenerator.GetInt32(s.Length)]).ToArray());
        }            

        /// <summary>
        /// Filled by GetTheme with the server's theme records.
        /// </summary>
        public static ObservableCollection<ThemeClass> themeClass;

        public static Services.IDeviceInfo.Status SIMInfo;

    }
}
