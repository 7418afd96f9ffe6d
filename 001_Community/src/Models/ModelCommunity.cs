/*
 * Community settings record with contacts, payment gateway fields, feature flags and its dashboard
 * entries, plus two small records for language and apps-id lists. Row colour and the edit and
 * admin flags are computed on every read from the record number and from the signed-in user held
 * in InitData, so they follow any change to InitData.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Community.Models
{
    class ModelCommunity
    {
        public decimal recordno { get; set; }
        public decimal communityid { get; set; }
        public string communitygrouparea { get; set; }
        public string communitygroupname { get; set; }
        public string communityname { get; set; }
        public string communityalias { get; set; }
        public string appsid { get; set; }
        public decimal communitygroup { get; set; }
        public string communitygrouptitle { get; set; }
        public string adminemail { get; set; }
        public decimal familys { get; set; }
        public decimal population { get; set; }
        public string custcareno { get; set; }
        public string notificationgroup { get; set; }
        public string storeurl { get; set; }
        public string sharelinktitle { get; set; }
        public bool isactive { get; set; }
        public bool income_expense { get; set; }
        public string merchantid { get; set; }
        public string merchantkey { get; set; }
        public string transactionurl { get; set; }
        public string transactionstatusurl { get; set; }
        public string transactionwebsite { get; set; }
        public string industrytype { get; set; }
        public bool membershipfees { get; set; }
        public string currencysymbol { get; set; }
        public bool matrimonial_showmynative { get; set; }
        public bool getdonation { get; set; }
        public string defaultlang { get; set; }
        public string communityarea { get; set; }
        public bool issignup { get; set; }
        public bool usegroupcity { get; set; }
        public string languages { get; set; }
        public string abouturl { get; set; }
        public string aboutappurl { get; set; }
        public string appsids { get; set; }
        public string youtubelink { get; set; }
        public bool changecommunity { get; set; }
        public bool isgotra { get; set; }
        public Color BackGrdClr
        {
            get
            {
                // Alternates list row colours by parity: recordno 4 uses ListviewEvenRow and 5
                // uses ListviewOddRow; both resources must exist and hold a hex colour string.
                decimal Remains = recordno % 2;
                if (Remains == 0)
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    return Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString());
                }
            }
        }

        public bool isEditVisible
        {
            get
            {
                // True for user type 0 on any community, or for user type 2 only on the community
                // whose id equals InitData.CommunityID.
                if (InitData.UserType == 0 || (InitData.UserType == 2 && InitData.CommunityID == communityid)) { return true; } else { return false; }
            }
        }
        public bool isAdmin
        {
            get
            {
                // Unlike isEditVisible, this ignores the community and checks user type 0 alone.
                if (InitData.UserType == 0) { return true; } else { return false; }
            }
        }

        /// <summary>
        /// Dashboard tiles that belong to this community.
        /// </summary>
        public List<ModelDashboard> dashboard { get; set; }
    }
    /// <summary>
    /// Language entry pairing a code with its display name.
    /// </summary>
    class Languages
    {
        public string langcode { get; set; }
        public string lang { get; set; }
    }
    /// <summary>
    /// Wrapper for one apps identifier in a list.
    /// </summary>
    class AppsIDs
    {
        public string appsid { get; set; }
    }
}
