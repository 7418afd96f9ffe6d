/*
 * Logs a user in by mobile number. The user picks a country and types a number, and once the digit
 * count matches that country's length, the number is checked with the server. Unknown numbers go
 * to signup. Known ones are verified by a server OTP, by matching a SIM number read from the
 * device, or by an SMS token that is verified after 30 seconds. Every success path sends
 * "LoginSuccess", which the constructor routes to GoAhead to persist the login and open the
 * dashboard. State shared between steps lives in InitData (LoginID, MobileNo, AlternateNo, mOTP).
 */
using Community.Controls;
using Community.Helpers;
using Community.Models;
using Community.Services;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class Login : ContentPage
    {
        /// <summary>
        /// Country list from the server: the picker's item text is matched against _countrycode,
        /// countrycode holds the dialing digits, and mobiledigit is the required number length.
        /// </summary>
        ObservableCollection<ClassCountryCode> PickerCountryCode;
        /// <summary>
        /// Communities shown in the call-us list; selecting one dials its custcareno.
        /// </summary>
        ObservableCollection<ClassSamajMst> PickerCommunity;
        /// <summary>
        /// Flipped each time a default-coloured cell is painted, so colours alternate in the order
        /// cells appear rather than by row index.
        /// </summary>
        bool isRowEven = false;

        public Login()
        {
            InitializeComponent();
            CallUS.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    View_CallUS.IsVisible = true;
                })
            });
            
            LBLReadAgree.GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() =>
                {
                    ViewTermsCond();
                })
            });

            // Appearing fires on every showing of the page, so the lists are reloaded each time.
            this.Appearing += Appring;
            // The subscription has no source filter, so a "LoginSuccess" sent by any Page, not
            // only this one, runs GoAhead.
            MessagingCenter.Subscribe<Page>(this, "LoginSuccess", (p) =>
            {
                GoAhead();
            });
        }
        private void Appring(object sender, EventArgs e)
        {
            LoadPicker();
            txtMobile.Focus();
        }

        private void TxtMobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Dots are stripped before the country check and the other separators after it, for
            // example "98765-43210" becomes "9876543210".
            string MobileNo = txtMobile.Text.Replace(".", "");
            // With no country chosen there is no length to check the number against.
            if (PicCountryCode.SelectedIndex < 0) return;
            MobileNo = MobileNo.Replace("-", "").Replace("#", "").Replace("*", "").Replace("+", "").Replace(",", "").Replace("(", "").Replace(")", "").Replace("/", "").Replace("N", "").Replace(";", "");
            // The country's digit count is found by matching the picker's selected text to
            // _countrycode.
            int Length = (int)PickerCountryCode.Where(x => x._countrycode.Equals(PicCountryCode.Items[PicCountryCode.SelectedIndex])).FirstOrDefault().mobiledigit;
            if (MobileNo.Length > Length)
            {
                // Assigning Text raises TextChanged again, so this handler re-enters before the
                // rest of this call runs.
                txtMobile.Text = e.OldTextValue ?? "";
            }
            // Cutting a longer text back to a full number brings back a number already checked.
            if (MobileNo.Length == Length && (e.OldTextValue ?? "").Length <= Length)
            {
                Stk_Terms.IsVisible = false;
                CheckExists();
            }
            if (txtMobile.Text.ToString() != MobileNo)
            {
                txtMobile.Text = MobileNo;
            }
        }
        /// <summary>
        /// Posts the cleaned number and dialing code to Login/CheckExistingLogin, which returns a
        /// JSON array of OTPModel. An empty array sends the user to Signup. Otherwise the person id
        /// and registered numbers are stored in InitData for later steps, and the verification
        /// route is chosen from otprequired and smscenter.
        /// </summary>
        private async void CheckExists()
        {
            try
            {
                bool retvalue = false;
                string SMSCenter = "";
                overlay.IsVisible = true;
                // The dialing code is read before the await, so it reflects the selection at the
                // moment the check started.
                string strCountryCode = PickerCountryCode.Where(x => x._countrycode.Equals(PicCountryCode.Items[PicCountryCode.SelectedIndex])).FirstOrDefault().countrycode;
                var formcontent = new FormUrlEncodedContent(new[]
                     {
                        new KeyValuePair<string, string>("mobileno",txtMobile.Text),
                        new KeyValuePair<string, string>("countrycode",strCountryCode),
                    });
                var response = await InitData.GetDataFromHostUrl(InitData.URL + "Login/CheckExistingLogin", "Post", formcontent);
                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                var resultjson = new ObservableCollection<OTPModel>(Newtonsoft.Json.JsonConvert.DeserializeObject<List<OTPModel>>(result));
                if (resultjson.Count > 0)
                {
                    var rslt = resultjson.FirstOrDefault();
                    InitData.LoginID = (int)rslt.personid;
                    InitData.MobileNo = rslt.mobileno;
                    InitData.AlternateNo = rslt.alternateno;
                    retvalue = rslt.otprequired;
                    SMSCenter = rslt.smscenter;
                    overlay.IsVisible = false;
                    // A person id of 0 ends the flow here with nothing shown.
                    if (InitData.LoginID != 0)
                    {
                        // A missing SMS centre or a server-required OTP always takes the OTP
                        // route.
                        if ((SMSCenter == "" || SMSCenter == null) || retvalue)
                        {
                            LoginWithOTP();
                        }
                        else
                        {
                            if (InitData.SIMInfo.Granted)
                            {
                                if (InitData.SIMInfo.MobileNumbers.Count > 0)
                                {
                                    foreach (var item in InitData.SIMInfo.MobileNumbers)
                                    {
                                        // Device SIM numbers are compared in full international
                                        // form, for example "+" + "91" + "9876543210" gives
                                        // "+919876543210".
                                        if (item.mobileno == "+" + strCountryCode + txtMobile.Text)
                                        {
                                            MessagingCenter.Send<Page>(this, "LoginSuccess");
                                            return;
                                        }
                                    }
                                    // With no matching SIM, the list is shown for the user to pick
                                    // from, sized at 100 units per row.
                                    ListSIMDetail.ItemsSource = InitData.SIMInfo.MobileNumbers;
                                    ListSIMDetail.HeightRequest = InitData.SIMInfo.MobileNumbers.Count * 100;
                                    ViewSimDetails.IsVisible = true;
                                }
                                else
                                {
                                    LoginWithOTP();
                                }
                            }
                            else
                            {
                                // Without SIM permission, a 25-character random token is texted to
                                // the SMS centre and later checked by VerifyToken.
                                TokenKEY = InitData.RandomString(25);
                                await LoginWithSendSMS("community:" + TokenKEY, SMSCenter);
                            }
                        }
                    }
                }
                else
                {
                    // Signup receives the dialing code first and the number second.
                    Application.Current.MainPage = new Signup(strCountryCode, txtMobile.Text);
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }
        
        /// <summary>
        /// Asks Login/SendOTP to issue a code and keeps the raw response body in InitData.mOTP,
        /// which BtnSubmit_Clicked compares with what the user types. An empty or null body leaves
        /// any earlier mOTP in place. Callers do not await this method.
        /// </summary>
        private async void LoginWithOTP()
        {
            try
            {
                overlay.IsVisible = true;
                string strCountryCode = PickerCountryCode.Where(x => x._countrycode.Equals(PicCountryCode.Items[PicCountryCode.SelectedIndex])).FirstOrDefault().countrycode;
                var content2 = new FormUrlEncodedContent(new[]
                     {
                        new KeyValuePair<string, string>("mobileno",txtMobile.Text),
                        new KeyValuePair<string, string>("countrycode",strCountryCode),
                    });
                var response2 = await InitData.GetDataFromHostUrl(InitData.URL + "Login/SendOTP", "Post", content2);
                string result2 = await response2.Content.ReadAsStringAsync();
                if (result2 != "" && result2 != null)
                {
                    InitData.mOTP = result2;
                }
                overlay.IsVisible = false;
            }
            catch (Exception ex) { overlay.IsVisible = false; await DisplayAlert("Error", ex.Message, "Ok"); return; }
            // The OTP and terms panel opens only once an expected code is held, and the entry box
            // is cleared for the new code.
            if (InitData.mOTP != "")
            {
                Stk_Terms.IsVisible = true;
                txtOTP.Text = "";
            }
        }
        /// <summary>
        /// Sends messageText by SMS to recipient. An empty string from SendMessage is treated as
        /// success; any other result falls back to the OTP route.
        /// </summary>
        private async Task LoginWithSendSMS(string messageText, string recipient)
        {
            if (await InitData.SendMessage(messageText, recipient) == "")
            {
                // The number is locked during the wait so the number verified at the end is the
                // one the token was sent for.
                txtMobile.IsReadOnly = true;
                int sec = 0;
                int secMAX = 30;
                LBLTimer1.IsVisible = true;
                bool retValue = true;
                // Ticks once a second. The label counts down from "wait 30 sec." and after the
                // 30th tick the token is verified against the full international number.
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
                            // Returning false from the timer callback stops further ticks.
                            retValue = false;
                            string strCountryCode = PickerCountryCode.Where(x => x._countrycode.Equals(PicCountryCode.Items[PicCountryCode.SelectedIndex])).FirstOrDefault().countrycode;
                            if (await InitData.VerifyToken("+" + strCountryCode + txtMobile.Text, TokenKEY))
                            {
                                MessagingCenter.Send<Page>(this, "LoginSuccess");
                                return;
                            }
                            await DisplayAlert("Error", "send verification SMS from registerd mobile no.....!", "Close");
                            // On failed verification the number becomes editable again, so a new
                            // check can start.
                            txtMobile.IsReadOnly = false;
                        }
                    });
                    return retValue;
                });
            }
            else
            {
                LoginWithOTP();
            }
        }
        private void BtnSignup_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new Signup(txtMobile.Text, "");
        }
        private async void GoAhead()
        {
            overlay.IsVisible = true;
            // Application.Properties plus SavePropertiesAsync keep the login id across app
            // restarts.
            Application.Current.Properties["LoginID"] = InitData.LoginID;
            await Application.Current.SavePropertiesAsync();

            //Saving Language Selection
            
            InitData.AppLanguage = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
            // The current UI culture name, such as "en-US", is posted as the person's language.
            // The response is not read.
            var formcontent2 = new FormUrlEncodedContent(new[]
                     {
                        new KeyValuePair<string, string>("personid",InitData.LoginID.ToString()),
                        new KeyValuePair<string, string>("langcode",InitData.AppLanguage),
                    });
            await InitData.GetDataFromHostUrl(InitData.URL + "Language/LanguageChange", "post", formcontent2);

            InitData.mLoginID = InitData.LoginID;
            InitData.OpenDashboard(InitData.LoginID);
        }


        /// <summary>
        /// Loads the country list, the community contacts and the EULA link in separate try blocks,
        /// so a failure in one does not stop the others. It then picks a default country and starts
        /// a short timer that fills the SIM list.
        /// </summary>
        private async void LoadPicker()
        {
            overlay.IsVisible = true;

            try
            {
                // Single quotes in the app identity name are doubled because the name is placed
                // inside a quoted SQL string literal in the query.
                HttpResponseMessage response = await InitData.GetDataFromHostUrl(InitData.URL + "sql?query=GetAllCountryCode '"+ (InitData.AppsIdentityName ?? "").Replace("'", "''") + "'", "Get", null);
                if (response != null)
                {
                    string result = await response.Content.ReadAsStringAsync();
                    List<ClassCountryCode> resultjson = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClassCountryCode>>(result);
                    PickerCountryCode = new ObservableCollection<ClassCountryCode>(resultjson);
                    if (PickerCountryCode.Count > 0)
                    {
                        PicCountryCode.ItemsSource = PickerCountryCode;
                        // Defaults to dialing code "91". If that is absent, IndexOf gives -1 and
                        // nothing is selected. Setting the index also raises
                        // PicCountryCode_SelectedIndexChanged.
                        PicCountryCode.SelectedIndex = PicCountryCode.Items.IndexOf(PickerCountryCode.Where(x => x.countrycode.Equals("91")).FirstOrDefault()?._countrycode.ToString());
                    }
                }
            }
            catch (Exception ex) { await DisplayAlert("Error", ex.Message, "Close"); }

            try
            {
                using (var client = new HttpClient())
                {
                    string PURL = InitData.URL + "community?appsid="+InitData.AppsIdentityName + "&personid=0&All=False&ISSignup=True";
                    var response = await client.GetAsync(PURL);
                    string result = await response.Content.ReadAsStringAsync();
                    var resultjson = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClassSamajMst>>(result);
                    PickerCommunity = new ObservableCollection<ClassSamajMst>(resultjson);
                    if (PickerCommunity.Count > 0)
                    {
                        ListCallUs.ItemsSource = PickerCommunity;
                    }
                }
            }
            catch (Exception) { }
            
            try
            {
                using (var client = new HttpClient())
                {
                    string PURL = InitData.URL + "community/geteula?appsid="+ InitData.AppsIdentityName;
                    var response = await client.GetAsync(PURL);
                    string result = await response.Content.ReadAsStringAsync();
                    var resultjson = new ObservableCollection<ClassSamajMst>(Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClassSamajMst>>(result));
                    if (resultjson.Count > 0)
                    {
                        // Only the first entry's eulalink is kept; ViewTermsCond opens it.
                        InitData.EULAURL = resultjson.FirstOrDefault().eulalink;
                    }
                }
            }
            catch (Exception) { }

            if (Device.RuntimePlatform == "iOS")
            {
                CrossFirebasePushNotification.Current.RegisterForPushNotifications();
            }

            // A country from the device location overrides the "91" default when its code matches
            // an entry's mapcountrycode.
            if (InitData.modelLocation.Countrycode != "")
            {
                // The null-conditional guards the case where the country request failed before
                // PickerCountryCode was assigned.
                var cntry = PickerCountryCode?.Where(x => x.mapcountrycode.Equals(InitData.modelLocation.Countrycode)).FirstOrDefault();
                if (cntry != null)
                {
                    PicCountryCode.SelectedIndex = PicCountryCode.Items.IndexOf(cntry._countrycode.ToString());
                }
            }

            try
            {
                //Get Device Details
                int sec = 0, secMAX = 5;
                bool retValue = true;
                // After 5 one-second ticks, the SIM list is filled if permission was granted, and
                // then the timer stops.
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        sec++;
                        if (sec >= secMAX)
                        {
                            sec = 0;
                            retValue = false;
                            if (InitData.SIMInfo.Granted)
                            {
                                ListSIMDetail.ItemsSource = InitData.SIMInfo.MobileNumbers;
                                ListSIMDetail.HeightRequest = InitData.SIMInfo.MobileNumbers.Count * 100;
                            }
                        }
                    });
                    return retValue;
                });
            }
            catch (Exception ex) { await DisplayAlert("Error", ex.Message, "Close"); }
            // The overlay is hidden here while the SIM timer may still be running.
            overlay.IsVisible = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            // Only cells still at the default colour are painted, so a cell that reappears keeps
            // its colour and does not flip the alternation.
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                // Update Color
                if (isRowEven)
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                else
                    cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());

                // Toggle status
                isRowEven = !isRowEven;
            }
        }

        private void ListCallUs_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClassSamajMst _selectedItem = (ClassSamajMst)e.SelectedItem;
                // The custcareno is dialled through a tel: URI.
                Launcher.OpenAsync(new Uri("tel:" + _selectedItem.custcareno));
            }
            // Clearing the selection lets the same row be tapped again. The re-raised event
            // carries null and is skipped by the check above.
            ListCallUs.SelectedItem = null;
        }

        private void ListCallUs_Refreshing(object sender, EventArgs e)
        {
        }
        private void btnView_CallUS_Close_Clicked(object sender, EventArgs e)
        {
            View_CallUS.IsVisible = false;
        }

        private void ViewTermsCond()
        {
            // InitData.EULAURL is set by LoadPicker from the geteula response.
            Launcher.OpenAsync(new Uri(InitData.EULAURL));
        }

        private void SW_Agree_IsCheckedChanged(object sender, TappedEventArgs e)
        {
            // Submit is enabled only while the agreement box is checked.
            if(SW_Agree.IsChecked)
            {
                BtnSubmit.IsEnabled = true;
            }
            else
            {
                BtnSubmit.IsEnabled = false;
            }
        }
        private void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // Login needs both the server's code and a typed number equal to the registered
            // primary or alternate number. Either mismatch shows "Wrong OTP".
            if(InitData.mOTP == txtOTP.Text)
            {
                if(InitData.MobileNo == txtMobile.Text || InitData.AlternateNo == txtMobile.Text)
                {
                    MessagingCenter.Send<Page>(this, "LoginSuccess");
                    return;
                }
            }
            DisplayAlert("Error", "Wrong OTP", "Ok");
        }

        private void BtnNewCommunity_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new SignUpCommunity("", "");
        }

        private void PicCountryCode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps CountryCode set to the selected country's dialing digits, for use by
            // ListSIMDetail_ItemSelected.
            CountryCode = PickerCountryCode.Where(x => x._countrycode.Equals(PicCountryCode.Items[PicCountryCode.SelectedIndex])).FirstOrDefault().countrycode;
        }

        private void ListSIMDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                SIMList _selectedItem = (SIMList)e.SelectedItem;
                // Clearing the selection re-raises this event with null, which the outer check
                // ignores.
                ListSIMDetail.SelectedItem = null;
                // The chosen SIM must match "+" + dialing code + typed number, the same form used
                // in CheckExists.
                if (_selectedItem.mobileno == "+" + CountryCode + txtMobile.Text)
                {
                    ViewSimDetails.IsVisible = false;
                    MessagingCenter.Send<Page>(this, "LoginSuccess");
                }
                else
                {
                    DisplayAlert("Error...!", "Please select registered Mobileno", Community.AppResources.Resources.BTNClose);
                }
            }
        }
    }
}
