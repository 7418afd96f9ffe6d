/*
 * Loads and shows one member's profile page. The constructor stores the member id and search
 * origin, wires the buttons and starts LoadData. LoadData posts to FamilyDetails/Person and fills
 * labels, visibility flags and lists from the first record of the JSON reply, deserializing
 * several of its string fields (businessinfo, comments, eventhistory, familypersons) as JSON a
 * second time. The fields LoadData sets (mCommunityID, mFamilyID, mMemberName, mDatas and the
 * calling URLs) are read later by the navigation, map and call handlers, so those handlers rely on
 * a load having finished. The favorite, rotate and delete-image actions call the server or
 * InitData and then run LoadData again to redraw the whole page. The settings, message, view-log
 * and full-image panels are overlays on this page that are shown and hidden through IsVisible.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Community.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class PersonDetails : ContentPage
    {
        /// <summary>
        /// mPersonID and mViewFor come from the constructor and are posted with each load.
        /// mCommunityID and mFamilyID start at 0 and are filled from the reply, so the family and
        /// view-log navigation passes zeros until a load succeeds.
        /// PicCommunity_SelectedIndexChanged also overwrites mCommunityID.
        /// </summary>
        int mPersonID = 0, mCommunityID = 0, mFamilyID = 0, mViewFor = 0;
        /// <summary>
        /// mSrchFrom is sent as viewfrom and favoritefrom, and "MAT" enables the message button.
        /// mLikingStatus is set by the like buttons just before BTNLike_Clicked runs. The two
        /// calling URLs start empty and only LoadData fills them.
        /// </summary>
        string mSrchFrom = "", mMemberName = "", mNativeName = "", mResident = "", mLikingStatus = "", mCallingURL1 = "", mCallingURL2 = "";
        /// <summary>
        /// isNewLoad starts true, is cleared at the end of every LoadData run, and is set true
        /// again after a successful rotation or an image delete.
        /// </summary>
        bool mShowFamilyBtn, isNewLoad = true;
        /// <summary>
        /// The first record of the most recent reply with data. BtnMapLocation_Clicked reads the
        /// last known location and log time from it.
        /// </summary>
        ClsPrivar mDatas;
        /// <summary>
        /// Backing list for the change-community picker. Its fullname values are matched against
        /// the picker's text to find a community id.
        /// </summary>
        ObservableCollection<ClassSamajMst> PickerCommunity;
        ObservableCollection<ClassCityMst> PickerNative, PickerCity;
        ObservableCollection<ModelUserType> PickerUserType;

        /// <summary>
        /// Shape of each entry in the JSON string held in the reply's businessinfo field. Only the
        /// first entry is displayed, and a latitude or longitude of 0 hides its map link.
        /// </summary>
        class businessinfo
        {
            public string categoryname { get; set; }
            public string businessname { get; set; }
            public string description { get; set; }
            public string businessaddress { get; set; }
            public string businessarea { get; set; }
            public string cityname { get; set; }
            public double latitude { get; set; }
            public double longitude { get; set; }
        }
        /// <summary>
        /// Shape of each entry in the JSON string held in the reply's eventhistory field. The list
        /// is bound to ListEventHistory, which uses LoadPersonTemplate.
        /// </summary>
        class EventHistory
        {
            public int presentid { get; set; }
            public int eventid { get; set; }
            public int noofpax { get; set; }
            public int presents { get; set; }
            public int absent { get; set; }
            public DateTime updatedt { get; set; }
            public DateTime paiddate { get; set; }
            public DateTime eventdate { get; set; }
            public string title { get; set; }
            public string communityname { get; set; }
        }

        /// <summary>
        /// personid is the member shown; from is the search origin sent as viewfrom (and kept as
        /// favoritefrom); showfamilybtn shows the family button when the reply has no family list;
        /// viewfor is the matrimonial candidate the profile is viewed for.
        /// </summary>
        public PersonDetails(int personid, string from, bool showfamilybtn = true, int viewfor = 0) : this()
        {
            mPersonID = personid;
            mSrchFrom = from;
            mShowFamilyBtn = showfamilybtn;
            mViewFor = viewfor;
            // The templates are set here, before LoadData assigns any ItemsSource. The member cell
            // template gets this page as its root.
            ListDetail.ItemTemplate = new DataTemplate(new MemberCellTemplate { root = this }.LoadDataTemplate);
            ListEventHistory.ItemTemplate = new DataTemplate(LoadPersonTemplate);
            ListLogs.ItemTemplate = CreateViewerTemplate();
            // The settings and message buttons only reveal overlay panels. The actions run from
            // buttons inside those panels.
            btnSettings.Clicked += (s, e) => Settings_Selection.IsVisible = true;
            btnQRCode.Clicked += (s, e) => btnQRCode_Clicked();
            btnFamilyTreeIcon.Clicked += (s, e) => btnFamily_Clicked();
            btnFamilyIcon.Clicked += (s, e) => btnFamily_Clicked();
            btnMapLocation.Clicked += (s, e) => BtnMapLocation_Clicked();
            btnMessage.Clicked += (s, e) => SendMessage_Data.IsVisible = true;
            btnFavorite.Clicked += (s, e) => btnFavorite_Clicked();
            // The two like buttons share one handler. The status string is set first so
            // BTNLike_Clicked knows which choice was made.
            BTNLike.Clicked += (s, e) => { mLikingStatus = "LIKE"; BTNLike_Clicked(); };
            BTNNotLike.Clicked += (s, e) => { mLikingStatus = "NOT LIKE"; BTNLike_Clicked(); };
            // The call items open whichever URL the last load stored. Until a load has run, these
            // are the empty initial strings.
            MnuCall1.Clicked += (s, e) => Launcher.OpenAsync(new Uri(mCallingURL1));
            MnuCall2.Clicked += (s, e) => Launcher.OpenAsync(new Uri(mCallingURL2));
            // Tapping the full-size image panel anywhere hides it again.
            var tgr = new TapGestureRecognizer();
            tgr.Tapped += (s, e) => View_Image.IsVisible = false;
            View_Image.GestureRecognizers.Add(tgr);
            // LoadData is async void, so the constructor returns before the reply arrives. The
            // page first appears with its XAML defaults.
            LoadData();
        }

        private async void LoadData()
        {
            // A false InitData.fullview skips the request entirely, shows the alert at the bottom
            // and leaves the page.
            if (InitData.fullview)
            {
                // All four like buttons are hidden before each request. Only the pair chosen for
                // this reply is turned back on, which resets the state left by an earlier load
                // when the page reloads after an action.
                BTNLike.IsVisible = false;
                BTNLiked.IsVisible = false;
                BTNNotLike.IsVisible = false;
                BTNNotLiked.IsVisible = false;
                overlay.IsVisible = true;
                try
                {
                    // viewby identifies the logged-in member and viewfrom passes the search origin
                    // given to the constructor.
                    var content = new FormUrlEncodedContent(new[]
                    {
                            new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                            new KeyValuePair<string, string>("viewby", InitData.LoginID.ToString()),
                            new KeyValuePair<string, string>("viewfrom", mSrchFrom),
                            new KeyValuePair<string, string>("viewfor", mViewFor.ToString()),
                        });
                    HttpClient client = new HttpClient();
                    var response = await client.PostAsync(InitData.URL + "FamilyDetails/Person", content);
                    // The reply is expected to be a JSON array. A body that deserializes to null
                    // makes the ObservableCollection constructor throw, and the empty catch below
                    // absorbs that, leaving the page partly filled.
                    IEnumerable<ClsPrivar> Person = JsonConvert.DeserializeObject<List<ClsPrivar>>(await response.Content.ReadAsStringAsync());
                    ObservableCollection<ClsPrivar> listContent = new ObservableCollection<ClsPrivar>(Person);
                    // An empty array is treated as a blocked profile, which is handled in the else
                    // branch at the end.
                    if (listContent.Count > 0)
                    {
                        // Only the first record is used even if the server returns several.
                        ClsPrivar Datas= Person.FirstOrDefault();
                        mDatas = Datas;
                        // With no photo, the default icon is shown and tapping it keeps the
                        // full-image panel hidden. With a photo, tapping it opens the panel on the
                        // same image. These recognizers are added without clearing the existing
                        // ones first.
                        if (Datas.photoimage == null)
                        {
                            myimg.Source = ImageSource.FromResource("Community.Images.icon_profile.png");
                            var tgr = new TapGestureRecognizer();
                            tgr.Tapped += (s, e) =>
                            {
                                fullimage.Source = null;
                                View_Image.IsVisible = false;
                            };
                            myimg.GestureRecognizers.Add(tgr);
                        }
                        else
                        {
                            myimg.Source = Datas.photoImg;
                            var tgr = new TapGestureRecognizer();
                            tgr.Tapped += (s, e) =>
                            {
                                fullimage.Source = Datas.photoImg;
                                View_Image.IsVisible = true;
                            };
                            myimg.GestureRecognizers.Add(tgr);
                        }
                        // These ids are kept for later navigation to family details and for the
                        // view-log handler.
                        mCommunityID = (int)Datas.communityid;
                        mFamilyID = (int)Datas.familyid;
                        CommunityName.Text = Datas.communityname;
                        Title = Datas.membername;
                        mMemberName = Datas.membername;
                        profileid.Text = Datas.profileid;
                        notes.Text = Datas.notes;
                        peraddr.Text = Datas.peraddr_0;
                        // A home location counts as present only when both coordinates are
                        // non-zero, so a stored point with exactly 0 latitude or longitude shows
                        // no map link.
                        if (Datas.latitude != 0 && Datas.longitude != 0)
                        {
                            IMGHomeLocation.Source = ImageSource.FromResource("Community.Images.icon_homelocation.png");
                            STK_HomeLocation.IsVisible = true;
                            // The distance is measured from the device's stored location in
                            // kilometres. The "######.##" format keeps at most two decimals and no
                            // leading zero: 1234.567 becomes "1234.57", 0.4 becomes ".4", and 0
                            // becomes an empty string.
                            if (InitData.isGPSAvailable)
                            {
                                var location1 = new Location(InitData.modelLocation.location.Latitude, InitData.modelLocation.location.Longitude);
                                var location2 = new Location(Datas.latitude, Datas.longitude);
                                var distance = Location.CalculateDistance(location1, location2, DistanceUnits.Kilometers);
                                LBLDistance.Text = AppResources.Resources.Distance + ":\n" + string.Format("{0:######.##}", distance) + "\nk.m.";
                            }
                            // Driving navigation is requested only when the device's country code
                            // equals the member's map country code; any other case opens the map
                            // with no navigation.
                            NavigationMode NaviMode = NavigationMode.None;
                            if (InitData.modelLocation.Countrycode != Datas.mapcountrycode)
                            {
                                NaviMode = NavigationMode.None;
                            }
                            else
                            {
                                NaviMode = NavigationMode.Driving;
                            }
                            // One recognizer is shared by the address row and the location icon.
                            // Both lists are cleared first so that repeated loads leave a single
                            // map handler on each.
                            var tgr = new TapGestureRecognizer();
                            tgr.Tapped += async (s, et) =>
                            {
                                await Map.OpenAsync(Datas.latitude, Datas.longitude, new MapLaunchOptions
                                {
                                    Name = Datas.membername,
                                    NavigationMode = NaviMode,
                                });
                            };
                            STK_PerAddr.GestureRecognizers.Clear();
                            STK_PerAddr.GestureRecognizers.Add(tgr);
                            IMGHomeLocation.GestureRecognizers.Clear();
                            IMGHomeLocation.GestureRecognizers.Add(tgr);
                        }
                        nativename.Text = Datas._nativename;
                        nativearea.Text = Datas.nativearea;
                        maternalhome.Text = Datas._maternalhome;
                        // When InitData.isgotra is set, the gotra is appended to the maternal-home
                        // line rather than shown in its own label.
                        if (InitData.isgotra)
                        {
                            maternalhome.Text += ",  " + AppResources.Resources.Gotra + " : " + Datas.gotra;
                        }
                        inlaw_native.Text = Datas.inlaw_native;
                        husbandname.Text = Datas.husbandname;
                        ResidentType.Text = Datas.residenttype;
                        STK_InLawInfo.IsVisible = Datas.view_inlaw_native;
                        birthdate.Text = Datas.view_dob;
                        // The height and weight row is shown only when matstatus is 1 or 5.
                        if (Datas.matstatus == 1 || Datas.matstatus == 5)
                        {
                            STK_HeightWeight.IsVisible = true;
                        }
                        else
                        {
                            STK_HeightWeight.IsVisible = false;
                        }
                        matstatus.Text = Datas.statusname;
                        height.Text = Datas.height;
                        weight.Text = Datas.weight;
                        educataion.Text = Datas.education;
                        // The occupation is wrapped in parentheses even when it is null or empty,
                        // which gives "(  )".
                        occupation.Text = "( " + Datas.occupation + " )";
                        // The job row is turned on only here and never turned off. A later reload
                        // that has no company therefore keeps whatever visibility it already had.
                        if (Datas.jobcompany != null && Datas.jobcompany != "")
                        {
                            STK_JobInfo.IsVisible = true;
                        }
                        jobcompany.Text = Datas.jobcompany;
                        jobdesignation.Text = Datas.jobdesignation;
                        bloodgroup.Text = Datas.bloodgroup;
                        // A null profilenotes becomes an empty string, and the same text is copied
                        // into the editable notes field.
                        profilenotes.Text = Datas.profilenotes??"";
                        mynotes.Text = profilenotes.Text;
                        // The resident-status row appears for any residence country code other
                        // than "91", including null.
                        if (Datas.countrycoderesi != "91")
                        {
                            STK_ResidentStatus.IsVisible = true;
                        }
                        else
                        {
                            STK_ResidentStatus.IsVisible = false;
                        }
                        // A null update_dt leaves the update date text empty.
                        Update_Dt.Text = Datas.update_dt?.ToString("dd-MMM-yyyy hh:mm tt");
                        UpdateBy.Text = Datas.updateby;
                        // When logintime is null, .Value throws InvalidOperationException, and the
                        // catch hides the whole login-info row instead of showing a blank time.
                        try
                        {
                            LoginTime.Text = Datas.logintime.Value.ToString("dd-MMM-yyyy hh:mm tt");
                            DeviceInfo.Text = Datas.deviceinfo;
                            STK_LoginInfo.IsVisible = true;
                        }
                        catch
                        {
                            STK_LoginInfo.IsVisible = false;
                        }
                        mCallingURL1 = Datas.callingurl;
                        mCallingURL2 = Datas.callingurl2;
                        STK_MatStatus.IsVisible = !Datas.matrimonialhide;
                        STK_BirthDate.IsVisible = !Datas.matrimonialhide;
                        STK_MatStatus_Row.IsVisible = !Datas.matrimonialhide;
                        // The second call item is disabled only when callingurl2 is exactly an
                        // empty string. A null value leaves it enabled.
                        if (Datas.callingurl2 == "")
                        {
                            MnuCall2.IsEnabled = false;
                        }
                        else
                        {
                            MnuCall2.IsEnabled = true;
                        }
                        emailid.Text = Datas.emailid;
                        viewcounts.Text = Datas.viewcounts.ToString();
                        // The previous tap handler is cleared first so each load installs exactly
                        // one behaviour for the view-count row.
                        StkViewCounts.GestureRecognizers.Clear();
                        // Members of the same family, and users whose UserType is 0, can tap the
                        // view count to load and open the viewer log. Anyone else gets a handler
                        // that clears and hides the log panel.
                        if (Datas.familyid == InitData.FamilyID || InitData.UserType == 0)
                        {
                            var tgr = new TapGestureRecognizer();
                            tgr.Tapped += (s, et) =>
                            {
                                LoadViewLogs();
                                View_Logs.IsVisible = true;
                            };
                            StkViewCounts.GestureRecognizers.Add(tgr);
                        }
                        else
                        {
                            var tgr = new TapGestureRecognizer();
                            tgr.Tapped += (s, et) =>
                            {
                                ListLogs.ItemsSource = null;
                                View_Logs.IsVisible = false;
                            };
                            StkViewCounts.GestureRecognizers.Add(tgr);
                        }
                        if (Datas.familyid == InitData.FamilyID)
                        {
                            btnMyNotes.IsVisible = false;
                            FamilyPersons.IsVisible = false;
                        }
                        btnFavorite.IsVisible = true;
                        if (Datas.isfavorite == true)
                        {
                            btnFavorite.Source = ImageSource.FromResource("Community.Images.icon_favorite.png");
                        }
                        else
                        {
                            btnFavorite.Source = ImageSource.FromResource("Community.Images.icon_unfavorite.png");
                        }
                        // Contacts are hidden only when the viewer's UserType is 1 and the member
                        // has hidecontacts set.
                        if(InitData.UserType==1 && Datas.hidecontacts==true)
                        {
                            StkContacts.IsVisible = false;
                        }
                        else
                        {
                            StkContacts.IsVisible = true;
                        }
                        // Like controls appear only for other families. An empty status shows Like
                        // and Not Like. "LIKE" shows Liked and Not Like, and "NOT LIKE" shows Not
                        // Liked and Like. The last two checks ignore case through ToUpper.
                        if(Datas.familyid!= InitData.FamilyID)
                        {
                            if(Datas.likingstatus=="")
                            {
                                BTNLike.IsVisible = true;
                                BTNNotLike.IsVisible = true;
                            }
                            if(Datas.likingstatus.ToUpper()=="LIKE")
                            {
                                BTNLiked.IsVisible = true;
                                BTNNotLike.IsVisible = true;
                            }
                            if (Datas.likingstatus.ToUpper() == "NOT LIKE")
                            {
                                BTNNotLiked.IsVisible = true;
                                BTNLike.IsVisible = true;
                            }
                        }
                        mNativeName = Datas.nativename;
                        mResident = Datas.cityname;
                        // The server's flags decide which settings, QR, last-location and admin
                        // buttons this viewer gets.
                        btnSettings.IsVisible = Datas.btnsettings;
                        btnQRCode.IsVisible = Datas.btnqrcode;
                        btnMapLocation.IsVisible = Datas.islastlocation;
                        btn_ChangeCommunity.IsVisible = Datas.btnchangecommunity;
                        btn_AddAsCommittee.IsVisible = Datas.btnaddcommittee;
                        btn_Rights.IsVisible = Datas.btnchangerights;
                        STKUpdateInfo.IsVisible = Datas.updateinfo;
                        GRD_Comments.IsVisible = Datas.canaddcomments;
                        // The message button is shown only when the member belongs to another
                        // family and the page was opened from a "MAT" search. It is never hidden
                        // again here.
                        if (InitData.FamilyID!= Datas.familyid && mSrchFrom=="MAT")
                        {
                            btnMessage.IsVisible = true;
                        }
                        if (Datas.businessinfo!=null)
                        {
                            // businessinfo is a JSON string inside the JSON reply, so it is
                            // deserialized again. Only its first entry fills the labels, and the
                            // address joins the address, area and city on three lines.
                            List<businessinfo> businessinfos = JsonConvert.DeserializeObject<List<businessinfo>>(Datas.businessinfo);
                            businessinfo businessdatas= businessinfos.FirstOrDefault();
                            STK_BusinessInfo.IsVisible = true;
                            LBLbusinessname.Text = businessdatas.businessname;
                            LBLbusinesscategory.Text = businessdatas.categoryname;
                            LBLdescription.Text = businessdatas.description;
                            LBLbusinessaddress.Text = businessdatas.businessaddress + "\n" + businessdatas.businessarea + "\n" + businessdatas.cityname;
                            // The business map link follows the same non-zero coordinate rule and
                            // distance format as the home location, but it always opens with no
                            // navigation mode.
                            if(businessdatas.latitude!=0 && businessdatas.longitude!=0)
                            {
                                IMGBusinessLocation.Source = ImageSource.FromResource("Community.Images.icon_homelocation.png");
                                STK_BusinessLocation.IsVisible = true;
                                if (InitData.isGPSAvailable)
                                {
                                    var location1 = new Location(InitData.modelLocation.location.Latitude, InitData.modelLocation.location.Longitude);
                                    var location2 = new Location(businessdatas.latitude, businessdatas.longitude);
                                    var distance = Location.CalculateDistance(location1, location2, DistanceUnits.Kilometers);
                                    LBLBusinessDistance.Text = AppResources.Resources.Distance + ":\n" + string.Format("{0:######.##}", distance) + "\nk.m.";
                                }
                                var tgr = new TapGestureRecognizer();
                                tgr.Tapped += async (s, et) =>
                                {
                                    await Map.OpenAsync(businessdatas.latitude, businessdatas.longitude, new MapLaunchOptions
                                    {
                                        Name = businessdatas.businessname,
                                        NavigationMode = NavigationMode.None,
                                    });
                                };
                                LBLbusinessaddress.GestureRecognizers.Clear();
                                LBLbusinessaddress.GestureRecognizers.Add(tgr);
                                STK_BusinessLocation.GestureRecognizers.Clear();
                                STK_BusinessLocation.GestureRecognizers.Add(tgr);
                            }
                        }
                        // Comments, when present, are bound from their nested JSON. The list's
                        // height request is 10 when there are comments and 0 when there are none.
                        if (Datas.comments!=null)
                        {

                            List<PersonComments> PersonCommentsdatas = JsonConvert.DeserializeObject<List<PersonComments>>(Datas.comments);
                            ListComments.ItemsSource = PersonCommentsdatas;
                            ListComments.HeightRequest = 10;
                        }
                        else
                        {
                            ListComments.HeightRequest = 0;
                        }
                        // The "{0}" in the localized title is replaced with the member name by
                        // plain string replacement, not string.Format.
                        LBLCommentsTitle.Text = AppResources.Resources.CommentsTitle.Replace("{0}",Datas.membername);
                        // The event history section and list height are both switched by whether
                        // the nested eventhistory string is null.
                        if (Datas.eventhistory!=null)
                        {
                            EventsHistory.IsVisible = true;
                            List<EventHistory> PersonEventsdatas = JsonConvert.DeserializeObject<List<EventHistory>>(Datas.eventhistory);
                            ListEventHistory.ItemsSource = PersonEventsdatas;
                            ListEventHistory.HeightRequest = 10;
                        }
                        else
                        {
                            EventsHistory.IsVisible = false;
                            ListEventHistory.HeightRequest = 0;
                        }
                        btnFamilyTreeIcon.IsVisible = true;
                        btnMyNotes.IsVisible = true;
                        if (Datas.familypersons!=null)
                        {
                            ObservableCollection<ClsPrivar> FamilyPersons = new ObservableCollection<ClsPrivar>(JsonConvert.DeserializeObject<List<ClsPrivar>>(Datas.familypersons));
                            ListDetail.ItemsSource = FamilyPersons;
                            ListDetail.HeightRequest = FamilyPersons.Count * 81;
                        }
                        else
                        {
                            this.FamilyPersons.IsVisible = false;
                            // With no family list in the reply, the family button follows the
                            // constructor's showfamilybtn flag.
                            btnFamilyIcon.IsVisible = mShowFamilyBtn;
                        }
                        btn_Edit.IsVisible = Datas.isedit;
                    }
                    else
					{
                        // The alert is awaited before popping, so the page closes only after the
                        // user dismisses the message.
                        await DisplayAlert("Error", "Profile is Blocked", "Close");
                        await Navigation.PopAsync();
                    }
                }
                catch (Exception)
                {
                }
                // Reached after success, after an empty reply, or after any exception swallowed
                // above.
                isNewLoad = false;
                overlay.IsVisible = false;
            }
            else
            {
                    // Without full view rights, no request is made. The alert is shown and then
                    // the page is popped.
                    await DisplayAlert("Error", AppResources.Resources.ERRFamilyDetailsRequired, AppResources.Resources.Ok);
                    await Navigation.PopAsync();
            }
        }
        /// <summary>
        /// LoadViewLogs is async void and returns at its first await, so IsBusy is set back to
        /// false before the log request finishes.
        /// </summary>
        private void ListLogs_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadViewLogs();
            IsBusy = false;
        }
        /// <summary>
        /// The list is emptied before the request, so it stays empty if the call or deserialization
        /// fails, because the catch does nothing.
        /// </summary>
        private async void LoadViewLogs()
        {
            ListLogs.ItemsSource = null;
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                         new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                    });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Matrimonial/ViewLogs", content);
                ObservableCollection<ProfileViewLogs> ProfileViewLogs = new ObservableCollection<ProfileViewLogs>(JsonConvert.DeserializeObject<List<ProfileViewLogs>>(await response.Content.ReadAsStringAsync()));
                ListLogs.ItemsSource = ProfileViewLogs;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Choosing a viewer opens that viewer's family in the current community. The title is
        /// blanked before the push.
        /// </summary>
        private void ListLogs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ProfileViewLogs selecteditem= e.SelectedItem as ProfileViewLogs;
                Title = "";
                Navigation.PushAsync(new ViewFamilyDetails(mCommunityID,selecteditem.familyid, selecteditem.viewby_membername));
            }
            // Resetting the selection lets the same row be chosen again. The resulting
            // null-selection event is ignored by the check above.
            ListLogs.SelectedItem = null;
        }
        private void btnViewLogs_Close_Clicked(object sender, EventArgs e)
        {
            View_Logs.IsVisible = false;
        }
        /// <summary>
        /// Uses the ids and name stored by the last successful load. They are 0 and empty if no
        /// load has filled them.
        /// </summary>
        private void btnFamily_Clicked()
        {
            Title = "";
            Navigation.PushAsync(new ViewFamilyDetails(mCommunityID,mFamilyID, mMemberName));
        }
        /// <summary>
        /// personid is the logged-in member and favorite is the member being viewed. The reply text
        /// is not inspected. The following LoadData redraws the favorite icon from the reply's
        /// isfavorite.
        /// </summary>
        private async void btnFavorite_Clicked()
        {
            try
            {
                var content = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                        new KeyValuePair<string, string>("favorite", mPersonID.ToString()),
                        new KeyValuePair<string, string>("favoritefrom", mSrchFrom),
                    });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "FamilyDetails/AddUpdateFavorite", content);
                var result = await response.Content.ReadAsStringAsync();
                LoadData();
            }
            catch (Exception)
            {
            }
        }
        private void btnQRCode_Clicked()
        {
            Title = "";
            // Opens the QR page for the member being viewed, passing 1 as its second argument.
            Navigation.PushAsync(new MyQR(mPersonID, 1));
        }

        /// <summary>
        /// The text must be longer than 10 characters after trimming. Exactly 10 characters does
        /// nothing and leaves the panel open. SendMessage is not awaited, so the panel closes while
        /// the request is still running.
        /// </summary>
        private void BtnSendMessage_Clicked(object sender, EventArgs e)
        {
            if (txtMessage.Text.Trim().Length > 10)
            {
                SendMessage();
                SendMessage_Data.IsVisible = false;
            }
        }

        private async void BtnMapLocation_Clicked()
        {
            // Depends on mDatas from a completed load. The map label combines the name with the
            // last log time.
            await Map.OpenAsync(mDatas.last_latitude, mDatas.last_longitude, new MapLaunchOptions
            {
                Name = mDatas.membername+"\n"+mDatas.last_logtime.ToString("dd-MMM-yyyy hh:mm tt"),
            });

        }

        private void BtnCloseMessage_Clicked(object sender, EventArgs e)
        {
            SendMessage_Data.IsVisible = false;
        }
        /// <summary>
        /// Any non-empty reply text is shown as the outcome. A thrown exception shows a fixed
        /// failure alert instead. The overlay is hidden on both paths.
        /// </summary>
        protected async void SendMessage()
        {
            try
            {
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("sender", InitData.LoginID.ToString()),
                        new KeyValuePair<string, string>("messagetext", txtMessage.Text),
                        new KeyValuePair<string, string>("messagefor", mPersonID.ToString()),
                    });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "familydetails/savemessage", content);
                var result = await response.Content.ReadAsStringAsync();
                if (result!="")
				{
                    await DisplayAlert("Message", result, "Ok");

                }
            }
            catch (Exception)
            {
                await DisplayAlert("Error", "Message could not be sent.", "Ok");
            }
            overlay.IsVisible = false;
        }



        /// <summary>
        /// The angle travels in the query string and personid in the form body. Any reply without
        /// "SUCCESS" (case-insensitive) is shown to the user. LoadData runs on every path,
        /// including after an exception, and its end hides an overlay the catch left on.
        /// </summary>
        private async void btn_Rotate90_Clicked(object sender, EventArgs e)
        {
            Settings_Selection.IsVisible = false;
            try
            {
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()) });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "FamilyDetails/RotateImage?id="+ mPersonID.ToString() + "&Angle=90", content);
                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                if (!result.ToUpper().Contains("SUCCESS"))
                {
                    await DisplayAlert("Info", result, "Close");
                }
                else
                {
                    isNewLoad = true;
                }

            }
            catch (Exception)
            {
                IsBusy = false;
            }
            LoadData();
        }

        /// <summary>
        /// Same flow as the 90-degree rotation, with Angle=180.
        /// </summary>
        private async void btn_Rotate180_Clicked(object sender, EventArgs e)
        {
            Settings_Selection.IsVisible = false;
            try
            {
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()) });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "FamilyDetails/RotateImage?id=" + mPersonID.ToString() + "&Angle=180", content);
                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                if (!result.ToUpper().Contains("SUCCESS"))
                {
                    await DisplayAlert("Info", result, "Close");
                }
                else
                {
                    isNewLoad = true;
                }

            }
            catch (Exception)
            {
                IsBusy = false;
            }
            LoadData();
        }

        /// <summary>
        /// Same flow as the 90-degree rotation, with Angle=270.
        /// </summary>
        private async void btn_Rotate270_Clicked(object sender, EventArgs e)
        {
            Settings_Selection.IsVisible = false;
            try
            {
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()) });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "FamilyDetails/RotateImage?id=" + mPersonID.ToString() + "&Angle=270", content);
                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                if (!result.ToUpper().Contains("SUCCESS"))
                {
                    await DisplayAlert("Info", result, "Close");
                }
                else
                {
                    isNewLoad = true;
                }

            }
            catch (Exception)
            {
                IsBusy = false;
            }
            LoadData();
        }

        /// <summary>
        /// The overlay is switched on and off within one synchronous handler around the removal
        /// call. The page is then reloaded to pick up the default image.
        /// </summary>
        private void btn_DeleteImage_Clicked(object sender, EventArgs e)
        {
            Settings_Selection.IsVisible = false;
            overlay.IsVisible = true;
            InitData.RemoveProfileImage(mPersonID);
            overlay.IsVisible = false;
            isNewLoad = true;
            LoadData();
        }

        /// <summary>
        /// Adds this person as a committee member. The success alert is shown whatever text the
        /// server returns, as long as its status is a success and no exception occurs.
        /// </summary>
        private async void btn_AddAsCommittee_Clicked(object sender, EventArgs e)
        {
            Settings_Selection.IsVisible = false;
            try
            {
                overlay.IsVisible = true;
                var content = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("personid", mPersonID.ToString()) });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Committee/AddMembers", content);
                // A non-success status throws here, which sends control to the catch and its
                // failure alert instead of the success message.
                response.EnsureSuccessStatusCode();
                var result = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                await DisplayAlert("Information", "Set as Committee Member Success....", "Ok");
            }
            catch (Exception)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", "Could not set as Committee Member.", "Ok");
            }
        }

        private void btn_SettingsClose_Clicked(object sender, EventArgs e)
        {
            Settings_Selection.IsVisible = false;
        }

        /// <summary>
        /// Closes the settings panel, asks LoadCommunity to fill the community choices, then shows
        /// the change-community panel.
        /// </summary>
        private void btn_ChangeCommunity_Clicked(object sender, EventArgs e)
        {
            Settings_Selection.IsVisible = false;
            LoadCommunity();
            CONT_ChangeCommunity.IsVisible = true;
        }

        private void PicCommunity_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The picker's selected text is matched against each fullname, and the first match's
            // id replaces mCommunityID. Duplicate names resolve to the first entry. The native and
            // city lists are then reloaded for the new community.
            mCommunityID = (int)PickerCommunity.FirstOrDefault(x => x.fullname.Equals(PicCommunity.Items[PicCommunity.SelectedIndex])).communityid;
            LoadNativeCity();
        }
    }
}
