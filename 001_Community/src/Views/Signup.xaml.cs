/*
 * Runs the sign-up page. It loads the pick lists from the server, reloads a saved sign-up, and
 * then checks the mobile number before `AddUpdate` is called. Each time the page appears,
 * `LoadPicker` fetches the community areas and the SMS center number, and a few seconds later
 * reads the SIM phone numbers. `LoadData` refills the form from a stored `SignupID`.
 * `BtnSave_Clicked` validates the form and then picks one of three paths, depending on `SMSCenter`
 * and `mOTP`: matching a SIM number, sending a token SMS that is checked after 30 seconds, or
 * comparing an OTP sent by the server.
 */
using Community.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Community.Controls;
using Community.Models;

namespace Community.Views
{
    public partial class Signup : ContentPage
    {
        /// <summary>
        /// Device service whose `GetPhoneNumbers` result fills `SIMInfo` and the SIM list.
        /// </summary>
        readonly IDeviceInfo deviceInfo = DependencyService.Get<IDeviceInfo>();
        /// <summary>
        /// Assigned only inside the delayed timer in `LoadPicker`; `BtnSave_Clicked` reads its
        /// `Granted` flag to choose between the SIM list and the token SMS.
        /// </summary>
        IDeviceInfo.Status SIMInfo;

        /// <summary>
        /// Server lists behind the pickers; a selection is mapped back to its record by matching
        /// the picker's display text (`communityalias` or `cityname`) with `FirstOrDefault`.
        /// </summary>
        ObservableCollection<ClassCommunityGroup> PickerCommunityGroup;
        ObservableCollection<ClassCommunityGroupName> PickerCommunityGroupName;
        ObservableCollection<ClassCommunityArea> PickerCommunityArea;
        ObservableCollection<ClassSamajMst> PickerCommunity;
        ObservableCollection<ClassCityMst> PickerNative;
        ObservableCollection<ClassCityMst> PickerCity;
        int otpDigit = 4;
        /// <summary>
        /// Sent as the `communityid` form field on both city requests in `LoadNativeCity`.
        /// </summary>
        int mCommunityID=0;
        /// <summary>
        /// Read from the application property `SignupID`; 0 means there is no saved sign-up to
        /// reload.
        /// </summary>
        int mSignupid = 0;
        // The pending sign-up, whose choices are selected as their lists load.
        ClassSignUp mPending;
        string custcareno;
        string defaultlang;
        /// <summary>
        /// The raw response body of the SendOTP request; empty means no OTP has been requested yet,
        /// and `BtnSave_Clicked` compares the user's entry against it.
        /// </summary>
        string mOTP = "";
        string mCountryCode;
        ClassRefMobileNo mDatas = new ClassRefMobileNo();
        /// <summary>
        /// Countdown shared by every `sendOTP` timer; it is reset to 0 only when it reaches 300.
        /// </summary>
        int sec = 0;
        /// <summary>
        /// Counts OTP requests; `sendOTP` sends at most two.
        /// </summary>
        int otpcounter = 0;

        /// <summary>
        /// A non-empty `mno` locks the mobile entry to the number passed in; the country code entry
        /// is disabled in both cases.
        /// </summary>
        public Signup(string countrycode = "", string mno = "")
        {
            InitializeComponent();
            ListDetail.HeaderTemplate = CreateSimHeaderTemplate();
            ListDetail.ItemTemplate = CreateSimDetailTemplate();
            // `Appearing` fires on every appearance, so the lists and the saved sign-up reload
            // each time the page is shown.
            this.Appearing += _Appring;
            MobileNo.Text = mno;
            mCountryCode = countrycode;
            if(mno != "")
            {
                MobileNo.IsEnabled = false;
            }
            else
            {
                MobileNo.IsEnabled = true;
            }
            TXTCountryCode.IsEnabled = false;
        }

        /// <summary>
        /// Neither async call awaits the other, so they can finish in either order; `mPending` lets
        /// `LoadNativeCity` select the saved native and city whenever those lists arrive.
        /// </summary>
        void _Appring(object sender, EventArgs e)
        {
            LoadPicker();
            LoadData();
        }

