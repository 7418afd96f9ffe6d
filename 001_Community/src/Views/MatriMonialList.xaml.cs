/*
 * Lets a signed-in member pick one of their marriageable family members, set search filters and
 * list matching matrimonial profiles fetched from the server. The constructor starts
 * LoadPickerData, which fills the education, country, status, resident and family-member pickers
 * one request after another. Choosing a family member in PicViewFor sets the age slider bounds,
 * the marital status and the community areas; the area text in turn reloads the community groups.
 * LoadData posts every current filter value and binds the result, and the search box then filters
 * only that loaded list on the device. The picker collections are kept as fields because later
 * handlers look up ids by matching the displayed text.
 */
using Community.AppResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatriMonialList : ContentPage
    {
        /// <summary>
        /// Last result from LoadData; the search box filters this collection and never calls the
        /// server, so it stays null until a search has succeeded.
        /// </summary>
        ObservableCollection<ClsMatriMonial> ListViewData;
        ObservableCollection<MatrimonialCountry> ListCountryData;
        /// <summary>
        /// Status and family-member lists are looked up by display name in LoadData and
        /// PicViewFor_SelectedIndexChanged to turn the picker text back into ids, gender and ages.
        /// </summary>
        ObservableCollection<ClsMatstatus> PickerStatus;
        ObservableCollection<ClsMarriageable> PickerMarriageable;
        ObservableCollection<ClsCommunityArea> ListCommunityArea;
        ObservableCollection<ClsCommunityGroup> ListCommunityGroup;
        ObservableCollection<ClsEducation> PickerEducation;
        ObservableCollection<ClsResident> PickerResident;

        /// <summary>
        /// Flips once for each cell that Cell_Appearing colours, and it is never reset when a new
        /// result is bound.
        /// </summary>
        bool isRowEven;

        /// <summary>
        /// mViewFor holds the person id of the chosen family member and is sent as "viewfor" and
        /// passed to PersonDetails; mMinAge and mMaxAge are the bounds that ShowAgeRange computes
        /// for the search.
        /// </summary>
        int mPersonID = 0, mFamilyID = 0, mViewFor = 0, mMinAge = 0, mMaxAge = 0, mfType = 0;
        /// <summary>
        /// Age1 is the chosen member's minimum age and AgeRng is their agerange value, both set in
        /// PicViewFor_SelectedIndexChanged and used by ShowAgeRange.
        /// </summary>
        int Age1 = 0, AgeRng = 0;
        string mMemberName = "";
        string mTItle = "";

        public MatriMonialList(string PageTitle)
        {
            InitializeComponent();
            ListDetail.ItemTemplate = LoadDataTemplate();
            mTItle = PageTitle;
            // The title is cleared before PersonDetails is pushed, so it is set again on every
            // Appearing from the stored PageTitle.
            this.Appearing += _Appring;

            // The help button is added only when a help address is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem toolbaritem = new ToolbarItem();

                toolbaritem = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                toolbaritem.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(toolbaritem);
            }
            // LoadPickerData is async void and is not awaited, so the constructor carries on while
            // the picker requests are still running.
            LoadPickerData();

            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }

            View_Selection.IsVisible = true;
            // At this point Age1 and AgeRng are still 0, so ShowAgeRange gives mMinAge = 25 - (0 -
            // 0) = 25 and the label reads "( 25 - 25 )" until a family member is selected.
            AgeRange.Value = 25;
            ShowAgeRange();
            InitData.AddsOnThisPage = true;
        }

        private void _Appring(object sender,EventArgs e)
        {
            Title = mTItle;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var SelectedItem = (ClsMatriMonial)e.SelectedItem;

                // Rows whose viewprofile is false are ignored, but the selection is still cleared
                // below.
                if (SelectedItem.viewprofile == true)
                {
                    mPersonID = (int)SelectedItem.personid;
                    mMemberName = SelectedItem.membername;
                    mFamilyID = (int)SelectedItem.familyid;

                    Title = "";
                    Navigation.PushAsync(new PersonDetails(mPersonID, "MAT", true, mViewFor));
                }
            }
            // Clearing the selection lets the same row be tapped again; the ItemSelected event
            // this raises carries a null item, and the null check above skips it.
            ListDetail.SelectedItem = null;
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is async void, so IsBusy goes back to false as soon as LoadData first
            // awaits, not when the data arrives; the overlay inside LoadData covers the actual
            // wait.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        protected async void LoadData()
        {
            overlay.IsVisible = true;
            var ServerData = "";
            try
            {
                // Both ids come from matching the picker's displayed text against the stored
                // lists, so a picker with no selection (index -1) or a name with no match throws,
                // and the catch below shows the error.
                int SelectedStatusID = (int)PickerStatus.FirstOrDefault(x => x.statusname.Equals(PicMatStatus.Items[PicMatStatus.SelectedIndex])).statusid;
                var MFType = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).gender;

                // Text values from the multi-select pickers are sent exactly as those controls
                // expose them; only the status and gender are turned into ids here.
                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
               {
                    new KeyValuePair<string, string>("minage",mMinAge.ToString()),
                    new KeyValuePair<string, string>("maxage",mMaxAge.ToString()),
                    new KeyValuePair<string, string>("edutype",PicEducation_Type.Text),
                    new KeyValuePair<string, string>("country",PicCountry.Items[PicCountry.SelectedIndex].ToString()),
                    new KeyValuePair<string, string>("communityarea",PicCommunityArea.Text),
                    new KeyValuePair<string, string>("statusid",SelectedStatusID.ToString()),
                    new KeyValuePair<string, string>("personid",InitData.LoginID.ToString()),
                    new KeyValuePair<string, string>("viewfor",mViewFor.ToString()),
                    new KeyValuePair<string, string>("residenttype",PicResidentType.Text),
                    new KeyValuePair<string, string>("communitygrouptitle",PicCommunityGroup.Text),
                    new KeyValuePair<string, string>("srhMFType",MFType.ToString()),
                });

                var GOHttpClient = new HttpClient();
                var GOResponse = await GOHttpClient.PostAsync(InitData.URL + "matrimonial/GETMatrimonialList",formContent);
                var GOContent = await GOResponse.Content.ReadAsStringAsync();
                ServerData = GOContent;

                // A non-empty reply is bound as the new list and closes the filter panel; an empty
                // reply clears the list and leaves the filter panel open for new criteria.
                if (ServerData != "" && ServerData != null)
                {
                    var ListData = JsonConvert.DeserializeObject<List<ClsMatriMonial>>(ServerData);
                    ListViewData = new ObservableCollection<ClsMatriMonial>(ListData);

                    ListDetail.ItemsSource = ListViewData;
                    RecordCount.Text = String.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
                    View_Selection.IsVisible = false;
                }
                else
                {
                    RecordCount.Text = String.Format("{0} {1}", AppResources.Resources.NoOfRecords, "0");
                    ListDetail.ItemsSource = null;
                    await DisplayAlert("Information", "No Record(s) as your criteria", AppResources.Resources.BTNClose);
                }
            }
            catch (Exception e)
            {
                // When the server replied but parsing failed, the raw reply is shown, since it is
                // most likely a server message; without a reply, the exception text is shown.
                if (ServerData != "")
                    await DisplayAlert("Error", ServerData, AppResources.Resources.BTNClose);
                else
                    await DisplayAlert("Error", e.Message, AppResources.Resources.BTNClose);
            }
            overlay.IsVisible = false;
        }

        private void BtnFilter_Clicked(object sender, EventArgs e)
        {
            View_Selection.IsVisible = true;
        }

        private void BtnFilterSearch_Clicked(object sender, EventArgs e)
        {
            LoadData();
        }

        /// <summary>
        /// Filters the rows already loaded in memory: membername matches anywhere, cityname and
        /// nativename match from the start, all three ignoring case through ToUpper, while
        /// profileid is a case-sensitive prefix match.
        /// </summary>
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListViewData == null)
                return;
            int Count = 0;
            if (String.IsNullOrEmpty(e.NewTextValue))
            {
                ListDetail.ItemsSource = ListViewData;
                Count = ListViewData.Count();
            }
            else
            {
                var FilterViewData = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) || x.cityname.ToUpper().StartsWith(e.NewTextValue.ToUpper()) || x.nativename.ToUpper().StartsWith(e.NewTextValue.ToUpper()) || x.profileid.StartsWith(e.NewTextValue));
                // The unevaluated Where query is bound and then enumerated again by Count, so the
                // filter runs twice on each keystroke.
                ListDetail.ItemsSource = FilterViewData;
                Count = FilterViewData.Count();
            }
            RecordCount.Text = String.Format("{0} {1}", AppResources.Resources.NoOfRecords, Count);
        }

        /// <summary>
        /// Colours rows alternately as cells appear; a cell whose view already has a colour, such
        /// as a reused one, is skipped and does not flip the toggle.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var ViewCell = (ViewCell)sender;
            if (ViewCell.View != null)
            {
                if (ViewCell.View.BackgroundColor == Color.Default)
                {
                    // isRowEven starts false, so the first coloured cell gets ListviewEvenRow and
                    // the second gets ListviewOddRow.
                    ViewCell.View.BackgroundColor = isRowEven
                    ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
                    : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                    isRowEven = !isRowEven;
                }
            }
        }

        //LoadPickerData
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;

            #region Load EDUCATION Data
            try
            {

                var GOHttpAgeClient = new HttpClient();
                var GOAgeResponse = await GOHttpAgeClient.GetAsync(InitData.URL + "sql/GetJsonResult?query=select cast((select edutype from educationtype for json path) as nvarchar(MAX))");
                var GOAgeContent = await GOAgeResponse.Content.ReadAsStringAsync();
                var AgeData = GOAgeContent;
                var GOBranch = JsonConvert.DeserializeObject<List<ClsEducation>>(AgeData);
                PickerEducation = new ObservableCollection<ClsEducation>(GOBranch);

                int Ctr = 0;
                List<int> IntsEdu = new List<int>();
                List<string> StringsEdu = new List<string>();

                foreach (var GOValue in PickerEducation)
                {
                    StringsEdu.Add(GOValue.edutype);
                    IntsEdu.Add(Ctr);
                    Ctr = Ctr + 1;
                }
                PicEducation_Type.ItemsSource = StringsEdu;
                // Every education type starts selected, so by default the search does not narrow
                // by education; the resident types below work the same way.
                PicEducation_Type.SelectedIndices = IntsEdu;
            }
            catch (Exception e) { }
            #endregion

            #region Load Country Data
            try
            {

                var GOCountryClient = new HttpClient();
                var GOCountryResponse = await GOCountryClient.GetAsync(InitData.URL + "Matrimonial/allcountry?communityid=" + InitData.CommunityID.ToString());
                var GOCountryContent = await GOCountryResponse.Content.ReadAsStringAsync();
                var CountryData = GOCountryContent;
                var GOCountry = JsonConvert.DeserializeObject<List<MatrimonialCountry>>(CountryData);
                ListCountryData = new ObservableCollection<MatrimonialCountry>(GOCountry);

                if (ListCountryData.Count > 0)
                {
                    PicCountry.ItemsSource = ListCountryData;
                    // Preselects the "All" entry; if the list has no such entry, IndexOf gives -1
                    // and nothing is selected.
                    PicCountry.SelectedIndex = PicCountry.Items.IndexOf("All");
                }

            }
            catch (Exception e) { }
            #endregion

            #region MarriageStatus Picker Load
            try
            {
                var GOHttpdClient = new HttpClient();
                // Single quotes are doubled so the language stays one quoted argument of the
                // query, and the result is URL-escaped for the query string.
                var SafeLanguage = (InitData.AppLanguage ?? "").Replace("'", "''");
                var GOInitResponse = await GOHttpdClient.GetAsync(InitData.URL + "sql?query=GETMatrimonialStatus '" + Uri.EscapeDataString(SafeLanguage) + "'");
                var GOInitContent = await GOInitResponse.Content.ReadAsStringAsync();
                var GODData = GOInitContent;
                var GODATA = JsonConvert.DeserializeObject<List<ClsMatstatus>>(GODData);
                PickerStatus = new ObservableCollection<ClsMatstatus>(GODATA);

                if (PickerStatus.Count > 0)
                {
                    PicMatStatus.ItemsSource = PickerStatus;
                    PicMatStatus.SelectedIndex = 0;
                }
            }
            catch (Exception e) { }
            #endregion

            #region Load RESIDENT DATA
            try
            {
                var GOHttpAgeClient = new HttpClient();
                var GOAgeResponse = await GOHttpAgeClient.GetAsync(InitData.URL + "sql/GetJsonResult?query=select cast((select * from residentmst for json path) as nvarchar(MAX))");
                var GOAgeContent = await GOAgeResponse.Content.ReadAsStringAsync();
                var AgeData = GOAgeContent;
                var GOBranch = JsonConvert.DeserializeObject<List<ClsResident>>(AgeData);
                PickerResident = new ObservableCollection<ClsResident>(GOBranch);

                int Ctr = 0;
                List<int> IntsEdu = new List<int>();
                List<string> StringsEdu = new List<string>();

                foreach (var GOValue in PickerResident)
                {
                    StringsEdu.Add(GOValue.residenttype);
                    IntsEdu.Add(Ctr);
                    Ctr = Ctr + 1;
                }
                PicResidentType.ItemsSource = StringsEdu;
                PicResidentType.SelectedIndices = IntsEdu;
            }
            catch (Exception e) { }
            #endregion

            #region Marriage Picker Load
            try
            {
                var GOHttpdClient = new HttpClient();
                var GOInitResponse = await GOHttpdClient.PostAsync(InitData.URL + "matrimonial/GetMarriageable?loginid=" + InitData.LoginID.ToString(),null);
                var GOInitContent = await GOInitResponse.Content.ReadAsStringAsync();
                var GODData = GOInitContent;
                var GODATA = JsonConvert.DeserializeObject<List<ClsMarriageable>>(GODData);

                // A null result means no family member can be searched for, so the search button
                // is disabled and the filter panel is hidden before the message is shown.
                if (GODATA != null)
                {
                    PickerMarriageable = new ObservableCollection<ClsMarriageable>(GODATA);
                    PicViewFor.ItemsSource = PickerMarriageable;
                    PicViewFor.SelectedIndex = 0;
                }
                else
                {
                    BtnSearch.IsEnabled = false;
                    View_Selection.IsVisible = false;
                    await DisplayAlert("Error", AppResources.Resources.MatrimonialCharacterError, "Close");
                }
            }
            catch (Exception e) { }
            #endregion

            overlay.IsVisible = false;
        }

        private void AgeRange_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            ShowAgeRange();
        }

        /// <summary>
        /// mMaxAge is the slider value, and mMinAge lies (AgeRng - Age1) below it. For example,
        /// with Age1 = 21, AgeRng = 28 and the slider at 30, mMinAge = 30 - 7 = 23, giving "( 23 -
        /// 30 )". With the slider at 26, the result would be 19, which is at or below 21, so it is
        /// replaced by Age1, giving "( 21 - 26 )".
        /// </summary>
        private void ShowAgeRange()
        {
            mMinAge = (int)AgeRange.Value - (AgeRng - Age1);
            if (mMinAge <= 21)
                mMinAge = Age1;

            mMaxAge = (int)AgeRange.Value;
            LBLAgeRange.Text = string.Format("( {0} - {1} )", mMinAge, mMaxAge);
        }

        private async void PicViewFor_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each field is found by matching the displayed membername, so when two members share
            // a name the first one's data is used every time.
            mViewFor = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).personid;

            int memberage = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).age;
            AgeRng = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).agerange;
            Age1 = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).minage;
            int Age2 = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).maxage;

            // Widens the slider to 21–65 before moving the value, then narrows it to the member's
            // own minage–maxage; the slider keeps Value inside its bounds, so a value outside them
            // ends up at the nearest bound.
            AgeRange.Maximum = 65;
            AgeRange.Minimum = 21;
            AgeRange.Value = Convert.ToDouble(AgeRng);
            AgeRange.Maximum = Convert.ToDouble(Age2);
            AgeRange.Minimum = Convert.ToDouble(Age1);

            int MatStatusID = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).matstatus;
            // Selects the status whose id matches the member's matstatus; when there is no match
            // or the status list failed to load, IndexOf gets null and the picker is left with
            // index -1.
            PicMatStatus.SelectedIndex = PicMatStatus.Items.IndexOf(PickerStatus?.FirstOrDefault(x => x.statusid.Equals(Convert.ToInt32(MatStatusID)))?.statusname?.ToString());

            // With the "##" format an age of 27 shows "27", while an age of 0 shows as an empty
            // string.
            MemberAge.Text = String.Format("{0:##}", memberage);

            mfType = PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).gender;
            LBLPreferredCountry.Text = "( " + PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).preferredcountry + " )";

            int Ctr = 0;
            overlay.IsVisible = true;
            #region CommunityArea Load
            // All community areas are first loaded and selected, and the selection is then
            // narrowed below to the member's own areas.
            try
            {

                var GOHttpAreaNClient = new HttpClient();
                var GOAreaNResponse = await GOHttpAreaNClient.GetAsync(InitData.URL + "sql/GetJsonResult?query=GetCommunityArea " + InitData.LoginID.ToString());
                var GOAreaNContent = await GOAreaNResponse.Content.ReadAsStringAsync();
                var AreaNData = GOAreaNContent;
                var GOAreaN = JsonConvert.DeserializeObject<List<ClsCommunityArea>>(AreaNData);
                ListCommunityArea = new ObservableCollection<ClsCommunityArea>(GOAreaN);

                Ctr = 0;
                List<int> Ints = new List<int>();
                List<string> Strings = new List<string>();

                foreach (var GOValue in ListCommunityArea)
                {
                    Strings.Add(GOValue.communityarea);
                    Ints.Add(Ctr);
                    Ctr = Ctr + 1;
                }
                PicCommunityArea.ItemsSource = Strings;
                PicCommunityArea.SelectedIndices = Ints;
            }
            catch (Exception ex) { }
            // Keeps selected only the areas contained in the member's communityarea value. If this
            // load failed, the previous list is used, or an empty one on the first failure, which
            // leaves nothing selected.
            Ctr = 0;
            List<int> Ints1 = new List<int>();
            foreach (var GOValue in ListCommunityArea ?? new ObservableCollection<ClsCommunityArea>())
            {
                if(PickerMarriageable.FirstOrDefault(x => x.membername.Equals(PicViewFor.Items[PicViewFor.SelectedIndex])).communityarea.Contains(GOValue.communityarea))
                    Ints1.Add(Ctr);
                Ctr = Ctr + 1;
            }
            PicCommunityArea.SelectedIndices = Ints1;
            #endregion
            overlay.IsVisible = false;
        }

        //When CommunityArea Changed then Reload Community Group
        private async void PicCommunityArea_TextChanged(object sender, TextChangedEventArgs e)
        {

            overlay.IsVisible = true;
            #region CommunityArea Group Load
            try
            {

                var GOHttpGroupClient = new HttpClient();
                // The area text is URL-escaped because it can hold several selected names.
                var GOGroupResponse = await GOHttpGroupClient.PostAsync(InitData.URL + "Matrimonial/GetCommunityAreaGroup?communityarea=" + Uri.EscapeDataString(PicCommunityArea.Text ?? "") + "&communitygroup=" + InitData.CommunityGroup.ToString(),null);
                var GOGroupContent = await GOGroupResponse.Content.ReadAsStringAsync();
                var AreaGData = GOGroupContent;
                var GOGroup = JsonConvert.DeserializeObject<List<ClsCommunityGroup>>(AreaGData);
                ListCommunityGroup = new ObservableCollection<ClsCommunityGroup>(GOGroup);

                int Ctr = 0;
                List<int> Ints = new List<int>();
                List<string> Strings = new List<string>();

                foreach (var GOValue in ListCommunityGroup)
                {
                    Strings.Add(GOValue.communitygrouptitle);
                    Ints.Add(Ctr);
                    Ctr = Ctr + 1;
                }
                PicCommunityGroup.ItemsSource = Strings;
                PicCommunityGroup.SelectedIndices = Ints;

            }
            catch (Exception ex) { }
            #endregion
            overlay.IsVisible = false;
        }
        
        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the matrimonial help page in the app's web view and passes the current
            // language as a query value.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "matrimonial" + "?language=" + InitData.AppLanguage));
        }
    }
}
