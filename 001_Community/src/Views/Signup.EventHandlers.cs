/*
 * Handles the signup page's events: a chain of pickers loads community data from the server,
 * mobile numbers are checked, and the registration is posted. Choosing an area loads group names,
 * a group name loads groups, and a group loads communities. Choosing a community sets the support
 * number and language, then loads cities. The handlers share the page fields Picker*, mDatas,
 * mPending, custcareno and overlay. Ids are found by matching a picker's selected text against its
 * collection, so each collection must hold the items its picker shows. When the typed OTP matches
 * mOTP, AddUpdate posts the form, saves the returned signup id and replaces the main page.
 */
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class Signup : ContentPage
    {
        /// <summary>
        /// Turns each picker's selected text back into an id, posts the form and judges the result
        /// from the response text. The json variable also serves as the status: it becomes
        /// "Success" only after a positive signupid is saved, and otherwise the server text is
        /// shown.
        /// </summary>
        private async void AddUpdate()
        {
            try
            {
                overlay.IsVisible = true;
                // With no selection, SelectedIndex is -1 and Items[-1] throws. If no item matches,
                // FirstOrDefault gives null and the cast throws. Both cases reach the outer catch,
                // which shows the exception message.
                int mCommunityId = (int)PickerCommunity.FirstOrDefault(x => x.communityalias.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;

                int mNativeid = (int)PickerNative.FirstOrDefault(x => x.cityname.Equals(picNative.Items[picNative.SelectedIndex])).cityid;

                int mCityid = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).cityid;

                // signupid is always sent as 0. refid comes from mDatas, which
                // RefMobileNo_Unfocused fills. Names are trimmed, but mobile and email are sent as
                // typed.
                var values = new FormUrlEncodedContent(new[]
                    {
                    new KeyValuePair<string, string>("signupid", "0"),
                    new KeyValuePair<string, string>("communityid", mCommunityId.ToString()),
                    new KeyValuePair<string, string>("fname", FName.Text.Trim()),
                    new KeyValuePair<string, string>("mname", MName.Text.Trim()),
                    new KeyValuePair<string, string>("lname", LName.Text.Trim()),
                    new KeyValuePair<string, string>("mobileno", MobileNo.Text),
                    new KeyValuePair<string, string>("emailid", EmailID.Text),
                    new KeyValuePair<string, string>("nativeid", mNativeid.ToString()),
                    new KeyValuePair<string, string>("nativearea", nativearea.Text.Trim()),
                    new KeyValuePair<string, string>("percityid", mCityid.ToString()),
                    new KeyValuePair<string, string>("refid",mDatas.personid.ToString())
                });
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "signup", values);
                var json = await response.Content.ReadAsStringAsync();

                // A response containing "error" in any case is not parsed, and its text later
                // appears in the alert.
                if (!json.ToUpper().Contains("ERROR"))
                {
                    var _datas = new ObservableCollection<ClassSignUp>(JsonConvert.DeserializeObject<List<ClassSignUp>>(json));
                    if (_datas.Count > 0)
                    {
                        ClassSignUp _data = _datas.FirstOrDefault();
                        // Only a positive id counts as registered. A zero id leaves json as the
                        // server text.
                        if (_data.signupid > 0)
                        {
                            try
                            {
                                // The id saved under "SignupID" survives restarts because
                                // SavePropertiesAsync below writes the dictionary to storage.
                                Application.Current.Properties["SignupID"] = (int)_data.signupid;
                                // Stores the current UI culture name, such as "en-US".
                                Application.Current.Properties["Lang"] = System.Threading.Thread.CurrentThread.CurrentUICulture.ToString();
                                // If saving throws, the inner catch swallows it and json keeps the
                                // server text, so navigation then depends on that text.
                                await Application.Current.SavePropertiesAsync();
                                json = "Success";
                            }
                            catch (Exception ex)
                            { }
                        }
                    }
                }
                overlay.IsVisible = false;
                // Both checks go through ToUpper, so any server text that contains "success" in
                // any case also counts as success.
                if (!json.ToUpper().Contains("SUCCESS"))
                {
                    await DisplayAlert("Message", json, "Ok");
                }

                if (json.ToUpper().Contains("SUCCESS"))
                {
                    // custcareno was set when the community was chosen in
                    // PicCommunity_SelectedIndexChanged.
                    Application.Current.MainPage = new UnderProcess(custcareno);
                }

            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        private async void MobileNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs from the tenth character on, so each further keystroke repeats the server
            // check. Clearing the field raises this handler again with length 0.
            if(MobileNo.Text.Length >= 10)
            {
                bool Ifvender = await CheckMobileNo(MobileNo.Text);
                if(Ifvender == true)
                {
                    await DisplayAlert("Error", "Mobile No. is already registered", "Ok");
                    MobileNo.Text = "";
                }
            }
        }

        /// <summary>
        /// Returns true when the server sends back at least one row for the number. Any failure,
        /// including a body that does not parse, returns false.
        /// </summary>
        private async Task<bool> CheckMobileNo(string mobileno)
        {
            try
            {
                // Single quotes are doubled so the number stays one quoted argument: 98'7 becomes
                // 98''7.
                string query = "checkduplicatemobile '" + (mobileno ?? "").Replace("'", "''") + "'";
                var uri = new Uri(InitData.URL + "sql?query=" + query);
                var httpClient = new HttpClient();
                var response = await httpClient.GetAsync(uri);
                var json = await response.Content.ReadAsStringAsync();

                var Datas = new ObservableCollection<CheckMobileNo>(JsonConvert.DeserializeObject<List<CheckMobileNo>>(json));

                if (Datas.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Needs selections in both the area and group pickers. Without either, the index is -1,
        /// the lookup throws, and the empty catch leaves the pickers unchanged.
        /// </summary>
        private async void PicCommunityGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                var uri = new Uri(InitData.URL + "community/GetCommunity?groupname="+ PicCommunityGroup.Items[PicCommunityGroup.SelectedIndex] + "&appsid=" + InitData.AppsIdentityName +"&communitygrouparea=" + PicCommunityArea.Items[PicCommunityArea.SelectedIndex]);

                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(uri, null);
                var json = await response.Content.ReadAsStringAsync();
                var _datas = JsonConvert.DeserializeObject<List<ClassSamajMst>>(json);


                // The selection is cleared before the collection is replaced. The handler this
                // fires ignores negative indexes.
                PicCommunity.SelectedIndex = -1;
                PickerCommunity = new ObservableCollection<ClassSamajMst>(_datas);
 
                if (PickerCommunity.Count > 0)
                {
                    PicCommunity.ItemsSource = PickerCommunity;
                    // A pending record preselects the community that matches its samajid. If none
                    // matches, IndexOf(null) gives -1 and nothing is selected.
                    if (mPending != null) PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals(mPending.samajid))?.communityalias);
                    // A single community overrides any pending choice and is selected at once.
                    if (PickerCommunity.Count == 1)
                    {
                        PicCommunity.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            // The overlay is hidden after the catch, so it goes away on both success and failure.
            overlay.IsVisible = false;
        }

        private void PicCommunity_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (PicCommunity.SelectedIndex >= 0)
            {
                // A communityid of 0 sends the user to SignUpCommunity with the country code and
                // the typed number, and this page is left.
                mCommunityID = (int)PickerCommunity.FirstOrDefault(x => x.communityalias.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;
                if (mCommunityID == 0)
                {
                    Application.Current.MainPage = new SignUpCommunity(mCountryCode,MobileNo.Text);
                    return;
                }
                custcareno = PickerCommunity.FirstOrDefault(x => x.communityalias.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).custcareno;
                defaultlang = PickerCommunity.FirstOrDefault(x => x.communityalias.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).defaultlang;

                // Two app identities hide the reference-number section.
                if(InitData.AppsIdentityName == "com.zaldazo.dranonor" || InitData.AppsIdentityName.ToUpper().Contains("GALDELIN"))
                {
                    STK_RefNo.IsVisible = false;
                }

                // The city lists load only after a real community is chosen, so the city lookups
                // depend on this step.
                LoadNativeCity();
            }
        }

        private void BTNOTPClose_Clicked(object sender, EventArgs e)
        {
            Cont_OTP.IsVisible = false;
        }

        private void txtOTP_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The comparison runs only when the length equals otpDigit. With otpDigit 4, the
            // fourth digit triggers it.
            if (txtOTP.Text.Length == otpDigit)
            {
                if (txtOTP.Text != mOTP)
                {
                    // Clearing the field fires this handler again with length 0, which does
                    // nothing.
                    txtOTP.Text = "";
                    // DisplayAlert is not awaited, so the handler returns while the alert is still
                    // open.
                    DisplayAlert("Ohhh", "Wrong OTP", "Close");
                }
                else
                {
                    Cont_OTP.IsVisible = false;
                    // AddUpdate is async void and runs on its own. Its errors surface through its
                    // own alert.
                    AddUpdate();
                }
            }
        }

        private async void RefMobileNo_Unfocused(object sender, FocusEventArgs e)
        {
            // Runs when focus leaves the field, which RefMobileNo_TextChanged also forces once the
            // limit is reached.
            if (RefMobileNo.Text != "")
            {
                overlay.IsVisible = true;
                try
                {
                    int mNativeID = (int)PickerNative.FirstOrDefault(x => x.cityname.Equals(picNative.Items[picNative.SelectedIndex])).cityid;
                    int mCommunityID = (int)PickerCommunity.FirstOrDefault(x => x.communityalias.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;
                    int mCityID = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).cityid;
                    var httpClient = new HttpClient();
                    // Sends the reference number together with the chosen native, city and
                    // community ids. The number's quotes are doubled.
                    var response = await httpClient.PostAsync(InitData.URL + "sql/GetJsonResult?query=sp_getnativeidfromMobileNo '" + (RefMobileNo.Text ?? "").Replace("'", "''") + "'," + mNativeID.ToString() + "," + mCityID.ToString() + "," + mCommunityID.ToString(), null);
                    var json = await response.Content.ReadAsStringAsync();

                    // An empty body means no match. mDatas is then reset to a new object whose ids
                    // are 0, so AddUpdate sends refid 0.
                    if (json != "")
                    {
                        var _datas = new ObservableCollection<ClassRefMobileNo>(JsonConvert.DeserializeObject<List<ClassRefMobileNo>>(json));
                        mDatas = _datas.FirstOrDefault();
                    }
                    else
                    {
                        mDatas = new ClassRefMobileNo();
                        RefMobileNo.Text = "";
                        await DisplayAlert("Error", "Reference Mobile no. not exists", "Close");
                    }
                }
                catch (Exception ex)
                {
                }
                overlay.IsVisible = false;
            }
        }

        private void picNative_SelectedIndexChanged(object sender, EventArgs e)
        {
            var obj = picNative.Items[picNative.SelectedIndex];
        }

        private void picCity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The city's mobiledigit caps the reference number's length, and its countrycode gets
            // a plus sign: 91 shows as +91.
            int mLimit  = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).mobiledigit;
            RefMobileNo.MaxLength = mLimit;
            TXTCountryCode.Text = "+" + PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).countrycode;
        }

        private void RefMobileNo_TextChanged(object sender, TextChangedEventArgs e)
        {
            int mLimit = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).mobiledigit;
            // Reaching the limit exactly removes focus, which raises RefMobileNo_Unfocused and its
            // lookup.
            if (RefMobileNo.Text.Length == mLimit)
            {
                RefMobileNo.Unfocus();
            }
        }

        private void BTNResendOtp_Clicked(object sender, EventArgs e)
        {
            // Resending uses the chosen city's country code and the user's own number, not the
            // reference number.
            string mcountrycode = PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).countrycode;

            sendOTP(mcountrycode,MobileNo.Text);
        }

        private async void PicCommunityArea_SelectedIndexChanged(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                // The first step in the picker chain: the area decides which group names the
                // server returns.
                var uri = new Uri(InitData.URL + "community/GetCommunityGroupName?grouparea=" + PicCommunityArea.Items[PicCommunityArea.SelectedIndex] + "&appsid=" + InitData.AppsIdentityName);

                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(uri, null);
                var json = await response.Content.ReadAsStringAsync();
                var _datas = JsonConvert.DeserializeObject<List<ClassCommunityGroupName>>(json);

                PickerCommunityGroupName = new ObservableCollection<ClassCommunityGroupName>(_datas);

                if (PickerCommunityGroupName.Count > 0)
                {
                    PicCommunityGroupName.ItemsSource = PickerCommunityGroupName;
                    // When the server returns only one group name, it is selected, which starts
                    // PicCommunityGroupName_SelectedIndexChanged without any tap.
                    if (PickerCommunityGroupName.Count == 1)
                    {
                        PicCommunityGroupName.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            overlay.IsVisible = false;
        }

        private async void PicCommunityGroupName_SelectedIndexChanged(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                // Sends both the area and the group name, so changing the area afterwards leaves
                // this list out of date until a group name is chosen again.
                var uri = new Uri(InitData.URL + "community/GetGroupTitle?grouparea=" + PicCommunityArea.Items[PicCommunityArea.SelectedIndex] + "&appsid=" + InitData.AppsIdentityName+ "&communitygroupname="+PicCommunityGroupName.Items[PicCommunityGroupName.SelectedIndex]);

                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(uri, null);
                var json = await response.Content.ReadAsStringAsync();
                var _datas = JsonConvert.DeserializeObject<List<ClassCommunityGroup>>(json);


                PickerCommunityGroup = new ObservableCollection<ClassCommunityGroup>(_datas);


                if (PickerCommunityGroup.Count > 0)
                {
                    PicCommunityGroup.ItemsSource = PickerCommunityGroup;
                    if (PickerCommunityGroup.Count == 1)
                    {
                        // Selecting a single group in the same way continues the chain into
                        // PicCommunityGroup_SelectedIndexChanged.
                        PicCommunityGroup.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            overlay.IsVisible = false;
        }
    }
}
