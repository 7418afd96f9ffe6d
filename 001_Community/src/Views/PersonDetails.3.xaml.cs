/*
 * Builds the person details page: the constructor loads the XAML controls, runs layout setup,
 * stores the instance in the static Current field, and on iOS shrinks the icon buttons and overlay
 * close image to 30 units square. The fields hold page state for the shown profile, message
 * routing ids, business details and a list of person comments.
 */
using Community.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Controls;
using Xamarin.Essentials;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using ZXing;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonDetails : ContentPage
    {
        public PersonDetails()
        {
            // InitializeComponent creates the named XAML controls such as btnSettings, so it must
            // run before the iOS block touches them.
            InitializeComponent();
            InitializeLayout();

            // Current is static, so each newly built page replaces the reference and code reaching
            // the page through it sees the most recent one.
            Current = this;

            // Only iOS devices get the 30 by 30 size; other devices keep their existing icon
            // sizes.
            if (Common.ProgramSettings.Devicetype == Constant.IOSDevice)
            {
                btnSettings.WidthRequest = btnSettings.HeightRequest = 30;
                btnQRCode.WidthRequest = btnQRCode.HeightRequest = 30;
                btnFamilyTreeIcon.WidthRequest = btnFamilyTreeIcon.HeightRequest = 30;
                btnMapLocation.WidthRequest = btnMapLocation.HeightRequest = 30;
                btnFamilyIcon.WidthRequest = btnFamilyIcon.HeightRequest = 30;
                btnMessage.WidthRequest = btnMessage.HeightRequest = 30;
                btnFavorite.WidthRequest = btnFavorite.HeightRequest = 30;
                btnMyNotes.WidthRequest = btnMyNotes.HeightRequest = 30;
                overlay_close_img.WidthRequest = overlay_close_img.HeightRequest = 30;
            }
        }

        // === CURRENT SETTINGS === 
        int profile_id;
        Person CurrentPersonObj;
        bool isChanged = false; bool displayComments = false;
        decimal distance;
        FamilyShareModel familyShareModel;

        // === SEND MESSAGES === 
        int fromcommunityid;
        int tocommunityid;
        int fromprofileid;
        int toprofileid;
        int focuscommunityid;

        public JsonResult dataResults;

        // === GENERAL DETAILS === 
        businessinfo BusinessObj = null;
        string mapsAppName = "";
        /// <summary>
        /// Static, so one instance is shared by every PersonDetails page.
        /// </summary>
        static ForceSoftwareUpdate SoftwareUpdate = new ForceSoftwareUpdate();


        // === EVENT HISTORIES === 
        int presentid;
        int counter = 0;
        List<PersonComments> listComments;

        class PersonComments
        {
            public int id { get; set; }
            public int commentsfor { get; set; }
            public int commentsby { get; set; }
            public DateTime commentson { get; set; }
            public bool ispublic { get; set; }
            public string comments { get; set; }
            public string comments_by { get; set; }
            public bool canpublish { get; set; }
            /// <summary>
            /// Computed from ispublic with no setter: ispublic false gives isprivate true, and
            /// ispublic true gives false.
            /// </summary>
            public bool isprivate { get { if (ispublic == false) { return true; } return false; } }
        }



        /// <summary>
        /// Stays null until the first page is constructed.
        /// </summary>
        public static PersonDetails Current;

    }

}
