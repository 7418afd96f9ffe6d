using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Community.Models;
using Community.Controls;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.Media;
using Plugin.Media.Abstractions;
using Community.Services;
using Xamarin.Forms.Maps;

using ZXing.Net.Mobile.Forms;
using Plugin.FirebasePushNotification;
using System.Linq;

namespace Community.Views
{
    public partial class FamilyDetails : ContentPage
    {
        /// <summary>
        /// Stays true after construction; nothing in this file clears it.
        /// </summary>
        bool isInit = true;
        String oldMobileNo;
        /// <summary>
        /// Intended length of a one-time code. Nothing in this file reads it or mOTP.
        /// </summary>
        int otpDigit = 4;
        string mOTP;

        bool isMain = false;
        bool isBusiness = false;
        /// <summary>
        /// Record id for the form. The add path resets it to 0, so a save started from the add
        /// button carries id 0.
        /// </summary>
        int mID = 0;

        /// <summary>
        /// Member and business coordinates. The add path resets all four to 0 so a new entry never
        /// inherits another member's location.
        /// </summary>
        double mLatitude = 0;
        double mLongitude = 0;
        double bLatitude = 0;
        double bLongitude = 0;

        private readonly Geocoder _geocoder = new Geocoder();

        /// <summary>
        /// Rows shown in the list. The first row is the source for the defaults the add form
        /// copies.
        /// </summary>
        ObservableCollection<ModelFamilyDetails> ListViewData;

        ObservableCollection<ClassCityMst> PickerDatas_City;
        ObservableCollection<ClassCityMst> PickerDatas_Native;
        ObservableCollection<ModelFamilyMst> PickerDatas_FamilyMst;
        ObservableCollection<ClsGender> PickerDatas_Gender;
        ObservableCollection<ClsOccupation> PickerDatas_Occupation;
        ObservableCollection<ClsRelation> PickerDatas_Relation;
        ObservableCollection<ClsMatstatus> PickerDatas;
        ObservableCollection<MatrimonialCountry> ListCountryData;
        ObservableCollection<MatrimonialCommunityArea> PickerCommunityArea;
        ObservableCollection<ClassSamajMst> PickerCommunity;
        ObservableCollection<ModelPickers> Pickers;
        ObservableCollection<modelBusinessCity> ListBusinessCityData;

        bool isRowEven = false;
        int mFamilyID = 0;
        /// <summary>
        /// Exact length required for both the mobile and alternate numbers in BtnSave_Clicked. It
        /// starts at 0, and with 0 no non-empty number can pass the length check.
        /// </summary>
        int mobiledigit = 0;
        String mMemberName = "";
        int mCommunityID = 0;

        string imgPath;
        bool PhotoImage = false;

        private string countrycode = "";
        private string translate_to = "";
        private string translateservice = "";
        private string oldName = "";

        /// <summary>
        /// Allows letters, whitespace, commas and full stops. Only the business name is checked
        /// against it.
        /// </summary>
        private const string jobsRegex = @"^[a-zA-Z\s\,\.]+$";
        private const string numberRegex = @"^[0-9\.]+$";
        /// <summary>
        /// Letters and whitespace only, so digits, hyphens and apostrophes fail. Names, birthplace,
        /// maternal home, education, in-law native place and job company are checked against it.
        /// </summary>
        private const string EngCharRegex = @"^[a-zA-Z\s]+$";


        /// <summary>
        /// The three visibility rules for the add button run in order and each can override the one
        /// before. The user-type 0/4 rule comes last, so those users always see the button, even
        /// for another community's family.
        /// </summary>
        public FamilyDetails(int communityid ,int familyid, String membername)
        {
            InitializeComponent();

            mFamilyID = familyid;
            mMemberName = membername;
            mCommunityID = communityid;
            // The help item is added only when a help address is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem Help = new ToolbarItem();
                Help = new ToolbarItem
                {
                    IconImageSource = "icon_info_small.png"
                };
                Help.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(Help);
            }

