/*
 * Shows the pending sign-ups fetched from the server, grouped under community headers, and lets
 * the user open, confirm, reject, edit or message each one through swipe actions. LoadData posts
 * the login and community ids, stores the JSON result in ListViewData, then rebuilds mListViewData
 * as one SignUpGroup per distinct community name. The search handler rebuilds the same grouped
 * collection from ListViewData without a new request. The community picker is filled at
 * construction, and choosing a community loads the native and resident city pickers for it; the
 * edit form uses those pickers, and saving posts the form and reloads the list.
 */
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSignup : ContentPage
    {
        /// <summary>
        /// Full server result from the last LoadData and the source for every regrouping, including
        /// search. It stays null until the first load completes.
        /// </summary>
        ObservableCollection<ClsNewSignUp> ListViewData;

        /// <summary>
        /// Grouped collection bound to the list. It is cleared and refilled in place, with one
        /// group per distinct communityfullname in first-seen order.
        /// </summary>
        ObservableCollection<SignUpGroup> mListViewData = new ObservableCollection<SignUpGroup>();
        /// <summary>
        /// Id of the last confirmed or rejected row, set just before its request is built.
        /// </summary>
        private int mID;
        /// <summary>
        /// Sources for the three pickers. The pickers show only names, so a selection is matched
        /// back to its record by comparing dispname or cityname against these collections.
        /// </summary>
        ObservableCollection<ClassSamajMst> PickerCommunity;
        ObservableCollection<ClassCityMst> PickerNative;
        ObservableCollection<ClassCityMst> PickerCity;
        /// <summary>
        /// mCommunityID is the community whose cities are loaded, set by the community picker or by
        /// an edit swipe. mSignupid is the id sent on save; it is zero until an edit swipe sets it.
        /// </summary>
        private int mCommunityID, mSignupid, mNativeid, mPerCityID;
        /// <summary>
        /// Names from the row being edited. LoadNativeCity uses them to preselect the matching city
        /// in each picker.
        /// </summary>
        private string mNativeName, mCityName;
        /// <summary>
        /// Customer care number and default language of the selected community, copied from its
        /// record when it is chosen.
        /// </summary>
        private string custcareno,defaultlang;
        public NewSignup()
        {
            InitializeComponent();
            // The group header and item cells are built in code, not taken from the XAML.
            ListDetail.GroupHeaderTemplate = Create_GroupHeaderTemplate();
            ListDetail.ItemTemplate = new DataTemplate(LoadSignupCellTemplate);
            BindingContext = this;
            // The list is reloaded on every appearance, so returning from a detail page shows
            // current data.
            Appearing += _Appring;

            // The help toolbar icon is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem mnuhelp = new ToolbarItem()
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                mnuhelp.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(mnuhelp);
            }

            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }

            // Starts the community request without awaiting it, so the constructor returns before
            // the picker is filled.
            LoadPicker();

            // Only user types 0 and 4 can change the community picker. For other types it stays
            // disabled, but LoadPicker still selects the community when exactly one is returned.
            if (InitData.UserType == 0 || InitData.UserType == 4)
            {
                PicCommunity.IsEnabled = true;
            }
            else
            {
                PicCommunity.IsEnabled = false;
            }

        }

        private void _Appring(object sender, EventArgs e)
        {
            // The title is restored here because opening a detail page blanks it.
            Title = "New Signup";
            LoadData();            
        }


        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null at the end raises this event again with a null item,
            // which this check skips. Clearing the selection lets the same row be tapped again.
            if (e.SelectedItem != null)
            {
                ClsNewSignUp details = (ClsNewSignUp)e.SelectedItem;
                Title = "";
                Navigation.PushAsync(new SignupInfo(Convert.ToInt32(details.signupid)));
            }
            // De-Select the row
            ListDetail.SelectedItem = null;
        }


        /// <summary>
        /// LoadData is async void and is not awaited, so IsBusy is cleared as soon as the request
        /// starts, not when the data arrives.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        /// <summary>
        /// Fetches the new sign-ups and regroups them. A failure in the request or in JSON parsing
        /// is shown in an alert. The overlay is hidden after the catch, so it closes on both paths.
        /// </summary>
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // The groups are emptied before the await, so the list shows no rows while the
                // request is pending.
                mListViewData.Clear();
                var contentfee = new FormUrlEncodedContent(new[]
                                            {
                                            new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                                            new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                                            });
                var httpClientfee = new HttpClient();
                var apiresponcefee = await httpClientfee.PostAsync(InitData.URL + "Signup/GetNewSignup", contentfee);
                List<ClsNewSignUp> dataFee = JsonConvert.DeserializeObject<List<ClsNewSignUp>>(await apiresponcefee.Content.ReadAsStringAsync());
                ListViewData = new ObservableCollection<ClsNewSignUp>(dataFee);

                if (ListViewData.Count > 0)
                {
                    #region "1) Create Group by community & Split List"
                    // Any adds a group only for a name not yet seen, so Single always finds
                    // exactly one group. Example: rows for communities A, B, A give group A with
                    // two rows, then group B with one.
                    foreach (ClsNewSignUp details in ListViewData)
                    {
                        //1)Group By:
                        if (!mListViewData.Any(SignUpGroup => SignUpGroup.CommunityName == details.communityfullname))
                        {
                            mListViewData.Add(new SignUpGroup(details.communityfullname));
                        }
                        //2) Split Records - group by
                        mListViewData.Single(SignUpGroup => SignUpGroup.CommunityName == details.communityfullname).Add(details);

                    }
                    #endregion
                    // ItemsSource is set to null first so the list rebinds even though the same
                    // collection instance is assigned again.
                    ListDetail.ItemsSource = null;
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // This counts sign-up rows, not groups.
                RecordCount.Text = $"Record(s) {ListViewData.Count()}";

            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Filters ListViewData in memory and rebuilds the groups without sending a request.
        /// </summary>
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {      
            // An empty search restores every row. The empty fallback covers text typed before the
            // first load has finished.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();
                foreach (ClsNewSignUp details in ListViewData ?? Enumerable.Empty<ClsNewSignUp>())
                {
                    //1)Group By:
                    if (!mListViewData.Any(SignUpGroup => SignUpGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new SignUpGroup(details.communityfullname));
                    }
                    //2) Split Records - group by
                    mListViewData.Single(SignUpGroup => SignUpGroup.CommunityName == details.communityfullname).Add(details);

                }
                ListDetail.ItemsSource = mListViewData;
            }
            else
            {
                // A row matches when its member name contains the text, ignoring case, or when its
                // native name or mobile number starts with the text, with case respected. Example:
                // "ra" matches member name "Kumar", and "98" matches mobile number 9812345678.
                var listviewitem = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) || 
                                                                x.nativename.StartsWith(e.NewTextValue) || x.mobileno.StartsWith(e.NewTextValue));
                mListViewData.Clear();
                foreach (ClsNewSignUp details in listviewitem)
                {
                    //1)Group By:
                    if (!mListViewData.Any(SignUpGroup => SignUpGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new SignUpGroup(details.communityfullname));
                    }
                    //2) Split Records - group by
                    mListViewData.Single(SignUpGroup => SignUpGroup.CommunityName == details.communityfullname).Add(details);

                }
                ListDetail.ItemsSource = mListViewData;
            }
            // Here the figure is the number of community groups shown, not the number of rows.
            RecordCount.Text = $"Record(s) {mListViewData.Count()}";
        }

        /// <summary>
        /// Loads the communities for this login. Any failure is ignored and leaves the picker
        /// empty, and the overlay is hidden afterwards.
        /// </summary>
        private async void LoadPicker()
        {
            overlay.IsVisible = true;
            try
            {
                var httpClient = new HttpClient();
                //Community                
                var responseCommunity = await httpClient.GetAsync(InitData.URL + "community?appsid=" + InitData.AppsIdentityName + "&personid=" + InitData.LoginID.ToString()+ "&All=True&ISSignup=False");
                List<ClassSamajMst> dataCommunity = JsonConvert.DeserializeObject<List<ClassSamajMst>>(await responseCommunity.Content.ReadAsStringAsync());
                PickerCommunity = new ObservableCollection<ClassSamajMst>(dataCommunity);

                if (PickerCommunity.Count > 0)
                {
                    PicCommunity.ItemsSource = PickerCommunity;
                    // A single community is selected at once, which raises SelectedIndexChanged
                    // and loads its cities.
                    if (PickerCommunity.Count == 1)//New user
                    {
                        PicCommunity.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception)
            {
            }

            overlay.IsVisible = false;
        }

        /// <summary>
        /// Hides the edit form but leaves its fields and mSignupid unchanged.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        /// <summary>
        /// Maps the chosen display name back to its record and loads that community's cities. The
        /// match is by dispname, so when two records share a name the first one is used.
        /// </summary>
        private void PicCommunity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A negative index means nothing is selected and is ignored.
            if (PicCommunity.SelectedIndex < 0) return;
            mCommunityID = Convert.ToInt32(PickerCommunity.FirstOrDefault(x => x.dispname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid);
            custcareno = PickerCommunity.FirstOrDefault(x => x.dispname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).custcareno;
            defaultlang = PickerCommunity.FirstOrDefault(x => x.dispname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).defaultlang;
            LoadNativeCity();
        }

        /// <summary>
        /// Fills the native and resident city pickers for mCommunityID using two requests. Each
        /// request has its own try, so a failure in the first does not stop the second. After
        /// binding, each picker is preselected with the city named in mNativeName or mCityName.
        /// </summary>
        private async void LoadNativeCity()
        {
            overlay.IsVisible = true;

            #region "Native"
            try
            {
                var httpClient = new HttpClient();

                var content = new FormUrlEncodedContent(new[]
                                          {
                                            new KeyValuePair<string, string>("communityid", mCommunityID.ToString()),                                            
                                        });
                var apiresponce = await httpClient.PostAsync(InitData.URL + "city/GetCity?native=true",content);
                List<ClassCityMst> data = JsonConvert.DeserializeObject<List<ClassCityMst>>(await apiresponce.Content.ReadAsStringAsync());

                PickerNative = new ObservableCollection<ClassCityMst>(data);

                if (PickerNative.Count > 0)
                {
                    picNative.ItemsSource = PickerNative;
                    picNative.SelectedIndex = picNative.Items.IndexOf(PickerNative.FirstOrDefault(x => x.cityname.Equals(mNativeName)).cityname.ToString());

                }
            }
            catch (Exception)
            {
            }
            #endregion

            #region "Resident"
            try
            {
                var httpClient = new HttpClient();

                var content = new FormUrlEncodedContent(new[]
                                          {
                                            new KeyValuePair<string, string>("communityid", mCommunityID.ToString()),
                                        });
                var apiresponce = await httpClient.PostAsync(InitData.URL + "city/GetCity?signup=true",content);
                List<ClassCityMst> data = JsonConvert.DeserializeObject<List<ClassCityMst>>(await apiresponce.Content.ReadAsStringAsync());

                PickerCity = new ObservableCollection<ClassCityMst>(data);

                if (PickerCity.Count > 0)
                {
                    picCity.ItemsSource = PickerCity;
                    picCity.SelectedIndex = picCity.Items.IndexOf(PickerCity.FirstOrDefault(x => x.cityname.Equals(mCityName)).cityname.ToString());

                }
            }
            catch (Exception)
            {
            }
            #endregion

            overlay.IsVisible = false;

        }

        /// <summary>
        /// Collects a message for every failed check, one per line, and saves only when every check
        /// passes.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            string strmessage = "";
            if (PicCommunity.SelectedIndex < 0)
            {
                strmessage = strmessage + "Please select your Community";
            }

            if (picNative.SelectedIndex < 0)
            {
                strmessage = strmessage + "\nPlease select your NATIVE";
            }

            if (picCity.SelectedIndex < 0)
            {
                strmessage = strmessage + "\nPlease select your RESIDENT";
            }

            // Each name part must be at least three characters long and must be a single word
            // after trimming. Example: "Ravi" passes, while "Al" and "Ravi Kumar" fail.
            if (string.IsNullOrEmpty(FName.Text) || FName.Text.Length < 3 || FName.Text.Trim().Contains(" "))
            {
                strmessage = strmessage + "\nWrong Name";
            }

            if (string.IsNullOrEmpty(MName.Text) || MName.Text.Length < 3 || MName.Text.Trim().Contains(" "))
            {
                strmessage = strmessage + "\nWrong Father/Husband Name";
            }

            if (string.IsNullOrEmpty(LName.Text) || LName.Text.Length < 3 || LName.Text.Trim().Contains(" "))
            {
                strmessage = strmessage + "\nWrong Surname";
            }

            // The minimum mobile length is the mobiledigit of the selected resident city, or 0
            // when no city is chosen, leaving only the empty and leading-zero checks. Example: a
            // mobiledigit of 10 rejects 98765 and accepts 9876543210.
            int mobiledigit = picCity.SelectedIndex < 0 ? 0 : Convert.ToInt32(PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).mobiledigit);
            if (string.IsNullOrEmpty(MobileNo.Text) || MobileNo.Text.Length < mobiledigit || MobileNo.Text.StartsWith("0"))
            {
                strmessage = strmessage + "\nWrong Mobile Number";
            }

            // Email is optional only when the resident city's countrycode is 91. With no city
            // chosen the code is empty, so email is then required.
            string countrycode = picCity.SelectedIndex < 0 ? "" : PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).countrycode;

            if (string.IsNullOrEmpty(EmailID.Text) && countrycode!="91")
            {
                strmessage = strmessage + "\nEmail ID Required";
            }

            if (strmessage == "")
            {
                AddUpdate();
            }
            else
            {
                await DisplayAlert("Error", strmessage, "Ok");
            }
        }

        /// <summary>
        /// Posts the edit form to the signup endpoint with mSignupid as the id. The response body
        /// is read but not inspected, so any reply closes the form and reloads the list.
        /// Exceptions, including those from the record lookups below, hide the overlay and show
        /// their message.
        /// </summary>
        private async void AddUpdate()
        {
            try
            {
                overlay.IsVisible = true;
                // The ids come from the pickers' current selections, not from the ids stored at
                // edit time, so any selection changed in the form is what gets saved.
                int communityid = Convert.ToInt32(PickerCommunity.FirstOrDefault(x => x.dispname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid);
                int nativeid = Convert.ToInt32(PickerNative.FirstOrDefault(x => x.cityname.Equals(picNative.Items[picNative.SelectedIndex])).cityid);
                int percityid = Convert.ToInt32(PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).cityid);
                var content = new FormUrlEncodedContent(new[]
                {
                                            new KeyValuePair<string, string>("signupid", mSignupid.ToString()),
                                            new KeyValuePair<string, string>("communityid", communityid.ToString()),
                                            new KeyValuePair<string, string>("fname", FName.Text.Trim()),
                                            new KeyValuePair<string, string>("mname", MName.Text.Trim()),
                                            new KeyValuePair<string, string>("lname", LName.Text.Trim()),
                                            new KeyValuePair<string, string>("mobileno", MobileNo.Text),
                                            new KeyValuePair<string, string>("emailid", EmailID.Text),
                                            new KeyValuePair<string, string>("nativeid", nativeid.ToString()),
                                            new KeyValuePair<string, string>("nativearea", nativearea.Text.Trim()),
                                            new KeyValuePair<string, string>("percityid", percityid.ToString()),
                                            
                });
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "signup", content);

                await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                AddEdit_Data.IsVisible = false;
                LoadData();
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }

        }


        /// <summary>
        /// Activates the swiped sign-up by sending its id and the login id. Any non-empty reply
        /// text is shown after the list reload has started.
        /// </summary>
        private async void SWP_Confirm_Invoked(object sender, EventArgs e)
        {
            var menuitem = sender as SwipeItem;
            ClsNewSignUp Model = menuitem.BindingContext as ClsNewSignUp;
            mID = Convert.ToInt32(Model.signupid);
            try
            {
                // On failure the catch does not hide the overlay; LoadData hides it when it
                // finishes.
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[]
                                          {
                                            new KeyValuePair<string, string>("signupid", mID.ToString()),
                                            new KeyValuePair<string, string>("loginid",InitData.LoginID.ToString())
                                        });
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "signup/Active", content);

                string msg = await response.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
                if (msg != "")
                {
                    await DisplayAlert("Message", msg, "Ok");
                }

            }
            catch (Exception)
            {
                // Runs when the request throws, so the list is still refreshed. On success the
                // call inside the try refreshes it.
                LoadData();
            }
        }
        /// <summary>
        /// Follows the same flow as confirm, but posts to signup/Reject with only the sign-up id.
        /// </summary>
        private async void SWP_Reject_Invoked(object sender, EventArgs e)
        {
            var menuitem = sender as SwipeItem;
            ClsNewSignUp Model = menuitem.BindingContext as ClsNewSignUp;
            mID = Convert.ToInt32(Model.signupid);
            try
            {
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[]
                                            {
                                            new KeyValuePair<string, string>("signupid", mID.ToString())
                                        });
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "signup/Reject" ,content);

                string msg = await response.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
                if (msg != "")
                {
                    await DisplayAlert("Message", msg, "Ok");
                }

            }
            catch (Exception)
            {
                LoadData();
            }

        }
        /// <summary>
        /// Copies the swiped row into the edit form and shows the form. If no community has the
        /// row's communityid, IndexOf receives null and returns -1, so no cities are loaded.
        /// </summary>
        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var menuitem = sender as SwipeItem;
            ClsNewSignUp Model = menuitem.BindingContext as ClsNewSignUp;
            mSignupid = Convert.ToInt32(Model.signupid);
            mCommunityID= Convert.ToInt32(Model.communityid);//getcommunityid
            // Changing SelectedIndex can raise SelectedIndexChanged and start a city load already.
            // The call below starts another after the names are set, so the pickers load even when
            // the index did not change.
            PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals(Convert.ToInt32(Model.communityid)))?.dispname.ToString());
            FName.Text = Model.fname;
            MName.Text = Model.mname;
            LName.Text = Model.lname;
            nativearea.Text = Model.nativearea;
            MobileNo.Text = Model.mobileno;
            EmailID.Text = Model.emailid;
            mNativeid = Convert.ToInt32(Model.nativeid);
            mPerCityID= Convert.ToInt32(Model.percityid);
            mCityName = Model.cityname;
            mNativeName = Model.nativename;
            if (PicCommunity.SelectedIndex >= 0)
            {
                LoadNativeCity();
            }
            AddEdit_Data.IsVisible = true;

        }

        private void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            var menuitem = sender as SwipeItem;
            ClsNewSignUp Model = menuitem.BindingContext as ClsNewSignUp;
            try
            {
                Xamarin.Essentials.Launcher.OpenAsync("whatsapp://send?phone=" + Model._mobileno + "&text=/");
            }
            catch (Exception ex)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
            }
        }

        /// <summary>
        /// The help address is the configured help URL followed by admin/newsignup and the current
        /// app language.
        /// </summary>
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/newsignup?language=" + InitData.AppLanguage));
        }

        /// <summary>
        /// Navigates the same way as tapping a row. The title is blanked here and restored by the
        /// Appearing handler.
        /// </summary>
        private void SWP_Open_Invoked(object sender, EventArgs e)
        {
            var menuitem = sender as SwipeItem;
            ClsNewSignUp Model = menuitem.BindingContext as ClsNewSignUp;
            Title = "";
            Navigation.PushAsync(new SignupInfo(Convert.ToInt32(Model.signupid)));
        }
    }
}
