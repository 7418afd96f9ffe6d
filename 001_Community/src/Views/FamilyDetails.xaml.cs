/*
 * Shows one family's member list and an add/edit panel for members. The constructor stores the
 * community, family and member name it is given, adds a help toolbar item when a help URL is set,
 * and makes the profile image tappable to open the image selection panel. It then decides who may
 * add members, and loads the list and picker data. The floating button resets the panel for a new
 * member, copying the city and permanent address from the first loaded member. List cells take
 * alternating row colors.
 */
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
        bool isInit = true;
        String oldMobileNo;
        int otpDigit = 4;
        string mOTP;

        bool isMain = false;
        bool isBusiness = false;
        int mID = 0;

        /// <summary>
        /// Home coordinates (m) and business coordinates (b); the add flow resets all four to 0.
        /// </summary>
        double mLatitude = 0;
        double mLongitude = 0;
        double bLatitude = 0;
        double bLongitude = 0;

        private readonly Geocoder _geocoder = new Geocoder();

        /// <summary>
        /// The first item is used as the source of the city and address a new member inherits.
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

        /// <summary>
        /// Shared by every cell as it appears, so row colors alternate in the order cells appear.
        /// </summary>
        bool isRowEven = false;
        int mFamilyID = 0;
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
        /// Allows letters, whitespace, commas and periods only.
        /// </summary>
        private const string jobsRegex = @"^[a-zA-Z\s\,\.]+$";
        /// <summary>
        /// Allows digits and dots only.
        /// </summary>
        private const string numberRegex = @"^[0-9\.]+$";
        /// <summary>
        /// Allows letters and whitespace only.
        /// </summary>
        private const string EngCharRegex = @"^[a-zA-Z\s]+$";


        public FamilyDetails(int communityid ,int familyid, String membername)
        {
            InitializeComponent();
            ListDetail.ItemTemplate = CreateMemberTemplate();

            mFamilyID = familyid;
            mMemberName = membername;
            mCommunityID = communityid;
            if (InitData.HelpURL != "")
            {
                ToolbarItem Help = new ToolbarItem
                {
                    IconImageSource = "icon_info_small.png"
                };
                Help.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(Help);
            }

            Appearing += _Appring;

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Image_Selection.IsVisible = true;
            };
            myimg.GestureRecognizers.Add(tapGestureRecognizer);

            // The last assignment wins. A mismatched community, or a type-1 user outside their own
            // family, hides the add button. User types 0 and 4 then re-show it regardless. For
            // example, a type-4 user from another community still sees it.
            if (InitData.CommunityID != communityid)
            {
                FloatingActionButton.IsVisible = false;
            }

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

            // The admin-only section is shown for every user type except 1.
            if(InitData.UserType != 1)
            {
                ForAdminGroupOnly.IsVisible = true;
            }


            this.LoadData();
            this.LoadPickerData();

            
        }


        void _Appring(object sender, EventArgs e)
        {
            // An empty member name gives a fixed title; otherwise the member's name is the title.
            if (mMemberName == "")
            {
                Title = "My Family Details";
            }
            else
            {
                Title = mMemberName;
            }
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            ModelFamilyDetails Datas = ListViewData.FirstOrDefault();
            // Finds the city whose id matches the first member's percityid, then selects the
            // picker entry whose text equals that city's name.
            PicCity.SelectedIndex = PicCity.Items.IndexOf(PickerDatas_City.Where(x => x.cityid.Equals(Datas.percityid)).FirstOrDefault().cityname.ToString());

            PicRelation.IsEnabled = true;

            // The form opens only when the first member's maternalhome has more than one
            // character. For example, an empty value shows the error alert instead.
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
                // A relation already chosen above index 0 is kept; otherwise, including no
                // selection (-1), it is set to the first entry.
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
                // For one app identity, notes start with a fixed label instead of empty text.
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
                // The new member is not the main member, so the mobile field is editable and there
                // is no previous number to compare against.
                oldMobileNo = "";
                isMain = false;
                mobileno.IsEnabled = true;
                alternateno.Text = "";
                emailid.Text = "";
                PhotoImage = false;
                imgPath = "";
                myimg.Source = ImageSource.FromResource("Community.Images.icon_profile.png");
                btn_deletephoto.IsVisible = false;

                // With the lock cleared, gender, marital status and first name follow its inverse
                // and become editable.
                deletelock.IsChecked = false;
                PicGender.IsEnabled  = !deletelock.IsChecked;
                PicMatStatus.IsEnabled = !deletelock.IsChecked;
                firstname.IsEnabled = !deletelock.IsChecked;

                // Collects the position of each country entry named "All". For example, with "All"
                // first the selection becomes [0].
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
                // Shows the zeroed coordinates through the localized latitude and longitude
                // labels.
                LBLLatiLong.Text = string.Format("{0}: {1}, {2}: {3}",
                    Community.AppResources.Resources.Latitude, mLatitude, Community.AppResources.Resources.Longitude, mLongitude);
                bLatitude = 0;
                bLongitude = 0;
                // The panel is shown only after every field has been reset.
                AddEdit_Data.IsVisible = true;
            }
            else
            {
                DisplayAlert("Error", Community.AppResources.Resources.ERRFirstPersonDetails, "Ok");
            }
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only cells still at the default background are colored, so a cell that already has a
            // color keeps it. The flag flips once per colored cell: the first cell gets the odd
            // color, the second the even color.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    // The row colors are hex strings taken from the application resources.
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                }
                else
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
                isRowEven = !isRowEven;

            }
        }


        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Hides the panel without saving; the fields keep their values until the next reset.
            AddEdit_Data.IsVisible = false;
        }
    }

}
