/*
 * Code-behind for a page that lists family records for one native place and lets the user search,
 * add, edit, delete, block-inspect and move a family to another community, all through HTTP calls
 * to InitData.URL. The constructor wires the UI and starts loading picker data; every Appearing
 * event reloads the family list through LoadData, which refills ListViewData, the source for
 * searching. The add/edit panel (AddEdit_Data) is validated in BtnSave_Clicked and then posted by
 * AddUpdateData. The move panel (Move_Data) depends on PicCommunity_SelectedIndexChanged filling
 * its native and city pickers through LoadNativeCity. Save, delete and move all call LoadData
 * afterwards so the list reflects the server.
 */
using Community.Models;
using Community.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyMst : ContentPage
    {
        /// <summary>
        /// When non-empty, a save also requires txtOTP to match this value; it starts empty, so
        /// that check is skipped until something assigns it.
        /// </summary>
        string mOTP = "";
        int otpDigit = 4;
        string oldMobileNo;
        /// <summary>
        /// Family ID sent as familyid on save, as tID on delete and as the first argument of a
        /// move; 0 is what the floating add button sets before opening a blank form.
        /// </summary>
        int mID = 0;
        int mPersonid = 0;
        /// <summary>
        /// Full unfiltered result of the last LoadData; the search handler filters from this copy
        /// so clearing the search restores every row.
        /// </summary>
        ObservableCollection<ModelFamilyMst> ListViewData;
        ObservableCollection<ModelTrashData> ListTrashViewData;
        /// <summary>
        /// Native places for the add/edit form's nativename picker, loaded once in LoadPickerData;
        /// PickerNative below serves the move form instead.
        /// </summary>
        ObservableCollection<ClassCityMst> PickerDatas_Native;
        /// <summary>
        /// Resident cities for the add/edit form; each entry also carries countrycode and
        /// mobiledigit, which drive email and mobile validation.
        /// </summary>
        ObservableCollection<ModelCityMst> PickerDatas_City;
        ObservableCollection<ClassSamajMst> PickerCommunity;
        ObservableCollection<ClassCityMst> PickerNative;
        ObservableCollection<ClassCityMst> PickerCity;

        /// <summary>
        /// Alternation flag shared across Cell_Appearing calls; LoadData resets it so each reload
        /// starts colouring from the same row colour.
        /// </summary>
        bool isRowEven = false;

        /// <summary>
        /// Native place this page was opened for; it filters the server query in LoadData.
        /// </summary>
        int mNativeID = 0;
        int mCommunityID = 0;
        /// <summary>
        /// Name preselected in picCity when the move form's city list loads.
        /// </summary>
        string mResident = "";
        string mNativeName = "";
        /// <summary>
        /// Cached by Cityname_SelectedIndexChanged from the selected city; BtnSave_Clicked reads
        /// its own local copies from the same city entry instead.
        /// </summary>
        int mobiledigit = 0;
        string countrycode = "";
        /// <summary>
        /// Builds the page for one native place; _nativename becomes the title and the default
        /// native selection for new records.
        /// </summary>
        public FamilyMst(int _nativeid,string _nativename)
        {
            InitializeComponent();
            LoadDataTemplate();
            // ListTrash gets its own cell template from CreateFamilyCell, separate from the
            // template LoadDataTemplate sets up.
            ListTrash.ItemTemplate = new DataTemplate(CreateFamilyCell);
            mNativeID = _nativeid;
            mNativeName = _nativename;

            // The help toolbar icon is added only when a help address is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem help = new ToolbarItem()
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                help.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(help);
            }

            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }
               
                // LoadPickerData is async void, so the constructor continues while the picker
                // lists are still downloading.
                LoadPickerData();
            this.FloatingActionButton.IsVisible = true;

            // User types 0, 2 and 4 see the admin-point field and the delete button; other types
            // have them hidden.
            if (InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType==4)
            {
                this.stk_adminpoint.IsVisible = true;
                this.BtnDelete.IsVisible = true;
            }
        

            // Hooking Appearing rather than loading once means the list is refetched every time
            // the page comes back, for example after returning from FamilyDetails.
            this.Appearing += _Appring;
        }

        /// <summary>
        /// Restores the title, which ListDetail_ItemSelected blanks before navigating away, and
        /// reloads the list.
        /// </summary>
        private void _Appring(object sender, EventArgs e)
        {
            this.Title = mNativeName;
             LoadData();
        }

        /// <summary>
        /// LoadData is not awaited and returns at its first await, so IsBusy goes back to false
        /// almost at once; the overlay is what stays up during the request.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
            
        }

        /// <summary>
        /// Opens a blank add form; mID and mPersonid are reset to 0 so the save is sent with
        /// familyid 0.
        /// </summary>
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mID = 0;
            mPersonid = 0;
            this.membername.Text = "";
            // An index of 0 or less (nothing chosen, or the first entry) is replaced by the entry
            // whose text equals the page's native name; if no entry matches, IndexOf yields -1 and
            // the picker stays unselected.
            if (nativename.SelectedIndex <= 0)
            {
                nativename.SelectedIndex = nativename.Items.IndexOf(mNativeName);
            }
            if (cityname.SelectedIndex <= 0)
            {
                cityname.SelectedIndex = 0;
            }
            this.mobileno.Text ="";
            oldMobileNo = "";
            this.emailid.Text = "";
            // The admin point defaults to "0" so the posted value is never empty for a new record.
            this.adminpoint.Text = "0";
            hidecontacts.IsChecked = false;
            isblocked.IsChecked = false;
            this.AddEdit_Data.IsVisible = true;
        }
        /// <summary>
        /// Colours each row alternately, but only while its background is still Color.Default, so a
        /// recycled cell keeps the colour it was first given instead of flipping again.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            if (cell != null && cell.View != null)
            {
                if (cell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }

                    isRowEven = !isRowEven;
                }
            }
        }

        /// <summary>
        /// Collects every failed rule into _errMsg and sets _validationFlag; only when no rule
        /// failed is AddUpdateData called, otherwise one alert shows the joined messages.
        /// </summary>
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            bool _validationFlag = false;
            string _errMsg = "";

            // A city must be chosen first because the country code and mobile length below come
            // from the selected city entry.
            if (PickerDatas_City == null || cityname.SelectedIndex < 0)
            {
                DisplayAlert("Error", "City is required", "Close");
                return;
            }
            // The city is located by matching its cityname to the picker's display text; if no
            // entry matched, FirstOrDefault would return null and reading countrycode would throw.
            string countrycode = PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(cityname.Items[cityname.SelectedIndex])).countrycode;
            int mobiledigit = (int)PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(cityname.Items[cityname.SelectedIndex])).mobiledigit;
            switch (String.IsNullOrEmpty(this.membername.Text))
            {
                case true:
                    _validationFlag = true;
                    _errMsg = _errMsg + "Member Name to Short";
                    this.membername.BackgroundColor = Color.Red;
                    this.membername.TextColor = Color.White;
                    this.membername.Focus();
                    break;
                default:
                    // A non-empty name still fails unless it has at least 15 characters; for
                    // example a 12-character name is flagged in red and focused.
                    if (String.IsNullOrEmpty(this.membername.Text) || this.membername.Text.Length < 15)
                    {
                        _validationFlag = true;
                        _errMsg = _errMsg + "Member Name to Short";
                        this.membername.BackgroundColor = Color.Red;
                        this.membername.TextColor = Color.White;
                        this.membername.Focus();
                    }
                    break;
            }


            if (String.IsNullOrEmpty(this.nativearea.Text) || this.nativearea.Text.Length < 3)
            {
                _validationFlag = true;
                _errMsg = _errMsg + "Khadki-Pole-Mahollo is wrong";
            }

            // Email is required only when the city's country code is not "91"; a city with code
            // "1" and a blank email fails, while a "91" city may leave it empty.
            switch (String.IsNullOrEmpty(this.emailid.Text) && countrycode != "91")
            {
                case true:
                    _validationFlag = true;
                    _errMsg = _errMsg + "Email ID is Required";
                    this.emailid.BackgroundColor = Color.Red;
                    this.emailid.TextColor = Color.White;
                    this.emailid.Focus();
                    break;
            }

            // User type 0 skips the mobile check entirely; for everyone else the number must be at
            // least the city's mobiledigit long, so with mobiledigit 10 the 8-character "98765432"
            // fails.
            if (InitData.UserType != 0)
            {
                switch (String.IsNullOrEmpty(this.mobileno.Text) || mobileno.Text.Length < mobiledigit)
                {
                    case true:
                        _validationFlag = true;
                        _errMsg = _errMsg + "Mobile no is required";
                        this.mobileno.BackgroundColor = Color.Red;
                        this.mobileno.TextColor = Color.White;
                        break;
                }
            }

            // The OTP comparison runs only once every other rule passed and an OTP is pending; a
            // mismatch reveals Cont_OTP and blocks the save.
            if (_errMsg == "" && mOTP != "")
            {
                if (txtOTP.Text == "" || mOTP != txtOTP.Text)
                {
                    _validationFlag = true;
                    Cont_OTP.IsVisible = true;
                }
            }

                switch (_validationFlag)
            {
                case false:
                    AddUpdateData();
                    break;
                default:
                    DisplayAlert("Error", _errMsg, "Close");
                    break;
            }
          
        }

        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            this.AddEdit_Data.IsVisible = false;
        }

        /// <summary>
        /// Unblocked families open their detail page; blocked ones instead show the record's logs
        /// text in the Cont_Blocked panel.
        /// </summary>
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            if (e.SelectedItem != null)
            {
                this.Title = "";
                var item = e.SelectedItem;
                ModelFamilyMst _item = (ModelFamilyMst)e.SelectedItem;
                if (_item.isblocked == false)
                {
                    // The title is cleared before pushing so the back button on the next page
                    // carries no text; _Appring sets it again on return.
                    Navigation.PushAsync(new FamilyDetails((int)_item.communityid,(int)_item.familyid, _item.membername));
                } else
                {
                    BlockedText.Text = _item.logs;
                    Cont_Blocked.IsVisible = true;
                }
            }
            // Clearing the selection lets the same row be tapped again, since ItemSelected fires
            // only on a change; the resulting null selection is ignored by the check above.
            ListDetail.SelectedItem = null;
           
        }

        /// <summary>
        /// Fetches this native place's families for the logged-in user, replaces ListViewData and
        /// updates RowCounts with the number of records.
        /// </summary>
        protected async void LoadData()
        {
            this.overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "family/GetFamilyMst?nativeid=" + mNativeID.ToString() + "&loginid=" + InitData.LoginID.ToString(), null);

                string content = await response.Content.ReadAsStringAsync();
                List<ModelFamilyMst> _itemsList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ModelFamilyMst>>(content);
                ListViewData = new ObservableCollection<ModelFamilyMst>(_itemsList);
                // An empty result sets ItemsSource to null rather than to an empty collection.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // Any network or parse failure lands in the empty catch, leaving the previous list
                // and count on screen; the overlay is hidden either way.
                RowCounts.Text = String.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (Exception)
            {
            }
            this.overlay.IsVisible = false;
        }

        

        /// <summary>
        /// Fills three pickers in sequence: natives for the add form, resident cities for the add
        /// form, and communities for the move form. Each request has its own try block, so a
        /// failure in one still lets the later ones run.
        /// </summary>
        private async void LoadPickerData()
        {
            this.overlay.IsVisible = true;

            try
            {
                HttpClient client_Native = new HttpClient();
                var response_Native = await client_Native.PostAsync(InitData.URL + "city/native?communityid=" + InitData.CommunityID.ToString()+"&personid="+InitData.LoginID.ToString(), null);

                string content_Native = await response_Native.Content.ReadAsStringAsync();
                List<ClassCityMst> _itemsList_Native = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClassCityMst>>(content_Native);
                PickerDatas_Native = new ObservableCollection<ClassCityMst>(_itemsList_Native);
                if (PickerDatas_Native.Count > 0)
                {
                    nativename.ItemsSource = PickerDatas_Native;
                }
            }
            catch (Exception)
            {
            }


            try
            {
                var kvList = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string,string>("communityid",InitData.CommunityID.ToString()),
                };
                var urlPostContent = new FormUrlEncodedContent(kvList);
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "city/GetCity?resident=true", urlPostContent);

                string content = await response.Content.ReadAsStringAsync();
                List<ModelCityMst> _itemsList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ModelCityMst>>(content);
                // The move form's city selection is reset while the add form's city list is
                // replaced.
                picCity.SelectedIndex = -1;
                PickerDatas_City = new ObservableCollection<ModelCityMst>(_itemsList);
                if (PickerDatas_City.Count > 0)
                {
                    cityname.ItemsSource = PickerDatas_City;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + "community?appsid=" + InitData.AppsIdentityName + "&personid=" + InitData.LoginID.ToString());

                string content = await response.Content.ReadAsStringAsync();
                List<ClassSamajMst> _itemsList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClassSamajMst>>(content);
                PickerCommunity = new ObservableCollection<ClassSamajMst>(_itemsList);
                if (PickerCommunity.Count > 0)
                {
                    PicCommunity.ItemsSource = PickerCommunity;
                    // With a single community it is simply selected; otherwise the entry is found
                    // by its display text, the name and alias of InitData.CommunityID joined by ",
                    // ". Either assignment fires PicCommunity_SelectedIndexChanged, which loads
                    // the move form's lists.
                    if (PickerCommunity.Count == 1)
                    {
                        PicCommunity.SelectedIndex = 0;
                    } else
                    {
                        PicCommunity.SelectedIndex = PicCommunity.Items.IndexOf(PickerCommunity.FirstOrDefault(x => x.communityid.Equals(InitData.CommunityID)).communityname.ToString() + ", " + PickerCommunity.FirstOrDefault(x => x.communityid.Equals(InitData.CommunityID)).communityalias.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }

    }


    /// <summary>
    /// Sends the add/edit form as URL-encoded fields to the family endpoint; the server decides
    /// between insert and update from familyid, and any non-empty response text is shown to the
    /// user.
    /// </summary>
    protected async void AddUpdateData()
        {
           
            try
            {
                this.overlay.IsVisible = true;
                // Native and city IDs are recovered by matching the selected display text back to
                // the loaded lists; an unmatched or unselected picker throws here and is reported
                // as "Unable to save record".
                int _nativeid = (int)PickerDatas_Native.FirstOrDefault(x => x.cityname.Equals(nativename.Items[nativename.SelectedIndex])).cityid;
                int _cityid = (int)PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(cityname.Items[cityname.SelectedIndex])).cityid;

                var kvList = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string,string>("familyid", mID.ToString()),
                   new KeyValuePair<string,string>("communityid", InitData.CommunityID.ToString()),
                   new KeyValuePair<string,string>("nativeid", _nativeid.ToString()),
                   new KeyValuePair<string,string>("nativearea", nativearea.Text),
                   new KeyValuePair<string,string>("cityid", _cityid.ToString()),
                   new KeyValuePair<string,string>("mobileno", mobileno.Text),
                   new KeyValuePair<string,string>("emailid", emailid.Text),
                   new KeyValuePair<string,string>("membername", membername.Text),
                   new KeyValuePair<string,string>("adminpoint", adminpoint.Text),
                   new KeyValuePair<string,string>("hidecontacts", hidecontacts.IsChecked.ToString()),
                   new KeyValuePair<string,string>("isblocked", isblocked.IsChecked.ToString()),
                   new KeyValuePair<string,string>("loginid", InitData.LoginID.ToString()),
                };
                var urlPostContent = new FormUrlEncodedContent(kvList);

                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "family", urlPostContent);

                string content = await response.Content.ReadAsStringAsync();
                // The list reload starts before the form closes and is not awaited; the reply
                // message is shown after the overlay is hidden.
                LoadData();
                this.AddEdit_Data.IsVisible = false;
                this.overlay.IsVisible = false;
                if (content!="")
                {
                    await DisplayAlert("Message", content,"Ok");
                }
            }
            catch (Exception)
            {
                this.overlay.IsVisible = false;
                await DisplayAlert("Error", "Unable to save record", "Close");
            }
        }

        /// <summary>
        /// Deletes the family identified by mID, reloads the list and shows the server's reply
        /// text; the form is closed only after that alert is dismissed.
        /// </summary>
        protected async void DeleteRecord()
        {
            try
            {
                this.overlay.IsVisible = true;
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + "family/delete?tID=" + mID.ToString());

                string content = await response.Content.ReadAsStringAsync();
                LoadData();
                this.overlay.IsVisible = false;
                await DisplayAlert("", content, "Ok");
                this.AddEdit_Data.IsVisible = false;
            }
            catch (Exception)
            {
                IsBusy = false;
                this.overlay.IsVisible = false;
                await DisplayAlert("Error", "Unable to complete request", "Close");
            }
        }

        /// <summary>
        /// Filters the visible list to members whose name contains the search text, ignoring case,
        /// for example "pat" matches "PATEL RAMESH". Before the first load there is no data and the
        /// handler does nothing.
        /// </summary>
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListViewData == null) return;
            if (string.IsNullOrEmpty(e.NewTextValue))
                ListDetail.ItemsSource = ListViewData;
            else
                //retrieve only records that matches the search result 
                ListDetail.ItemsSource = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()));
        }

        /// <summary>
        /// Editing the name clears the red validation highlight set by BtnSave_Clicked;
        /// Emailid_TextChanged does the same for email.
        /// </summary>
        private void Membername_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.membername.BackgroundColor = Color.Transparent;
            this.membername.TextColor = Color.Black;
        }

        private void Emailid_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.emailid.BackgroundColor = Color.Transparent;
            this.emailid.TextColor = Color.Black;
        }

        /// <summary>
        /// Resolves the chosen community by its fullname and reloads the move form's native and
        /// city pickers for it.
        /// </summary>
        private void PicCommunity_SelectedIndexChanged(object sender, EventArgs e)
        {
            mCommunityID = (int)PickerCommunity.FirstOrDefault(x => x.fullname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;
            LoadNativeCity();
        }

        /// <summary>
        /// Loads natives and resident cities for mCommunityID into the move form, preselecting
        /// mNativeName and mResident; if a name is not in the new list, IndexOf returns -1 and
        /// nothing is selected.
        /// </summary>
        private async void LoadNativeCity()
        {
            this.overlay.IsVisible = true;

            try
            {
                var kvList = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string,string>("communityid",mCommunityID.ToString()),
                };
                var urlPostContent = new FormUrlEncodedContent(kvList);
                HttpClient client_Native = new HttpClient();
                var response_Native = await client_Native.PostAsync(InitData.URL + "city/GetCity?native=true" , urlPostContent);

                string content_Native = await response_Native.Content.ReadAsStringAsync();
                List<ClassCityMst> _itemsList_Native = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClassCityMst>>(content_Native);
                PickerNative = new ObservableCollection<ClassCityMst>(_itemsList_Native);
                if (PickerNative.Count > 0)
                {
                   picNative.ItemsSource = PickerNative;
                  picNative.SelectedIndex = picNative.Items.IndexOf(mNativeName);
                }
            }
            catch (Exception)
            {
            }


            try
            {
                var kvList = new List<KeyValuePair<string, string>>
                {
                   new KeyValuePair<string,string>("communityid",mCommunityID.ToString()),
                };
                var urlPostContent = new FormUrlEncodedContent(kvList);

                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "city/GetCity?resident=true", urlPostContent);

                string content = await response.Content.ReadAsStringAsync();
                List<ClassCityMst> _itemsList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ClassCityMst>>(content);
                PickerCity = new ObservableCollection<ClassCityMst>(_itemsList);
                if (PickerCity.Count > 0)
                {
                    picCity.ItemsSource = PickerCity;
                    picCity.SelectedIndex = picCity.Items.IndexOf(mResident);
                }
            }
            catch (Exception)
            {
            }

            this.overlay.IsVisible = false;

        }

        /// <summary>
        /// Moves the current family (mID) to the selected community with the chosen native and city
        /// by calling the sql endpoint with a comma-separated argument list, then reloads and
        /// closes the move form.
        /// </summary>
        private async void BtnSaveNewCommunity_Clicked(object sender, EventArgs e)
        {
            try
            {
                this.overlay.IsVisible = true;
                // Both IDs are found by display text; if either picker has no selection the
                // indexer throws and the catch shows "Unable to complete request".
                int _nativeid = (int)PickerNative.FirstOrDefault(x => x.cityname.Equals(picNative.Items[picNative.SelectedIndex])).cityid;
                int _cityid = (int)PickerCity.FirstOrDefault(x => x.cityname.Equals(picCity.Items[picCity.SelectedIndex])).cityid;
       
              
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + "sql?query=move_to_anothercommunity " + mID.ToString() + "," + mCommunityID.ToString() + "," + _nativeid.ToString() + "," + _cityid.ToString());
                string content = await response.Content.ReadAsStringAsync();
                LoadData();
                this.overlay.IsVisible = false;
                // The success alert is shown whatever the server returned, since the response
                // content is read but not inspected.
                await DisplayAlert("Information", "Move Success", "Ok");
                this.Move_Data.IsVisible = false;
            }
            catch (Exception)
            {
                IsBusy = false;
                this.overlay.IsVisible = false;
                await DisplayAlert("Error", "Unable to complete request", "Close");
            }
        }

        /// <summary>
        /// Caches the selected city's mobile length and country code whenever the add form's city
        /// changes.
        /// </summary>
        private void Cityname_SelectedIndexChanged(object sender, EventArgs e)
        {
            mobiledigit = (int)PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(cityname.Items[cityname.SelectedIndex])).mobiledigit;
            countrycode = PickerDatas_City.FirstOrDefault(x => x.cityname.Equals(cityname.Items[cityname.SelectedIndex])).countrycode;
        }

        /// <summary>
        /// Closing the move form discards its selections without contacting the server.
        /// </summary>
        private void BtnCancelNewCommunity_Clicked(object sender, EventArgs e)
        {
            this.Move_Data.IsVisible = false;
        }
    }
}