        /// <summary>
        /// On the third and later calls no request is sent; the resend button is hidden instead,
        /// and numbers with country code "91" also get a note about DND.
        /// </summary>
        async void sendOTP(string countrycode, string mno)
        {
            if (otpcounter < 2)
            {
                otpcounter = otpcounter + 1;
                overlay.IsVisible = true;
                try
                {
                    // Each id comes from the first list item whose text equals the picker's
                    // selected text; no match or no selection throws, and the catch below shows
                    // the message.
                    int samajid = (int)PickerCommunity.FirstOrDefault(x => x.communityalias.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;
                    int nativeid = (int)PickerNative.FirstOrDefault(x => x.cityname.Equals(picNative.Items[picNative.SelectedIndex])).cityid;
                    int cityid = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).cityid; ;
                    string emailid = "";
                    if (!string.IsNullOrEmpty(EmailID.Text))
                    {
                        emailid = EmailID.Text;
                    }
                    // All values travel in the query string and the POST has no body; the whole
                    // response text becomes `mOTP`.
                    string RequestURI = InitData.URL + $"SignUp/SendOTP?countrycode=" + countrycode + "&mobileno=" + mno + "&email=" + emailid + "&communityid=" + samajid + "&nativeid=" + nativeid + "&cityid=" + cityid;
                    HttpClient client = new HttpClient();
                    var uri = new Uri(RequestURI);
                    var response = await client.PostAsync(uri, null);
                    var content = await response.Content.ReadAsStringAsync();
                    mOTP = content;

                    LBLTimer.IsVisible = true;
                    BTNResendOtp.IsVisible = false;
                    bool retValue = true;
                    // One-second ticks: the first tick shows "wait 300", each later tick shows one
                    // less, and when `sec` reaches 300 it resets, hides the label and shows the
                    // resend button.
                    Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                    {
                        // The update is queued to the main thread, and the tick returns the
                        // captured `retValue`; the timer stops on a tick after the queued action
                        // has set it to false.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            LBLTimer.Text = "wait " + (300-sec).ToString() + " sec. for OTP";
                            sec++;
                            if (sec >= 300)
                            {
                                sec = 0;
                                LBLTimer.IsVisible = false;
                                BTNResendOtp.IsVisible = true;
                                retValue = false;
                            }
                        });
                        return retValue;
                    });