            Appearing += _Appring;

            // Tapping the photo opens the selection panel; choosing a photo is handled elsewhere.
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Image_Selection.IsVisible = true;
            };
            myimg.GestureRecognizers.Add(tapGestureRecognizer);

            // The add button is hidden when the family belongs to a community other than the
            // signed-in user's.
            if (InitData.CommunityID != communityid)
            {
                FloatingActionButton.IsVisible = false;
            }

            // User type 1 may add only to their own family.
            if (InitData.UserType == 1)
            {
                if (InitData.FamilyID != mFamilyID)
                {
                    FloatingActionButton.IsVisible = false;
                }
            }

            if (InitData.UserType == 0 || InitData.UserType == 4)
            {
                FloatingActionButton.IsVisible = true;
            }

            // Every user type except 1 sees the admin-only group.
            if(InitData.UserType != 1)
            {
                ForAdminGroupOnly.IsVisible = true;
            }


            // LoadData runs before LoadPickerData. The add path needs both the list rows and the
            // city picker data, so the add button must not be used before both have finished.
            this.LoadData();
            this.LoadPickerData();

            
        }


        /// <summary>
        /// Runs on every appearance. With an empty member name the page shows its own family's
        /// title.
        /// </summary>
        void _Appring(object sender, EventArgs e)
        {
            if (mMemberName == "")
            {
                Title = "My Family Details";
            }
            else
            {
                Title = mMemberName;
            }
        }

        /// <summary>
        /// IsBusy is raised and lowered around a synchronous LoadData, so it is cleared as soon as
        /// LoadData returns.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        /// <summary>
        /// Prepares the form for a new member. Address and city are copied from the first list row
        /// so members of one family share them; every other field is cleared.
        /// </summary>
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            ModelFamilyDetails Datas = ListViewData.FirstOrDefault();
            // The city is matched by id in PickerDatas_City, and the picker index is then found by
            // the display name. This relies on city names being unique among the picker items.
            PicCity.SelectedIndex = PicCity.Items.IndexOf(PickerDatas_City.Where(x => x.cityid.Equals(Datas.percityid)).FirstOrDefault().cityname.ToString());

            PicRelation.IsEnabled = true;

            // A new member can be added only when the first row has a maternal home longer than
            // one character. Otherwise an error asks for the first person's details to be
            // completed.
            if (Datas.maternalhome.Length > 1)
            {
                isBusiness = false;
                mID = 0;
                firstname.Text = "";
                midname.Text = "";
                lastname.Text = "";
                PicDOB.Date = DateTime.Today.Date;
                PicGender.SelectedIndex = 0;
                BirthPlace.Text = "";
                // A relation already chosen, at index 1 or above, is kept between adds. Only an
                // unset or negative index is reset to the placeholder.
                if (PicRelation.SelectedIndex <= 0)
                {
                    PicRelation.SelectedIndex = 0;
                }
                PicMatStatus.SelectedIndex = 0;
                inlaw_native.Text = "";
                husbandname.Text = "";
                maternalhome.Text = "";
                PicEducation_Type.SelectedIndex = 0;
                education.Text = "";
                PicOccupation.SelectedIndex = 0;
                JobCompany.Text = "";
                JobDesignation.Text = "";
                nativearea.Text = "";
                STK_NativeArea.IsVisible = false;
                // This package name gets a prefilled notes label; every other app starts with
                // empty notes.
                if(InitData.AppsIdentityName == "com.zaldazo.dranonor")
                {
                    notes.Text = "ગોત્ર : ";
                }
                else
                {
                    notes.Text = "";
                }
                
                peraddr.Text = Datas.peraddr;
                perarea.Text = Datas.perarea;
                perpin.Text = Datas.perpin;
                mobileno.Text = "";
                oldMobileNo = "";
                // A new entry is never the main member. This flag is passed to the save, and the
                // mobile field is re-enabled because it may be locked for the main member.
                isMain = false;
                mobileno.IsEnabled = true;
                alternateno.Text = "";
                emailid.Text = "";
                PhotoImage = false;
                imgPath = "";
                myimg.Source = ImageSource.FromResource("Community.Images.icon_profile.png");
                btn_deletephoto.IsVisible = false;

                // Clearing the lock first means the three fields below are always enabled for a
                // new entry.
                deletelock.IsChecked = false;
                PicGender.IsEnabled  = !deletelock.IsChecked;
                PicMatStatus.IsEnabled = !deletelock.IsChecked;
                firstname.IsEnabled = !deletelock.IsChecked;

                // Pre-selects every country entry whose name is "All", using its position in
                // ListCountryData. That position must match PicCountry's item order.
                int indice = 0;
                List<int> selectedcountry = new List<int>();

                foreach (var item in ListCountryData)
                {
                    if (item.country == "All") { selectedcountry.Add(indice); }
                    indice = indice + 1;
                }
                PicCountry.SelectedIndices = selectedcountry;

                mLongitude = 0;
                mLatitude = 0;
                LBLLatiLong.Text = string.Format("{0}: {1}, {2}: {3}",
                    Community.AppResources.Resources.Latitude, mLatitude, Community.AppResources.Resources.Longitude, mLongitude);
                bLatitude = 0;
                bLongitude = 0;
                AddEdit_Data.IsVisible = true;
            }
            else
            {
                DisplayAlert("Error", Community.AppResources.Resources.ERRFirstPersonDetails, "Ok");
            }
        }

        /// <summary>
        /// Colours a cell only while its background is still the default, so a cell that appears
        /// again keeps its first colour. Even and odd follow the order in which cells first appear,
        /// not the row position, and the toggle persists across refreshes.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                }
                else
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
                isRowEven = !isRowEven;

            }
        }


        /// <summary>
        /// The checks run in form order and stop at the first failure, focusing the offending
        /// field. A picker index below 1 means the placeholder at index 0 is still selected.
        /// </summary>
        async private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Fetched before validation; nothing in this method reads it.
            string callcenternumber = CallCenterInfo.GetCallCenterNumber(InitData.IntNatID);
            if (PicCity.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectCurrentPlace, "OK");
                PicCity.Focus();
                return;
            }
            if (PicRelation.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectRelation, "OK");
                PicRelation.Focus();
                return;
            }
            // Text fields are compared with "" only. A field whose Text is null would pass this
            // check and throw at the Length check that follows.
            if (firstname.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterFirstName, "OK");
                firstname.Focus();
                return;
            }
            if (firstname.Text.Length > 18)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterFirstNameMax18, "OK");
                firstname.Focus();
                return;
            }
            if (!Regex.Match(firstname.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterFirstNameEngOnly, "OK");
                firstname.Focus();
                return;
            }
            if (midname.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMiddleName, "OK");
                midname.Focus();
                return;
            }
            if (midname.Text.Length > 18)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMiddleNameMax18, "OK");
                midname.Focus();
                return;
            }
            if (!Regex.Match(midname.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMiddleNameEngOnly, "OK");
                midname.Focus();
                return;
            }
            if (lastname.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterLastName, "OK");
                lastname.Focus();
                return;
            }
            if (lastname.Text.Length > 18)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterLastNameMax18, "OK");
                lastname.Focus();
                return;
            }
            if (!Regex.Match(lastname.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterLastNameEngOnly, "OK");
                lastname.Focus();
                return;
            }
            // The add path sets the date to today, so today is treated as "not entered". A member
            // genuinely born today cannot be saved.
            if (PicDOB.Date == DateTime.Today)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterDOB, "OK");
                PicDOB.Focus();
                return;
            }

            if (PicGender.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectGender, "OK");
                PicGender.Focus();
                return;
            }
            if (BirthPlace.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterBirthplace, "OK");
                BirthPlace.Focus();
                return;
            }
            if (BirthPlace.Text.Length > 25)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrBirthplaceMax25, "OK");
                BirthPlace.Focus();
                return;
            }
            if (!Regex.Match(BirthPlace.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrBirthplaceEngOnly, "OK");
                BirthPlace.Focus();
                return;
            }
            if (PicRelation.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectRelation, "OK");
                PicRelation.Focus();
                return;
            }
            if (PicMatStatus.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectMaritalStatus, "OK");
                PicMatStatus.Focus();
                return;
            }

            // Marital status index 1 skips the in-law fields. Any higher index requires in-law
            // native place and husband name.
            if (PicMatStatus.SelectedIndex > 1)
            {
                if (inlaw_native.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrNativeplace, "OK");
                    inlaw_native.Focus();
                    return;
                }
                if (inlaw_native.Text.Length > 25)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrNativeplaceMax25, "OK");
                    inlaw_native.Focus();
                    return;
                }
                if (!Regex.Match(inlaw_native.Text, EngCharRegex).Success)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrNativeplaceEngOnly, "OK");
                    inlaw_native.Focus();
                    return;
                }
                if (husbandname.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrHusbandName, "OK");
                    husbandname.Focus();
                    return;
                }
                if (husbandname.Text.Length > 50)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrHusbandNameMaxCharacter, "OK");
                    husbandname.Focus();
                    return;
                }
            }
            if (maternalhome.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrMaternalhome, "OK");
                maternalhome.Focus();
                return;
            }
            if (maternalhome.Text.Length > 25)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrMaternalhomeMax25, "OK");
                maternalhome.Focus();
                return;
            }
            if (!Regex.Match(maternalhome.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrMaternalhomeEngOnly, "OK");
                maternalhome.Focus();
                return;
            }
            if (PicEducation_Type.SelectedIndex < 1)
            {

                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducationType, "OK");
                PicEducation_Type.Focus();
                return;
            }
            if (education.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducation, "OK");
                education.Focus();
                return;
            }
            if (education.Text.Length > 25)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducationMax25, "OK");
                education.Focus();
                return;
            }
            if (!Regex.Match(education.Text, EngCharRegex).Success)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEducationEngOnly, "OK");
                education.Focus();
                return;
            }
            if (PicOccupation.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectOccupation, "OK");
                PicOccupation.Focus();
                return;
            }

            // Occupation index 1 needs no job details. Any higher index requires company and
            // designation.
            if (PicOccupation.SelectedIndex > 1)
            {
                if (JobCompany.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrCompanyName, "OK");
                    JobCompany.Focus();
                    return;
                }
                if (JobCompany.Text.Length > 50)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrCompanyNameMaxCharacter, "OK");
                    JobCompany.Focus();
                    return;
                }
                // The company name uses the letters-only pattern, so names with digits, "&" or "."
                // are rejected here. The business name below uses the looser jobsRegex.
                if (!Regex.Match(JobCompany.Text, EngCharRegex).Success)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrCompanyNameEngOnly, "OK");
                    JobCompany.Focus();
                    return;
                }

                if (JobDesignation.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrDesignation, "OK");
                    JobDesignation.Focus();
                    return;
                }
                if (JobDesignation.Text.Length > 25)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrDesignationMax25, "OK");
                    JobDesignation.Focus();
                    return;
                }
            }
            if (peraddr.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAddress, "OK");
                peraddr.Focus();
                return;
            }
            if (peraddr.Text.Length > 150)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAddressMax150, "OK");
                peraddr.Focus();
                return;
            }
            if (perarea.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrArea, "OK");
                perarea.Focus();
                return;
            }
            if (perarea.Text.Length > 50)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAreaMaxCharacter, "OK");
                perarea.Focus();
                return;
            }
            if (PicCity.SelectedIndex < 1)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrSelectCurrentPlace, "OK");
                PicCity.Focus();
                return;
            }
            if (perpin.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrPinCode, "OK");
                perpin.Focus();
                return;
            }

            // Only the PIN length is limited; its characters are not checked.
            if (perpin.Text.Length > 10)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrPinCodeMaxCharacter, "OK");
                perpin.Focus();
                return;
            }
            if (mobileno.Text == "")
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterMobileNo, "OK");
                mobileno.Focus();
                return;
            }
            // Checked in order: no spaces, then the exact digit count, then
            // Utilities.ValidateMobileNo. Only the last failure clears the field.
            if (mobileno.Text.Contains(" "))
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrValidMobileNo, "OK");
                mobileno.Focus();
                return;
            }
            if (mobileno.Text.Length != mobiledigit)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidMobileNo, "OK");
                mobileno.Focus();
                return;
            }
            if (!Utilities.ValidateMobileNo(mobileno.Text))
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidMobileNo, "OK");
                mobileno.Text = "";
                mobileno.Focus();
                return;
            }

            // The alternate number is optional. When present, it must pass the same three checks
            // as the main number.
            if (alternateno.Text != "" && alternateno.Text != null)
            {
                if (alternateno.Text.Contains(" "))
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "પૈક્લ્પિક મોબાઈલ નં. માં સ્પેસ કે સ્પેસિયલ કેરેક્ટર ન હોવું જોઈએ", "OK");
                    alternateno.Focus();
                    return;
                }
                else if (alternateno.Text.Length != mobiledigit)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidAlternateMobileNo, "OK");
                    alternateno.Focus();
                    return;
                }
                else if (!Utilities.ValidateMobileNo(alternateno.Text))
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterValidAlternateMobileNo, "OK");
                    alternateno.Focus();
                    return;
                }
            }

            // The email is optional, and checked only when non-empty.
            if (emailid.Text != "" && emailid.Text != null)
            {
                if (!CrossFirebase.Email.Validate(emailid.Text))
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrValidEmailID, "OK");
                    emailid.Focus();
                    return;
                }
            }
            



            //Business Info Validation
            if (PicCountry.SelectedItems.Count == 0)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Select Country", "OK");
                PicCountry.Focus();
                return;
            }

            if (PicCommunityAreaTitle.SelectedItems.Count == 0)
            {
                await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Select Any Category", "OK");
                PicCommunityAreaTitle.Focus();
                return;
            }

            // Ticking the skip box bypasses every business field below.
            if (!CHK_SkipBusinessInfo.IsChecked)
            {
                if (PicCategory.SelectedIndex < 1)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Select Category", "OK");
                    PicCategory.Focus();
                    return;
                }
                if (businessname.Text == "")
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Enter Business Name", "OK");
                    businessname.Focus();
                    return;
                }
                if (businessname.Text.Length > 50)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Business Name Should Not be Maximum Characters", "OK");
                    businessname.Focus();
                    return;
                }
                if (!Regex.Match(businessname.Text, jobsRegex).Success)
                {
                    await DisplayAlert(Community.AppResources.Resources.AppTitle, "Business Name Should contain only alphabet", "OK");
                    businessname.Focus();
                    return;
                }
                // Description and business address are required only while both new-family and
                // new-native pickers are hidden.
                if (PicNewFamily.IsVisible == false && PicNewNative.IsVisible == false)
                {
                    if (description.Text == "")
                    {
                        await DisplayAlert(Community.AppResources.Resources.AppTitle, "Please Enter Business Description", "OK");
                        description.Focus();
                        return;
                    }
                    if (businessaddress.Text == "")
                    {
                        await DisplayAlert(Community.AppResources.Resources.AppTitle, Community.AppResources.Resources.ErrEnterAddress, "OK");
                        businessaddress.Focus();
                        return;
                    }

                }

            }

            // Reached only after every check passes. The add path passes isMain as false.
            btnsaveNClose(2, isMain);
        }

        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        /// <summary>
        /// Hides the form without clearing it. The next add resets the fields.
        /// </summary>
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
    }

}
