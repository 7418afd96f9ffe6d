/*
 * Runs the opt-out flow for the first person of a family. On construction it loads that person's
 * record, rejects users whose mobile number differs, fetches the SMS center and, after a short
 * delay, reads the device's SIM numbers. BtnSubmit1_Clicked then picks one of three confirmation
 * paths. With no SMS center, the server sends a code that the user types in. With an SMS center
 * and SIM access, the user picks the matching SIM number. Otherwise a token SMS is sent and
 * verified after a 30-second wait. Every path ends in OptOutFinally, which posts the opt-out,
 * drops the stored login and ends the process.
 */
using Community.AppResources;
using Community.Controls;
using Community.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Optout : ContentPage
    {
        /// <summary>
        /// Resolved once per page; SIMInfo stays unset until the timer in LoadData fills it, so
        /// BtnSubmit1_Clicked depends on that timer having fired.
        /// </summary>
        Services.IDeviceInfo deviceInfo = DependencyService.Get<Services.IDeviceInfo>();
        Services.IDeviceInfo.Status SIMInfo;
        /// <summary>
        /// Filled by SendOptOutCode with the server's code and compared on the device against
        /// txtOTP in BtnSubmit_Clicked.
        /// </summary>
        string mOTP = "";
        /// <summary>
        /// Set in LoadData; a non-empty value selects the SIM or SMS-token paths in
        /// BtnSubmit1_Clicked, while an empty one selects the server-sent code.
        /// </summary>
        string SMSCenter;
        string TokenKEY;
        /// <summary>
        /// Set only by the 30-second verification timer; while false, BtnSubmit_Clicked falls back
        /// to the typed-code check.
        /// </summary>
        bool TokenVerified = false;
        /// <summary>
        /// Taken from the first returned record and placed in the opt-out URL.
        /// </summary>
        int mFamilyID;

        public Optout()
        {
            InitializeComponent();
            // The title is reapplied on every appearance, not only when the page is built.
            Appearing += _Appring;
            // The help button is only added when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem mnuHelp = new ToolbarItem();
                mnuHelp.IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png");
                mnuHelp.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(mnuHelp);
            }
            // LoadData is async void, so the constructor returns before any data arrives; the
            // overlay covers the page meanwhile.
            LoadData();
        }
        void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.OptOut;
        }

        async void LoadData()
        {
            overlay.IsVisible = true;
            string webURL = InitData.URL + "Optout/GetFirstPerson?personid=" + InitData.LoginID.ToString();
            var httpClient = new HttpClient();
            try
            {
                var responseFamilyDataInfo = await httpClient.PostAsync(webURL, null);
                var ResultFamilyDataInfo = await responseFamilyDataInfo.Content.ReadAsStringAsync();

                List<OptOutModel> Result = JsonConvert.DeserializeObject<List<OptOutModel>>(ResultFamilyDataInfo);
                // On an empty list nothing is filled in, and the SMS center is not fetched either.
                if (Result.Count > 0)
                {
                    txtMobileNo.Text = "+" + Result[0].countrycode + Result[0].mobileno;
                    mFamilyID = Result[0].familyid;
                    // After the alert the main page is replaced, but this method keeps running and
                    // still fetches the SMS center.
                    if (Result[0].mobileno != InitData.MobileNo)
                    {
                        await DisplayAlert("Error", "You can't optout because you are not a First Person of the family....!", AppResources.Resources.BTNClose);
                        App.Current.MainPage = new MainPage();
                    }
                    var retValue = await InitData.GetSMSCenter();
                    SMSCenter = retValue;
                    overlay.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            try
            {
                // Ticks once a second; the counter is updated on the main thread. On the fifth
                // tick it reads the phone numbers once and clears retValue. The timer callback
                // returns whatever retValue holds when it runs.
                int sec = 0;
                int secMAX = 5;
                bool retValue = true;

                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        sec += 1;
                        if (sec >= secMAX)
                        {
                            sec = 0;
                            retValue = false;
                            SIMInfo = deviceInfo.GetPhoneNumbers();
                            if (SIMInfo.Granted)
                            {
                                ListSIMDetail.ItemsSource = SIMInfo.MobileNumbers;
                                // Gives each number 100 units of height, so two numbers give a
                                // 200-unit list.
                                ListSIMDetail.HeightRequest = SIMInfo.MobileNumbers.Count * 100;
                            }
                        }
                    });
                    return retValue;
                });
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        async void SendOptOutCode()
        {
            overlay.IsVisible = true;
            string webURL = InitData.URL + "Optout/SendCode?personid=" + InitData.LoginID.ToString();
            var httpClient = new HttpClient();
            try
            {
                var responseFamilyDataInfo = await httpClient.PostAsync(webURL, null);
                var ResultFamilyDataInfo = await responseFamilyDataInfo.Content.ReadAsStringAsync();

                List<OptOutModel> Result = JsonConvert.DeserializeObject<List<OptOutModel>>(ResultFamilyDataInfo);
                if (Result.Count > 0)
                {
                    mOTP = Result[0].optoutcode;
                    // Country code "91" is told to check the mobile; any other code is told to
                    // check the email address.
                    if (Result[0].countrycode == "91")
                    {
                        await DisplayAlert("Info", "Check OPT OUT Code on your mobile " + Result[0].mobileno, "Ok");
                    }
                    else
                    {
                        await DisplayAlert("Info", "Check OPT OUT Code on your email " + Result[0].emailid, "Ok");
                    }

                    txtOTP.Text = "";
                    overlay.IsVisible = false;
                    OTPPage.IsVisible = true;
                    // Returns early because the overlay was already hidden just above.
                    return;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        async void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // A verified SMS token bypasses the typed code; any other state requires txtOTP to
            // equal the server's code exactly.
            if (SMSCenter != "" && TokenVerified)
            {
                OptOutFinally();
            }
            else
            {
                if (mOTP == txtOTP.Text)
                {
                    OptOutFinally();
                }
                else
                {
                    await DisplayAlert("Error", "Try again with carefully.", "Close");
                }
            }
        }
        async void OptOutFinally()
        {
            overlay.IsVisible = true;
            // Family, person and user name go in the query string; the request goes through
            // InitData.GetDataFromHostUrl as a POST.
            var webUrl = InitData.URL + String.Format("Optout?familyid={0}&personid={1}&membername={2}", mFamilyID, InitData.LoginID, InitData.UserName);
            try
            {
                var Result = await(await InitData.GetDataFromHostUrl(webUrl, "POST", null)).Content.ReadAsStringAsync();
                List<OptOutFamilyModel> retValue = JsonConvert.DeserializeObject<List<OptOutFamilyModel>>(Result);
                // The login is removed and saved before the process ends, so the next launch
                // starts without it.
                App.Current.Properties.Remove("LoginID");
                await App.Current.SavePropertiesAsync();
                // On iOS the current thread is aborted, and on Android the process exits with code
                // 0.
                if (Device.RuntimePlatform == "iOS")
                {
                    Thread.CurrentThread.Abort();
                }
                if (Device.RuntimePlatform == "Android")
                {
                    System.Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            // Reached only after an error or on a platform other than iOS or Android.
            overlay.IsVisible = false;
        }
        void BtnCancel_Clicked(object sender, EventArgs e)
        {
            // Only hides the code panel; the received code stays in mOTP for a later submit.
            OTPPage.IsVisible = false;
        }
        async void BtnSubmit1_Clicked(object sender, EventArgs e)
        {
            // The button is not re-enabled anywhere in this method, so each page instance allows
            // one attempt.
            BtnSubmit1.IsEnabled = false;

            if (SMSCenter != "")
            {
                // SIMInfo comes from the LoadData timer, which sets it about five seconds after
                // the page loads.
                if (SIMInfo.Granted)
                {
                    ViewSimDetails.IsVisible = true;
                }
                else
                {
                    // A random 25-character token, prefixed with "community:", is sent by SMS to
                    // the SMS center and later checked against the user's own number.
                    TokenKEY = InitData.RandomString(25);
                    string StrMessage = "community:" + TokenKEY;
                    bool isYes = await this.DisplayAlert(AppResources.Resources.Confirmation, AppResources.Resources.SendSMSInfo, AppResources.Resources.Ok, AppResources.Resources.Cancel);
                    if (isYes)
                    {
                        string response = await InitData.SendMessage(StrMessage, SMSCenter);
                        // An empty response means the send succeeded; any other text is shown as
                        // the error.
                        if (response != "")
                        {
                            await DisplayAlert("Error...!", response, AppResources.Resources.BTNClose);
                        }
                        else
                        {
                            TokenVerified = false;
                            try
                            {
                                // Counts down from 30. The first tick shows "wait 30 sec." and the
                                // thirtieth shows "wait 1 sec.", after which the token is
                                // verified.
                                int sec = 0;
                                int secMAX = 30;
                                LBLTimer1.IsVisible = true;
                                bool retValue = true;
                                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                                {
                                    Device.BeginInvokeOnMainThread(async () =>
                                    {
                                        LBLTimer1.Text = "wait " + (secMAX - sec).ToString() + " sec. for Verification";
                                        sec += 1;
                                        if (sec >= secMAX)
                                        {
                                            sec = 0;
                                            LBLTimer1.IsVisible = false;
                                            retValue = false;
                                            TokenVerified = await InitData.VerifyToken("+" + InitData.CountryCode + InitData.MobileNo, TokenKEY);
                                        }
                                    });
                                    // Shows the verify button once retValue is cleared; the
                                    // counter changes are queued to the main thread, so this can
                                    // lag one tick behind them.
                                    BtnVerified.IsVisible = !retValue;
                                    return (retValue); // True = Repeat again 
                                });
                            }
                            catch (Exception ex)
                            {
                                await DisplayAlert("SMS Error", ex.Message, "Close");
                            }
                        }
                    }
                }
            }
            else
            {
                SendOptOutCode();
            }
        }

        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page is the help base URL plus "optout", with the app language as a query
            // parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "optout?language=" + InitData.AppLanguage));
        }

        void ListSIMDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                SIMList ObjMenu = (SIMList)e.SelectedItem;
                // Clearing the selection lets the same row be picked again; the resulting null
                // selection is ignored by the check above.
                ListSIMDetail.SelectedItem = null;
                // The match is on the full text "+" + country code + number that LoadData put into
                // txtMobileNo.
                if (ObjMenu.mobileno == txtMobileNo.Text)
                {
                    OptOutFinally();
                    ViewSimDetails.IsVisible = false;
                }
                else
                {
                    // The alert is not awaited, so the handler returns at once.
                    DisplayAlert("Error...!", "Please select registered Mobileno", AppResources.Resources.BTNClose);
                }
            }
        }
    }
}