                    txtOTP.Text = "";
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Close");
                }
                overlay.IsVisible = false;
            }
            else
            {
                // Reached after two requests, so resending is no longer offered.
                BTNResendOtp.IsVisible = false;
                if(mCountryCode == "91")
                    await DisplayAlert("Info", "if you till not received SMS, Please send SMS from your phone 'Start 1' to 1909 for remove DND", "Close");
            }
        }

        /// <summary>
        /// An empty string from `InitData.SendMessage` counts as success. Save is then disabled for
        /// 30 seconds, after which the token is verified once against the country code joined to
        /// the mobile number.
        /// </summary>
        public async Task SendMessage(string messageText, string recipient)
        {
            string noLoad = await InitData.SendMessage(messageText, recipient);
            if (noLoad == "")
            {
                BtnSave.IsEnabled = false;
                // This local `sec` hides the field, so this countdown does not touch the OTP
                // timer.
                int sec = 0;
                int secMAX = 30;
                LBLTimer1.IsVisible = true;
                bool retValue = true;
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        LBLTimer1.Text = "wait " + (secMAX - sec).ToString() + " sec. for Verification";
                        sec++;
                        if (sec >= secMAX)
                        {
                            sec = 0;
                            LBLTimer1.IsVisible = false;
                            retValue = false;
                            // `TokenKEY` is the value set by `BtnSave_Clicked` just before the SMS
                            // was sent.
                            if (await InitData.VerifyToken(TXTCountryCode.Text + MobileNo.Text, TokenKEY))
                            {
                                AddUpdate();
                            }
                            else
                            {
                                await DisplayAlert("Error", "send verification SMS from registerd mobile no.....!", "Close");
                                // Unchecking raises `SW_Agree_Toggled`, which disables Save again.
                                SW_Agree.IsChecked = false;
                            }
                        }
                    });
                    return retValue;// for true for continue timer
                                    // false to stop timer
                });
            }
            else
            {
                await DisplayAlert("Send SMS Error", noLoad, "Close");
            }
        }

        /// <summary>
        /// Shows a Gujarati notice that includes `custcareno`, then replaces the page with `Login`;
        /// `LoadNativeCity` calls it when there are no resident cities.
        /// </summary>
        async void AlertMsg()
        {
            await DisplayAlert("Important Message", $"\nતમારો મોબાઈલ નં રજીસ્ટર કરાવવા માટે સમાજ ની ઓફીસ નો સંપર્ક કરો. અથવા {custcareno} ડાયલ કરો", "Ok");
            Xamarin.Forms.Application.Current.MainPage = new Login();
        }

        void LoginWithSMS_Clicked(object sender, EventArgs e)
        {
            Xamarin.Forms.Application.Current.MainPage = new Login();
        }

        /// <summary>
        /// Does nothing unless a non-zero `SignupID` is stored in the application properties.
        /// </summary>
        async void LoadData()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey("SignupID") == true)
            {
                mSignupid = (int)Xamarin.Forms.Application.Current.Properties["SignupID"];
            }

            if (mSignupid != 0)
            {
                overlay.IsVisible = true;
                try
                {
                    string RequestURI = InitData.URL + $"signup?signupid={mSignupid}";
                    var post = new HttpClient();
                    var response = await post.GetAsync(RequestURI);
                    var content = await response.Content.ReadAsStringAsync();
                    // The server returns a list, but only its first entry is used.
                    var obj = JsonConvert.DeserializeObject<List<ClassSignUp>>(content);
                    var datalist = new ObservableCollection<ClassSignUp>(obj);

                    if (datalist.Count > 0)
                    {
                        // Kept in `mPending` so the city pickers can be set when `LoadNativeCity`
                        // loads them.
                        ClassSignUp SearchRows = mPending = datalist.FirstOrDefault();
                        FName.Text = SearchRows.fname;
                        MName.Text = SearchRows.mname;
                        LName.Text = SearchRows.lname;
                        MobileNo.Text = SearchRows.mobileno;
                        EmailID.Text = SearchRows.emailid;
                        // An alias that is not in the picker gives `IndexOf` -1, which leaves the
                        // picker with no selection.
                        PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals(SearchRows.samajid)).communityalias);
                        picNative.SelectedIndex = picNative.Items.IndexOf(PickerNative.FirstOrDefault(x => x.cityid.Equals(SearchRows.nativeid)).cityname);
                    };
                }
                catch (Exception) { }
                // Any failure above is ignored, and the form keeps whatever it already had.
                overlay.IsVisible = false;
            }
        }

        /// <summary>
        /// With exactly one community area it is selected automatically, and the area and
        /// group-name sections are hidden.
        /// </summary>
        async void LoadPicker()
        {
            overlay.IsVisible = true;
            try
            {
                string RequestURI = InitData.URL + $"community/GetGroupArea?appsid={InitData.AppsIdentityName}";
                var post = new HttpClient();
                var response = await post.PostAsync(RequestURI, null);
                var content = await response.Content.ReadAsStringAsync();
                var obj = JsonConvert.DeserializeObject<List<ClassCommunityArea>>(content);
                PickerCommunityArea = new ObservableCollection<ClassCommunityArea>(obj);

                if (PickerCommunityArea.Count > 0)
                {
                    PicCommunityArea.ItemsSource = PickerCommunityArea;
                    if (PickerCommunityArea.Count == 1)
                    {
                        PicCommunityArea.SelectedIndex = 0;
                        STK_NativeArea.IsVisible = false;
                        STK_CommunityGroupName.IsVisible = false;
                    }
                }
            }
            catch (Exception) { }
            // SMSCENTER
            {
                // The platform and OS version are posted as a form; the response body is stored as
                // `SMSCenter`, and an empty value sends sign-up down the OTP path.
                var parameters = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("device", DeviceInfo.Platform.ToString()),
                    new KeyValuePair<string, string>("version", DeviceInfo.VersionString)
                };
                var content = new FormUrlEncodedContent(parameters);
                var response = await InitData.GetDataFromHostUrl(InitData.URL + $"Token/GetSMSCenter", "Post", content);
                SMSCenter = await response.Content.ReadAsStringAsync();
            }
            // SIMCARD LOAD
            try
            {
                int sec = 0;
                int secMAX = 5;
                bool retValue = true;
                // Phone numbers are read once, on the fifth one-second tick, after which the timer
                // stops.
                Xamarin.Forms.Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        sec++;
                        if (sec >= secMAX)
                        {
                            sec = 0;
                            retValue = false;
                            SIMInfo = deviceInfo.GetPhoneNumbers();
                            if(SIMInfo.Granted)
                            {
                                ListDetail.ItemsSource = SIMInfo.MobileNumbers;
                                // Each number gets 100 units of height, so two SIM numbers give a
                                // list 200 high.
                                ListDetail.HeightRequest = SIMInfo.MobileNumbers.Count * 100;
                            }
                        }
                    });
                    return retValue;// for true for continue timer
                                    // false to stop timer
                });
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Loads native cities, then resident cities filtered by community and `mCountryCode`, each
        /// in its own try block so one failing does not stop the other.
        /// </summary>
        async void LoadNativeCity()
        {
            overlay.IsVisible = true;
            try
            {
                var parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("communityid", mCommunityID.ToString()));
                var content = new FormUrlEncodedContent(parameters);
                string RequestURI = InitData.URL + $"city/GetCity?native=true";
                var post = new HttpClient();
                var uri = new Uri(RequestURI);
                var response = await post.PostAsync(uri, content);
                var result = await response.Content.ReadAsStringAsync();
                var obj = JsonConvert.DeserializeObject<List<ClassCityMst>>(result);
                // Clearing the selection first stops an old index from pointing into the new list.
                picNative.SelectedIndex = -1;
                PickerNative = new ObservableCollection<ClassCityMst>(obj);
                if (PickerNative.Count > 0)
                {
                    picNative.ItemsSource = PickerNative;
                    // `?.` passes null when the saved city is not in the list, so no item is
                    // selected.
                    if (mPending != null) picNative.SelectedIndex = picNative.Items.IndexOf(PickerNative.FirstOrDefault(x => x.cityid.Equals(mPending.nativeid))?.cityname);
                }
            }
            catch (Exception) { }

            try
            {
                var parameters = new List<KeyValuePair<string, string>>();
                parameters.Add(new KeyValuePair<string, string>("communityid", mCommunityID.ToString()));
                parameters.Add(new KeyValuePair<string, string>("countrycode", mCountryCode));
                var content = new FormUrlEncodedContent(parameters);
                string RequestURI = InitData.URL + $"city/GetCity?signup=true";
                var post = new HttpClient();
                var uri = new Uri(RequestURI);
                var response = await post.PostAsync(uri, content);
                var result = await response.Content.ReadAsStringAsync();
                var obj = JsonConvert.DeserializeObject<List<ClassCityMst>>(result);
                picCity.SelectedIndex = -1;
                PickerCity = new ObservableCollection<ClassCityMst>(obj);
                if (PickerCity.Count > 0)
                {
                    picCity.ItemsSource = PickerCity;
                    // Same reselection as for the native picker, using the saved resident city.
                    if (mPending != null) picCity.SelectedIndex = picCity.Items.IndexOf(PickerCity.FirstOrDefault(x => x.cityid.Equals(mPending.cityid))?.cityname);
                }
                else
                {
                    // An empty resident list means sign-up cannot go on here, so the user is sent
                    // back to Login.
                    AlertMsg();
                }
            }
            catch (Exception) { }


            overlay.IsVisible = false;
        }

        /// <summary>
        /// Save follows the checkbox. The OTP is requested only when there is no SMS center and no
        /// OTP yet, using the country code of the selected resident city.
        /// </summary>
        private void SW_Agree_Toggled(object sender, CheckedChangedEventArgs e)
        {
            BtnSave.IsEnabled = SW_Agree.IsChecked;
            if (SMSCenter == "" && mOTP == "")
            {
                string countryCode = PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).countrycode;
                sendOTP(countryCode, MobileNo.Text);
                if (mOTP != "")
                {
                    DisplayAlert("Information", "Wait for getting activation OTP in SMS/Email", "Ok");
                }
            }
        }

        /// <summary>
        /// Strips the last character just typed when it is whitespace or one of the listed symbols;
        /// for example "Ram " becomes "Ram". Setting `Text` raises this handler again with the
        /// shortened text. The regex has a 250 ms timeout.
        /// </summary>
        void not_validate_space_TextChanged(object sender, TextChangedEventArgs args)
        {
            if (!String.IsNullOrWhiteSpace(args.NewTextValue))
            {
                var isValid = Regex.IsMatch(args.NewTextValue.Substring(args.NewTextValue.Length - 1, 1), @"^[<>^`~.,+_\s\-]+$", RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                ((Entry)sender).Text = isValid ? args.NewTextValue.Remove(args.NewTextValue.Length - 1) : args.NewTextValue;
                ((Entry)sender).BackgroundColor = (Color)Application.Current.Resources["EditBackground"];
                ((Entry)sender).TextColor = (Color)Application.Current.Resources["EditTextColor"];
            }
        }

        /// <summary>
        /// Every failed check adds its own line to `mStatus`, so the user sees all the problems in
        /// one alert.
        /// </summary>
        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            string mStatus = "";
            if (PicCommunity.SelectedIndex < 0)
            {
                mStatus += "Please select your Community";
            }
            if (picNative.SelectedIndex < 0)
            {
                mStatus += "\nPlease select your NATIVE";
            }
            if (string.IsNullOrEmpty(nativearea.Text) || nativearea.Text.Length < 3)
            {
                mStatus += "\nWrong Native's Khadki-Pole-Mahalow";
            }
            if (picCity.SelectedIndex < 0)
            {
                mStatus += "\nPlease select your RESIDENT";
            }
            // A name needs at least 3 characters and no space between words once it is trimmed.
            if (string.IsNullOrEmpty(FName.Text) || FName.Text.Length < 3 || FName.Text.Trim().Contains(" "))
            {
                mStatus += "\nWrong Name";
            }
            if (string.IsNullOrEmpty(MName.Text) || MName.Text.Length < 3 || MName.Text.Trim().Contains(" "))
            {
                mStatus += "\nWrong Father/Husband Name";
            }
            if (string.IsNullOrEmpty(LName.Text) || LName.Text.Length < 3 || LName.Text.Trim().Contains(" "))
            {
                mStatus += "\nWrong Surname";
            }
            if (picCity.SelectedIndex >= 0)
            {
                // The selected resident city gives the minimum number of digits: if it is 10,
                // "98765" fails, and so does any number starting with 0.
                int mobiledigit = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).mobiledigit;
                if (string.IsNullOrEmpty(MobileNo.Text) || MobileNo.Text.Length < mobiledigit || MobileNo.Text.StartsWith("0"))
                {
                    mStatus += "\nWrong Mobile Number";
                }
                // Cities without SMS support require an email address, since the OTP is sent there
                // instead.
                bool issmsenable = PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).smsenable;
                if (!issmsenable)
                {
                    if (string.IsNullOrEmpty(EmailID.Text))
                    {
                        mStatus += "\nEmail ID Required";
                    }
                }
            }
            // With a valid form and an SMS center, this path always returns. `AddUpdate` happens
            // later, either from the SIM list selection or from the token check in `SendMessage`.
            if(mStatus == "" && SMSCenter != "")
            {
                if(SIMInfo.Granted)
                {
                    ViewSimDetails.IsVisible = true;
                }
                else
                {
                    var answer = await DisplayAlert(Community.AppResources.Resources.Confirmation, Community.AppResources.Resources.SendSMSInfo, Community.AppResources.Resources.Ok, Community.AppResources.Resources.Cancel);
                    if (answer)
                    {
                        // A 25-character random token is sent as "community:" plus the token to
                        // the SMS center number.
                        TokenKEY = InitData.RandomString(25);
                        await SendMessage($"community:{TokenKEY}", SMSCenter);
                    }
                }
                return;
            }
            else
            {
                // When an OTP was requested, a blank or mismatched entry shows the OTP box, clears
                // the entry and stops before saving.
                if(mStatus == "" && mOTP != "")
                {
                    if(txtOTP.Text == "" || mOTP != txtOTP.Text)
                    {
                        Cont_OTP.IsVisible = true;
                        txtOTP.Text = "";
                        return;
                    }
                }
            }
            // Reached when there is no SMS center and either no OTP was requested or the OTP
            // matched.
            if (mStatus == "")
            {
                AddUpdate();
            }
            else
            {
                await DisplayAlert("Error", mStatus, "Ok");
            }
        }

        /// <summary>
        /// The selection is cleared straight away so the same row can be tapped again. A row is
        /// accepted only when its number equals the country code joined to the mobile number.
        /// </summary>
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                SIMList item = (SIMList)e.SelectedItem;
                ListDetail.SelectedItem = null;
                if (item.mobileno == TXTCountryCode.Text + MobileNo.Text)
                {
                    AddUpdate();
                    ViewSimDetails.IsVisible = false;
                }
                else
                {
                    DisplayAlert("Error...!", "Please select registered Mobileno", AppResources.Resources.BTNClose);
                }
            }
        }
    }
}
